/*
 * Contract for saving, loading, querying, validating, adjusting, deleting and recalculating
 * budgets. Queries take a predicate expression over OrderBudget entities and return BudgetModel
 * arrays.
 */
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Budget.Validation;
using Fennotor.WorkPlan.Data.EFModels.WorkPlan.Budget;
using System;
using System.Linq.Expressions;

namespace Fennotor.WorkPlan.Budget.Services
{
    public interface IBudgetService
    {
        void SaveBudget(BudgetModel model);
        BudgetModel GetBudget(int id);
        BudgetModel[] GetAllBudgets();
        BudgetModel[] GetBudgets(Expression<Func<OrderBudget, bool>> predicate);
        ValidationResult ValidateBudget(BudgetModel model);
        void SaveBudgetAdjustments(BudgetModel model);
        void DeleteBudget(int id);
        BudgetModel RecalculateBudget(int budgetId);
    }
}
