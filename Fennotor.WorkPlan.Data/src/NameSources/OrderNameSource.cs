/*
 * Uses an order's Kommentarer column as its name, looked up by Ordrenr in the ORDRE table and
 * served through a NameCache.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class OrderNameSource : IOrderNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public OrderNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "SELECT Kommentarer FROM c..ORDRE WHERE Ordrenr = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
