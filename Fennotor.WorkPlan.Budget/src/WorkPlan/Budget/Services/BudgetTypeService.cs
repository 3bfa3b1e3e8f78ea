/*
 * Looks up a budget type's name by id with one scalar query through the connection factory.
 */
using Fennotor.WorkPlan.Budget.Models;
using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Budget.Services
{
    public class BudgetTypeService : IBudgetTypeService
    {
        private readonly IConnectionFactory connectionFactory;

        public BudgetTypeService(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
        }

        /// <summary>
        /// Null when no budget type has this id.
        /// </summary>
        public BudgetTypeModel GetBudgetType(int id)
        {
            // ISNULL turns a stored null name into an empty string, so a type row without a name
            // still gives a type instead of reading as missing.
            var name = connectionFactory.ExecuteScalar("SELECT ISNULL([Name], '') FROM t.[WorkPlan].[OrderBudgetTypes] WHERE [Id] = @0;", id);
            return name == null ? null : new BudgetTypeModel { Id = id, Name = (string)name };
        }
    }
}
