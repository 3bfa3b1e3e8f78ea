/*
 * Lists every rule a budget template breaks, as message keys. Because it is an iterator, all rules
 * are checked rather than stopping at the first.
 */
using System.Collections.Generic;
using System.Linq;
using Fennotor.WorkPlan.Budget.Models;

namespace Fennotor.WorkPlan.Budget.Validation
{
    /// <summary>
    /// A template needs an order, a budget type and amount lines; a line per weekday needs a
    /// weekday.
    /// </summary>
    public class BudgetTemplateValidator : IValidator<BudgetTemplateModel>
    {
        public IEnumerable<ValidationError> Validate(BudgetTemplateModel model)
        {
            if (model.OrderRef <= 0)
                yield return new ValidationError("workplan.budget.validation.order_missing");
            // A null budget type counts as id 0 and so as missing.
            if ((model.BudgetType?.Id ?? 0) <= 0)
                yield return new ValidationError("workplan.budget.validation.budget_type_missing");
            if (model.Details.Count == 0)
                yield return new ValidationError("workplan.budget.validation.no_amount_lines");
            // A weekday line with no day chosen would produce zero in every generated period.
            if (model.Details.Any(d => d.DistributionMode == DistributionMode.Weekdays
                                       && !(d.Monday || d.Tuesday || d.Wednesday || d.Thursday || d.Friday || d.Saturday || d.Sunday)))
                yield return new ValidationError("workplan.budget.validation.no_weekdays");
        }
    }
}
