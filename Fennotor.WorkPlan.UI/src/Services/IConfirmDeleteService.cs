/*
 * Contract for asking the user whether an item, given by type and id, may be deleted.
 */
namespace Fennotor.WorkPlan.UI.Services
{
	public interface IConfirmDeleteService
	{
		bool ConfirmDeleteItem(string itemType, int itemId, string message, string caption);
	}
}
