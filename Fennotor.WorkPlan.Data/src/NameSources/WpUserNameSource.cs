/*
 * Looks up a WorkPlan user's name by UserNumber in the WorkPlan users table of database t. Lookups
 * are served through a NameCache.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class WpUserNameSource : IWpUserNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public WpUserNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "select Name from t.WorkPlan.users WHERE UserNumber = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
