/*
 * Dialog opened for an employee and a date range to edit an absence.
 */
using System;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface IEditAbsenceView : IView
    {
        bool ShowView(int employeeRef, DateTime fromDate, DateTime toDate);
    }
}
