using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// Links a deviation row to the absence row that holds the hours missing from it.
    /// </summary>
    [Table("AbsenceLinks", Schema = "WorkPlan")]
    public class WorkPlanAbsenceLink
    {
        public virtual int Id { get; set; }
        public virtual int AbsenceRowRef { get; set; }
        [ForeignKey("AbsenceRowRef")]
        public virtual WorkPlanRow AbsenceRow { get; set; }
        public virtual int DeviationRowRef { get; set; }
        [ForeignKey("DeviationRowRef")]
        public virtual WorkPlanRow DeviationRow { get; set; }
    }
}
