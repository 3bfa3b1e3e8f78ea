/*
 * Looks up a dimension type's name by ID in the Dimensjonstype table. Lookups are served through a
 * NameCache keyed by that ID.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class DimensionTypeNameSource : IDimensionTypeNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public DimensionTypeNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "SELECT Navn FROM y..Dimensjonstype WHERE ID = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
