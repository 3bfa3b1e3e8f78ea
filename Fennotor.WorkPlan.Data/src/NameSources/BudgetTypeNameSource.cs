/*
 * Looks up an order budget type's name by Id in the WorkPlan OrderBudgetTypes table. The lookup
 * goes through a NameCache, whose FetchNewValue runs the query with the key bound to @Key.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class BudgetTypeNameSource : IBudgetTypeNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public BudgetTypeNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "SELECT [Name] FROM t.[WorkPlan].[OrderBudgetTypes] WHERE [Id] = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
