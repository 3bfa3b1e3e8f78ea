/*
 * Entity mapping for one row of the [WorkPlan].[Rules] table; each rule belongs to one plan
 * through WorkPlanRef, and its RuleLinks use the same link type as WorkPlanRow.RuleLinks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// A recurrence that generates the plan's rows; Type holds the recurrence frequency and
    /// WeekDays a comma list of day numbers 1-7.
    /// </summary>
    [Table("Rules", Schema = "WorkPlan")]
    public class WorkPlanRule
    {
        public virtual int Id { get; set; }
        public virtual int WorkPlanRef { get; set; }
        /// <summary>
        /// Names WorkPlanRef as the key column of the WorkPlan navigation, so Entity Framework adds
        /// no foreign key column of its own.
        /// </summary>
        [ForeignKey("WorkPlanRef")]
        public virtual WorkPlan WorkPlan { get; set; }
        public virtual int Type { get; set; }
        /// <summary>
        /// These nullable recurrence fields may hold NULL, so a rule can leave any of them unset.
        /// </summary>
        public virtual int? Interval { get; set; }
        public virtual int? Day { get; set; }
        public virtual int? Month { get; set; }
        public virtual int? WeekDay { get; set; }
        public virtual string WeekDays { get; set; }
        public virtual int? Number { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual DateTime FromTime { get; set; }
        public virtual DateTime ToTime { get; set; }
        public virtual DateTime LastEdit { get; set; }

        public virtual ICollection<WorkPlanRuleLink> RuleLinks { get; set; }
    }
}
