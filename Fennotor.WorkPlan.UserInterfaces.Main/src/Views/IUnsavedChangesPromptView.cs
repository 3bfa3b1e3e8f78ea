/*
 * Dialog asking what to do with unsaved changes, returning save, discard or cancel.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
	using Fennotor.WorkPlan.UI.Interfaces;

	public interface IUnsavedChangesPromptView : IView
	{
        UnsavedChangesResponse ShowView();
	}
}
