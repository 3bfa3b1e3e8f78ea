/*
 * Maps WorkPlan.OrderBudgets: one budget of an order over a date range, made from a template,
 * whose period rows are loaded through Details.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget
{
    /// <summary>
    /// An order's budget of one budget type (t..Activities.BudgetType), split into periods.
    /// </summary>
    [Table("OrderBudgets", Schema = "WorkPlan")]
    public class OrderBudget
    {
        public virtual int Id { get; set; }
        public virtual int OrderBudgetTemplateId { get; set; }
        public virtual string Description { get; set; }
        public virtual int OrderRef { get; set; }
        public virtual int BudgetTypeId { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }

        /// <summary>
        /// Matched to OrderBudgetDetail through its OrderBudgetId foreign key.
        /// </summary>
        public virtual ICollection<OrderBudgetDetail> Details { get; set; }
    }
}
