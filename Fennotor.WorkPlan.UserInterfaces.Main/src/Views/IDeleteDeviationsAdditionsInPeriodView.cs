/*
 * Dialog opened with a work plan, a date range and an employee, to delete the deviations and
 * additions in that period.
 */
using System;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IDeleteDeviationsAdditionsInPeriodView : IView
    {
        bool ShowView(int workPlanRef, DateTime fromDate, DateTime toDate, int employee);
    }
}
