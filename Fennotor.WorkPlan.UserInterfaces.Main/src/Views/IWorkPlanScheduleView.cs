/*
 * Work plan schedule dialog with settable group references and a current date, returning a bool
 * when shown.
 */
using System;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IWorkPlanScheduleView : IView
    {
        bool ShowView();
        int[] Groups { get; set; }
        DateTime CurrentDate { get; set; }
    }
}
