/*
 * Looks up an activity name by ActivityID in the Activities table. Lookups are served through a
 * NameCache keyed by that ID.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class HourActivityNameSource : IHourActivityNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public HourActivityNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "SELECT ActivityName FROM t..Activities WHERE ActivityID = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
