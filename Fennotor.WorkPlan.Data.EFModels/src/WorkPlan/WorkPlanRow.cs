using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// One day of a plan. Status holds a <see cref="WorkPlanStatus"/>; IsFinalized is nonzero once
    /// the row has been transferred and is locked.
    /// </summary>
    [Table("Rows", Schema = "WorkPlan")]
    public class WorkPlanRow
    {
        public virtual int Id { get; set; }
        public virtual int WorkPlanRef { get; set; }
        [ForeignKey("WorkPlanRef")]
        public virtual WorkPlan WorkPlan { get; set; }
        public virtual int Status { get; set; }
        public virtual int IsFinalized { get; set; }
        public virtual DateTime LastEdit { get; set; }
        public virtual DateTime Date { get; set; }
        public virtual DateTime FromTime { get; set; }
        public virtual DateTime ToTime { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string Description { get; set; }

        public virtual ICollection<WorkPlanRuleLink> RuleLinks { get; set; }
        [InverseProperty("DeviationRow")]
        public virtual ICollection<WorkPlanAbsenceLink> DeviationAbsenceLinks { get; set; }
    }
}
