/*
 * Declares a view contract that extends IView with one boolean-returning display method.
 */
using Fennotor.WorkPlan.UI.Interfaces;


namespace Fennotor.WorkPlan.WorkAssignment.UI.Views
{
    public interface IWorkAssignmentMainView : IView
    {
        bool ShowView();
    }
}
