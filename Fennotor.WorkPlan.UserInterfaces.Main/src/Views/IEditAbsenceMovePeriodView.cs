/*
 * Dialog for moving an absence, with a settable hour activity reference and settable from and to
 * dates.
 */
using System;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IEditAbsenceMovePeriodView : IView
    {
        int HourActivityRef { get; set; }
        DateTime FromDate { get; set; }
        DateTime ToDate { get; set; }

        bool ShowView();
    }
}
