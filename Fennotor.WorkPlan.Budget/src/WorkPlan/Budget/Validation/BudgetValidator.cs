/*
 * Checks a budget before it is saved and yields a message key, with date arguments where useful,
 * for each broken rule. Every rule is checked, so one budget can produce several errors, including
 * one per faulty period.
 */
using System.Collections.Generic;
using System.Linq;
using Fennotor.WorkPlan.Budget.Models;

namespace Fennotor.WorkPlan.Budget.Validation
{
    /// <summary>
    /// A budget needs an order, a budget type and periods that lie inside it without overlapping.
    /// </summary>
    public class BudgetValidator : IValidator<BudgetModel>
    {
        public IEnumerable<ValidationError> Validate(BudgetModel model)
        {
            if (model.OrderRef <= 0)
                yield return new ValidationError("workplan.budget.validation.order_missing");
            if (model.BudgetType <= 0)
                yield return new ValidationError("workplan.budget.validation.budget_type_missing");
            if (model.EndDate < model.StartDate)
                yield return new ValidationError("workplan.budget.validation.end_before_start");
            if (model.Details.Count == 0)
                yield return new ValidationError("workplan.budget.validation.no_periods");

            var budgetRange = new DateTimeRange(model.StartDate, model.EndDate);
            DateTimeRange? previous = null;
            // Sorted by start, any overlap shows between neighbours.
            foreach (var detail in model.Details.OrderBy(d => d.StartDate))
            {
                var range = new DateTimeRange(detail.StartDate, detail.EndDate);
                // A period whose end lies before its start is reported under the same key as a
                // period outside the budget.
                if (range.End < range.Start || !budgetRange.Contains(range))
                    yield return new ValidationError("workplan.budget.validation.period_outside_budget", range.Start.ToShortDateString(), range.End.ToShortDateString());
                // The message names this period's start and the end of the earlier period it
                // overlaps.
                if (previous.HasValue && previous.Value.Intersects(range))
                    yield return new ValidationError("workplan.budget.validation.periods_overlap", range.Start.ToShortDateString(), previous.Value.End.ToShortDateString());
                // previous moves on even after an error, so each period is compared only with its
                // direct neighbour in start order.
                previous = range;
            }
        }
    }
}
