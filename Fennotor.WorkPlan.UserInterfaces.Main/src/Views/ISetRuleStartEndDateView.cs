/*
 * Dialog opened for a work plan id, with settable new start and end dates for a rule.
 */
using System;
using Fennotor.WorkPlan.UI.Interfaces;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Views
{
    public interface ISetRuleStartEndDateView : IView
    {
        DateTime NewStartDate { get; set; }
        DateTime NewEndDate { get; set; }

        bool ShowView(int workPlanId);
    }
}
