/*
 * A read-only detail tab listing the rules behind the plans of the current group that are active
 * in the selected week. Refresh finds those plans, loads their rules together with each owning
 * plan, and flattens each rule into a RuleDetailsRow with a readable recurrence text. HasChanges
 * always returns false and Save does nothing, so the tab host never has anything to write here.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Extensions;
using Fennotor.WorkPlan.UserInterfaces.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection.Filters;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// Read-only tab of the rules behind the plans shown in the selected week.
    /// </summary>
    public class RuleDetailsTabViewModel : ViewModelBase, IDetailTabViewModel
    {
        private readonly ISelection selection;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly IStringProvider strings;
        private ObservableCollection<RuleDetailsRow> rows = new ObservableCollection<RuleDetailsRow>();

        public RuleDetailsTabViewModel(ISelection selection, IWorkPlanDbSource workPlanDbSource, IStringProvider strings)
        {
            this.selection = selection;
            this.workPlanDbSource = workPlanDbSource;
            this.strings = strings;
        }

        public ObservableCollection<RuleDetailsRow> Rows
        {
            get { return rows; }
            private set { Set(ref rows, value); }
        }

        public int OrderPriority => 30;

        public string HeaderText => strings.Get("workplan.rule_details.tab_header");

        public bool HasChanges()
        {
            return false;
        }

        public void Refresh()
        {
            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                // This query is not run on its own; it is composed into the rule query below and
                // sent as part of one command.
                var planIds = db.UniT.WorkPlans.Where(selection.ForGroup()).Where(selection.ActiveInWeek()).Select(wp => wp.Id);
                // Include loads each rule's WorkPlan in the same query, so the projection can read
                // Description, dates and refs without more lookups; rows are sorted by plan id.
                var rules = db.UniT.WorkPlanRules.Include(rule => rule.WorkPlan).Where(rule => planIds.Contains(rule.WorkPlanRef)).OrderBy(rule => rule.WorkPlanRef).ToList();
                // The ObservableCollection constructor enumerates the projection at once, so the
                // recurrence text below is built while db is still open.
                Rows = new ObservableCollection<RuleDetailsRow>(rules.Select(rule => new RuleDetailsRow
                {
                    WorkPlanRef = rule.WorkPlanRef,
                    Description = rule.WorkPlan.Description,
                    OrderRef = rule.WorkPlan.OrderRef,
                    EmployeeRef = rule.WorkPlan.EmployeeRef,
                    StartDate = rule.WorkPlan.StartDate,
                    EndDate = rule.WorkPlan.EndDate,
                    Recurrence = db.CreateSimpleRecurrencePatternFromRecurrence(rule).GetRecurrenceDescription(),
                    FromTime = rule.FromTime,
                    ToTime = rule.ToTime,
                    Amount = rule.Amount
                }));
            }
        }

        public void Save()
        {
            // Nothing here is editable.
        }

        /// <summary>
        /// A plain data row with no change notification, which is enough because the tab never
        /// edits it.
        /// </summary>
        public class RuleDetailsRow
        {
            public int WorkPlanRef { get; set; }
            public string Description { get; set; }
            public int OrderRef { get; set; }
            public int EmployeeRef { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public string Recurrence { get; set; }
            public DateTime FromTime { get; set; }
            public DateTime ToTime { get; set; }
            public decimal Amount { get; set; }
        }
    }
}
