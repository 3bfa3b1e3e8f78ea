using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    /// <summary>
    /// ColorCode is a WPF colour string, e.g. "#FF87CEFA".
    /// </summary>
    [Table("EmployeeColors", Schema = "WorkPlan")]
    public class WorkPlanEmployeeColor
    {
        public virtual int Id { get; set; }
        public virtual int EmployeeRef { get; set; }
        public virtual string ColorCode { get; set; }
    }
}
