using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// Links the row of an addition plan (a substitute's hours) to the deviation row it covers.
    /// </summary>
    [Table("AdditionLinks", Schema = "WorkPlan")]
    public class WorkPlanAdditionLink
    {
        public virtual int Id { get; set; }
        public virtual int AdditionRowRef { get; set; }
        [ForeignKey("AdditionRowRef")]
        public virtual WorkPlanRow AdditionRow { get; set; }
        public virtual int? DeviationRowRef { get; set; }
        [ForeignKey("DeviationRowRef")]
        public virtual WorkPlanRow DeviationRow { get; set; }
    }
}
