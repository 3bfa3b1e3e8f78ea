/*
 * Lists one employee's plans from a chosen date on and hands the checked ones to another employee.
 * Setting EmployeeNo or MoveFromDate reloads both lists through CopyWorkPlanViewModel.LoadPlans,
 * split by plan type into RulePlans and SinglePlans. Finish reads MoveToEmployeeNo once and then
 * works through one open work-plan database. Rules are each saved as soon as they are handled,
 * while all single plans are saved together at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennotor.WorkPlan.Data;
using Fennotor.WorkPlan.Data.Main.Exceptions;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.Data.Main.Services;
using static Fennotor.WorkPlan.UserInterfaces.Main.ViewModels.CopyWorkPlanViewModel;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// Moves the checked plans of one employee to another from MoveFromDate on.
    /// </summary>
    public class MoveWorkPlanViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly IWorkPlanCopyService copyService;
        private int employeeNo;
        /// <summary>
        /// Starts at today's date, so the lists can load before the user picks a date.
        /// </summary>
        private DateTime moveFromDate = DateTime.Today;
        private IList<PlanRow> rulePlans = new List<PlanRow>();
        private IList<PlanRow> singlePlans = new List<PlanRow>();

        public MoveWorkPlanViewModel(IConnectionFactory connectionFactory, IWorkPlanDbSource workPlanDbSource, IWorkPlanCopyService copyService)
        {
            this.connectionFactory = connectionFactory;
            this.workPlanDbSource = workPlanDbSource;
            this.copyService = copyService;
        }

        public int EmployeeNo
        {
            get { return employeeNo; }
            set
            {
                Set(ref employeeNo, value);
                // LoadPlans runs on every assignment, whether or not the value changed.
                LoadPlans();
            }
        }

        public int MoveToEmployeeNo { get; set; }

        public DateTime MoveFromDate
        {
            get { return moveFromDate; }
            set
            {
                // Only the date part is kept, so a value of 14:30 on a day becomes midnight and
                // rules starting that same day pass the StartDate >= MoveFromDate test in Finish.
                Set(ref moveFromDate, value.Date);
                LoadPlans();
            }
        }

        public IList<PlanRow> RulePlans
        {
            get { return rulePlans; }
            private set { Set(ref rulePlans, value); }
        }

        public IList<PlanRow> SinglePlans
        {
            get { return singlePlans; }
            private set { Set(ref singlePlans, value); }
        }

        private void LoadPlans()
        {
            var plans = CopyWorkPlanViewModel.LoadPlans(connectionFactory, EmployeeNo, MoveFromDate);
            // Type is compared as an int, so a plan whose type is neither Rule nor Single appears
            // in neither list and cannot be moved.
            RulePlans = plans.Where(p => p.Type == (int)WorkPlanRegType.Rule).ToList();
            SinglePlans = plans.Where(p => p.Type == (int)WorkPlanRegType.Single).ToList();
        }

        /// <summary>
        /// A rule that starts on or after MoveFromDate and has no finalized row changes employee;
        /// any other rule is copied to the new employee from MoveFromDate and ends the day before
        /// for the old one. A single plan changes employee unless a row of it is finalized.
        /// </summary>
        public void Finish()
        {
            var toEmployee = MoveToEmployeeNo;
            // With no target employee, or a target equal to the source, Finish returns without
            // touching the database.
            if (toEmployee <= 0 || toEmployee == EmployeeNo)
                return;

            using (var db = workPlanDbSource.CreateWorkPlanDb())
            {
                db.Open();
                foreach (var rule in RulePlans.Where(p => p.IsSelected))
                {
                    if (rule.StartDate >= MoveFromDate && !db.HasFinalizedRows(rule.Id))
                    {
                        db.GetWorkPlanByID(rule.Id).EmployeeRef = toEmployee;
                        // Saved at once, and continue skips the copy and cut-off steps below.
                        db.Save();
                        continue;
                    }

                    using (var copier = copyService.GetCopier(rule.Id))
                    {
                        // The clamp makes the copy start no earlier than MoveFromDate: a rule from
                        // 1 January moved from 1 March is copied from 1 March, and the original
                        // then ends on the last day of February.
                        copier.WorkPlanAction = wp =>
                        {
                            wp.EmployeeRef = toEmployee;
                            if (wp.StartDate < MoveFromDate)
                                wp.StartDate = MoveFromDate;
                        };
                        copier.Copy();
                    }
                    // Reopens the context, so each change is saved before the next.
                    db.SetWorkPlanStartEndDate(rule.Id, rule.StartDate, MoveFromDate.AddDays(-1));
                    db.Save();
                }

                foreach (var single in SinglePlans.Where(p => p.IsSelected))
                {
                    // The first finalized single plan throws, so the final Save is never reached,
                    // while the rule changes saved above stay saved.
                    if (db.HasFinalizedRows(single.Id))
                        throw new WorkPlanRowIsLockedException();
                    db.GetWorkPlanByID(single.Id).EmployeeRef = toEmployee;
                }
                // One save covers every reassigned single plan.
                db.Save();
            }
        }
    }
}
