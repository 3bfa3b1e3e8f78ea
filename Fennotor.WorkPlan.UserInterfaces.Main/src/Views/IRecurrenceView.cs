/*
 * Titled recurrence dialog that hosts a form panel and carries a settable recurrence pattern.
 */
using Fennotor.WorkPlan.Recurrence;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IRecurrenceView : IView
    {
        bool ShowView(string title, IRecurrenceFormPanelView recurrenceFormPanelView);
        SimpleRecurrencePattern RecurrencePattern { get; set; }
    }
}
