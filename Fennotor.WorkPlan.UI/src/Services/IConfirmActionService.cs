/*
 * Contract for asking the user to confirm an action with yes or no.
 */
namespace Fennotor.WorkPlan.UI.Services
{
	public interface IConfirmActionService
	{
		bool ConfirmAction(string action, string message, string caption);
	}
}
