/*
 * Embeddable Windows Forms panel for a recurring entry. It exposes its control for hosting, along
 * with a settable employee, order, activity, amount and time range.
 */
using System.Windows.Forms;
using Fennotor.WorkPlan.UI.Interfaces;
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IRecurrenceFormPanelView : IView
    {
        UserControl GetControl();

        int EmployeeRef { get; set; }
        int OrderRef { get; set; }
        int HourActivityRef { get; set; }
        decimal Amount { get; set; }
        DateTime FromTime { get; set; }
        DateTime ToTime { get; set; }
    }
}
