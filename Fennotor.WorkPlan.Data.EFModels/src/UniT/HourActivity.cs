using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.UniT
{
    /// <summary>
    /// The host's hour activities (t..Activities), read only. BudgetType 0 or -1: no budget.
    /// </summary>
    [Table("Activities", Schema = "dbo")]
    public class HourActivity
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public virtual int ActivityID { get; set; }
        public virtual int? BudgetType { get; set; }
    }
}
