/*
 * Dialog with a settable recurrence pattern, used to create a rule based on another rule.
 */
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface ICreateRuleBasedOnRuleView : IView
    {
        SimpleRecurrencePattern RecurrencePattern { get; set; }

        bool ShowView();
    }
}
