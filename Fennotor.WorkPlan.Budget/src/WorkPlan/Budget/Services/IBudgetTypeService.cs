/*
 * Looks up a budget type model by its id.
 */
using Fennotor.WorkPlan.Budget.Models;

namespace Fennotor.WorkPlan.Budget.Services
{
    public interface IBudgetTypeService
    {
        BudgetTypeModel GetBudgetType(int id);
    }
}
