/*
 * Maps WorkPlan.OrderBudgetDetails: a dated period of one OrderBudget, linked by OrderBudgetId,
 * together with the adjustments that change its amount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget
{
    /// <summary>
    /// One period of a budget: Amount is OriginalAmount plus the adjustments' changes.
    /// </summary>
    [Table("OrderBudgetDetails", Schema = "WorkPlan")]
    public class OrderBudgetDetail
    {
        public virtual int Id { get; set; }
        public virtual int OrderBudgetId { get; set; }
        [ForeignKey("OrderBudgetId")]
        public virtual OrderBudget Budget { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        /// <summary>
        /// Example: an OriginalAmount of 100 with adjustments of +20 and -5 gives an Amount of 115.
        /// </summary>
        public virtual decimal Amount { get; set; }
        public virtual decimal OriginalAmount { get; set; }

        public virtual ICollection<OrderBudgetDetailAdjustment> Adjustments { get; set; }
    }
}
