using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// An employee who may stand in on an order.
    /// </summary>
    [Table("SubstituteCandidateLinks", Schema = "WorkPlan")]
    public class WorkPlanSubstituteCandidateLink
    {
        public virtual int Id { get; set; }
        public virtual int OrderRef { get; set; }
        public virtual int EmployeeRef { get; set; }
    }
}
