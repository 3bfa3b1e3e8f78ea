/*
 * Looks up a user's name by ID in the adm_User table of the uniadmin database. Lookups are served
 * through a NameCache.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class UserNameSource : IUserNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public UserNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "SELECT Name FROM uniadmin..adm_User WHERE ID = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
