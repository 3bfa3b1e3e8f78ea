/*
 * Maps WorkPlan.InvoiceRows: an amount and price billed for one plan.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan
{
    [Table("InvoiceRows", Schema = "WorkPlan")]
    public class WorkPlanInvoiceRow
    {
        public virtual int Id { get; set; }
        /// <summary>
        /// Because this column is named WorkPlanRef, UniTDbContext logs changes to this row under
        /// its plan.
        /// </summary>
        public virtual int WorkPlanRef { get; set; }
        [ForeignKey("WorkPlanRef")]
        public virtual WorkPlan WorkPlan { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual decimal Price { get; set; }
    }
}
