/*
 * View contract whose ShowView opens the view and returns a boolean result.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UI.ViewInterfaces
{
	public interface IWorkPlanImportFileView : IView
	{
		bool ShowView();
	}
}
