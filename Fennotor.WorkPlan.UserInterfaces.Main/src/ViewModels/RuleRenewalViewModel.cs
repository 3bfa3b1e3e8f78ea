/*
 * Lists rule plans about to expire and extends them in the background. Refresh queries candidates
 * with optional order and Dim filters, then asks the end-date service for each rule's NewEndDate.
 * StartRenewal walks the checked rules that are not yet renewed on a thread-pool task, writing
 * each new end in its own database context and recording Status per rule. IsRenewing disables both
 * commands while a run is active, and CancelRenewal stops the run before its next rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Dapper;
using Fennotor.Common.Utils.WPF;
using Fennotor.WorkPlan.Budget.Services;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.Data.Main.Interfaces;
using Fennotor.WorkPlan.UserInterfaces.Main.Enums;
using Fennotor.WorkPlan.UserInterfaces.Main.Views;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// Rule plans that end between today and ExpiresBefore, filtered by order and Dim1-Dim4 (0 for
    /// all). Renewing moves the end of each checked rule to the date the rule settings propose for
    /// a start the day after its end, and generates the new rows.
    /// </summary>
    public class RuleRenewalViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly IWorkPlanDbSource workPlanDbSource;
        private readonly IEndDateCalculationService endDateCalculationService;
        private CancellationTokenSource cancellation;
        private IList<RenewableRule> rules = new List<RenewableRule>();
        private bool isRenewing;
        private bool isGroupByVisible;
        private bool isFilterRowVisible;

        public RuleRenewalViewModel(IConnectionFactory connectionFactory, IWorkPlanDbSource workPlanDbSource, IEndDateCalculationService endDateCalculationService)
        {
            this.connectionFactory = connectionFactory;
            this.workPlanDbSource = workPlanDbSource;
            this.endDateCalculationService = endDateCalculationService;
            // Refresh and Renew are both blocked while a run is active, so Rules is not replaced
            // under the running task.
            RefreshCommand = new DelegateCommand(o => Refresh(), o => !IsRenewing);
            RenewCommand = new DelegateCommand(o => StartRenewal(), o => !IsRenewing);
        }

        /// <summary>
        /// Defaults to 31 December of the year in which the view model was created.
        /// </summary>
        public DateTime ExpiresBefore { get; set; } = new DateTime(DateTime.Today.Year, 12, 31);
        public int OrderRef { get; set; }
        public int Dim1 { get; set; }
        public int Dim2 { get; set; }
        public int Dim3 { get; set; }
        public int Dim4 { get; set; }

        public IList<RenewableRule> Rules
        {
            get { return rules; }
            private set { Set(ref rules, value); }
        }

        public bool IsRenewing
        {
            get { return isRenewing; }
            private set { Set(ref isRenewing, value); }
        }

        public Task RenewalTask { get; private set; }

        public bool IsGroupByVisible
        {
            get { return isGroupByVisible; }
            set { Set(ref isGroupByVisible, value); }
        }

        public bool IsFilterRowVisible
        {
            get { return isFilterRowVisible; }
            set { Set(ref isFilterRowVisible, value); }
        }

        public ICommand RefreshCommand { get; }
        public ICommand RenewCommand { get; }

        public void Refresh()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // BETWEEN includes both ends, so rules ending today or on ExpiresBefore are
                // listed. A filter value of 0 makes its OR test true for every row, e.g. OrderRef
                // 0 lists all orders.
                Rules = connection.Query<RenewableRule>(@"SELECT Id AS WorkPlanId, OrderRef, EmployeeRef, HourActivityRef, Description, StartDate, EndDate
FROM t.[WorkPlan].[WorkPlans]
WHERE [Type] = 1 AND EndDate BETWEEN @Today AND @ExpiresBefore
    AND (@OrderRef = 0 OR OrderRef = @OrderRef) AND (@Dim1 = 0 OR Dim1 = @Dim1) AND (@Dim2 = 0 OR Dim2 = @Dim2)
    AND (@Dim3 = 0 OR Dim3 = @Dim3) AND (@Dim4 = 0 OR Dim4 = @Dim4)
ORDER BY EndDate, OrderRef;", new { DateTime.Today, ExpiresBefore, OrderRef, Dim1, Dim2, Dim3, Dim4 }).ToList();
            }
            // A rule ending 31 March asks the service about a start on 1 April, and the answer
            // becomes NewEndDate.
            foreach (var rule in Rules)
                rule.NewEndDate = endDateCalculationService.CalculateEndDate(rule.EndDate.AddDays(1));
        }

        /// <summary>
        /// Renews the checked rules not yet renewed, one by one, until done or cancelled.
        /// </summary>
        public Task StartRenewal()
        {
            // The pending list is taken on the calling thread before the task starts, so checking
            // boxes later does not change a running batch. Renewed rules are skipped, so a second
            // run covers only failed or untouched ones.
            var pending = Rules.Where(r => r.IsSelected && r.Status != RenewableRuleStatus.Renewed).ToList();
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            IsRenewing = true;
            RenewalTask = Task.Run(() =>
            {
                // The token is tested before each rule, so a cancel lets the current rule finish
                // and stops the rest, which keep their current Status.
                foreach (var rule in pending.TakeWhile(r => !token.IsCancellationRequested))
                {
                    rule.Status = RenewableRuleStatus.Renewing;
                    try
                    {
                        // Each rule gets its own context, so a failure leaves the rules already
                        // saved unchanged.
                        using (var db = workPlanDbSource.CreateWorkPlanDb())
                        {
                            db.Open();
                            // The start date is written back as loaded; only the end moves.
                            db.SetWorkPlanStartEndDate(rule.WorkPlanId, rule.StartDate, rule.NewEndDate);
                            db.Save();
                        }
                        // EndDate is updated only after the save has succeeded.
                        rule.EndDate = rule.NewEndDate;
                        rule.Status = RenewableRuleStatus.Renewed;
                    }
                    catch (Exception ex)
                    {
                        // The error is shown on the rule and the loop continues with the next one.
                        rule.StatusText = ex.Message;
                        rule.Status = RenewableRuleStatus.Failed;
                    }
                }
                // Reached after the last rule or after a cancel, which enables the commands again.
                IsRenewing = false;
            });
            return RenewalTask;
        }

        public void CancelRenewal()
        {
            // Does nothing if no renewal has been started.
            cancellation?.Cancel();
        }

        /// <summary>
        /// Dapper fills it through the WorkPlanId alias. IsSelected starts true, so every listed
        /// rule is checked by default, and only IsSelected, Status and StatusText raise change
        /// notifications.
        /// </summary>
        public class RenewableRule : ViewModelBase
        {
            private bool isSelected = true;
            private RenewableRuleStatus status;
            private string statusText;

            public int WorkPlanId { get; set; }
            public int OrderRef { get; set; }
            public int EmployeeRef { get; set; }
            public int HourActivityRef { get; set; }
            public string Description { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public DateTime NewEndDate { get; set; }

            public bool IsSelected
            {
                get { return isSelected; }
                set { Set(ref isSelected, value); }
            }

            public RenewableRuleStatus Status
            {
                get { return status; }
                set { Set(ref status, value); }
            }

            public string StatusText
            {
                get { return statusText; }
                set { Set(ref statusText, value); }
            }
        }
    }
}
