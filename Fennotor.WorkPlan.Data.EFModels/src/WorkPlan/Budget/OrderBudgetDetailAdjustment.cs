/*
 * Maps WorkPlan.OrderBudgetDetailAdjustments: one signed change to a budget period's amount, with
 * a comment, a signature and the insert time that the database sets.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget
{
    [Table("OrderBudgetDetailAdjustments", Schema = "WorkPlan")]
    public class OrderBudgetDetailAdjustment
    {
        public virtual int Id { get; set; }
        public virtual int OrderBudgetDetailId { get; set; }
        [ForeignKey("OrderBudgetDetailId")]
        public virtual OrderBudgetDetail Detail { get; set; }
        public virtual string Comment { get; set; }
        /// <summary>
        /// Added to the period's amount, so a negative value lowers it.
        /// </summary>
        public virtual decimal AmountChange { get; set; }
        public virtual string Signature { get; set; }
        /// <summary>
        /// Set by the database when the adjustment is inserted.
        /// </summary>
        [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
        public virtual DateTime Created { get; set; }
    }
}
