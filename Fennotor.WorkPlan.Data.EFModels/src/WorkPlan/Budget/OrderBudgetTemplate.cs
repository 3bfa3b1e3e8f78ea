using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget
{
    /// <summary>
    /// How an order's budgets of one type are made (OrderBudgets.OrderBudgetTemplateId).
    /// DistributionKey is the budget module's enum value.
    /// </summary>
    [Table("OrderBudgetTemplates", Schema = "WorkPlan")]
    public class OrderBudgetTemplate
    {
        public virtual int Id { get; set; }
        public virtual string Description { get; set; }
        public virtual int OrderRef { get; set; }
        public virtual int BudgetTypeId { get; set; }
        public virtual int DistributionKey { get; set; }

        public virtual ICollection<OrderBudgetTemplateDetail> Details { get; set; }
    }
}
