/*
 * Holds the proposed new start and end dates of one rule plan beside the plan's current period.
 * Refresh loads the description, dates and last finalized day in one query for WorkPlanId. The new
 * dates are only stored here and are neither checked nor written by this view model.
 */
using System;
using System.Linq;
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// New start and end dates for a rule plan, shown with the plan's current period and its last
    /// finalized day, before which the end cannot be set.
    /// </summary>
    public class SetRuleStartEndDateViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        /// <summary>
        /// Both dates stay at DateTime.MinValue until they are set.
        /// </summary>
        private DateTime newStartDate;
        private DateTime newEndDate;
        private PlanInfo plan;

        public SetRuleStartEndDateViewModel(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        public int WorkPlanId { get; set; }

        public DateTime NewStartDate
        {
            get { return newStartDate; }
            set { Set(ref newStartDate, value); }
        }

        public DateTime NewEndDate
        {
            get { return newEndDate; }
            set { Set(ref newEndDate, value); }
        }

        public PlanInfo Plan
        {
            get { return plan; }
            private set { Set(ref plan, value); }
        }

        public void Refresh()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // The correlated MAX gives NULL when the plan has no finalized rows, hence the
                // nullable LastFinalizedDate. SingleOrDefault leaves Plan null when no plan has
                // this id.
                Plan = connection.Query<PlanInfo>(@"SELECT wp.Description, wp.StartDate, wp.EndDate,
    (SELECT MAX([Date]) FROM t.[WorkPlan].[Rows] WHERE WorkPlanRef = wp.Id AND IsFinalized <> 0) AS LastFinalizedDate
FROM t.[WorkPlan].[WorkPlans] AS wp WHERE wp.Id = @WorkPlanId;", new { WorkPlanId }).SingleOrDefault();
            }
        }

        public class PlanInfo
        {
            public string Description { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public DateTime? LastFinalizedDate { get; set; }
        }
    }
}
