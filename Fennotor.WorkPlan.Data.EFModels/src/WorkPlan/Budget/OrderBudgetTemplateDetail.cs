/*
 * Maps WorkPlan.OrderBudgetTemplateDetails: an amount line of an OrderBudgetTemplate, with its
 * distribution mode, seven weekday flags and a weekday interval mode.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget
{
    /// <summary>
    /// One amount line of a budget template; DistributionMode and WeekdaysIntervalMode are the
    /// budget module's enum values.
    /// </summary>
    [Table("OrderBudgetTemplateDetails", Schema = "WorkPlan")]
    public class OrderBudgetTemplateDetail
    {
        public virtual int Id { get; set; }
        public virtual int OrderBudgetTemplateId { get; set; }
        [ForeignKey("OrderBudgetTemplateId")]
        public virtual OrderBudgetTemplate Template { get; set; }
        /// <summary>
        /// Stored as a plain int, so this class accepts any value and maps it to no enum.
        /// </summary>
        public virtual int DistributionMode { get; set; }
        public virtual decimal Amount { get; set; }
        /// <summary>
        /// Each weekday is its own bool column, Monday through Sunday.
        /// </summary>
        public virtual bool Monday { get; set; }
        public virtual bool Tuesday { get; set; }
        public virtual bool Wednesday { get; set; }
        public virtual bool Thursday { get; set; }
        public virtual bool Friday { get; set; }
        public virtual bool Saturday { get; set; }
        public virtual bool Sunday { get; set; }
        public virtual int WeekdaysIntervalMode { get; set; }
    }
}
