/*
 * Dialog for moving a work plan, opened for a given employee.
 */
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IMoveWorkPlanView : IView
    {
        bool ShowView(int employeeRef);
    }
}
