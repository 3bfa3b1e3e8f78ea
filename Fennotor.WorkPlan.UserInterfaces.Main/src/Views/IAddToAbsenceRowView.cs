/*
 * Dialog opened for an employee, returning a bool and exposing chosen order and hour activity
 * references.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IAddToAbsenceRowView : IView
    {
        bool ShowView(int employeeRef);

		int OrderRef { get; }
		int HourActivityRef { get; }
	}
}
