/*
 * Looks up a customer name by account number. The query joins c_Name to DEBITOR on NameID and
 * filters on Kontonr, and results are served through a NameCache.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class CustomerNameSource : ICustomerNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public CustomerNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "SELECT Name FROM c..c_Name AS cn JOIN c..DEBITOR AS deb ON deb.NameID = cn.ID WHERE deb.Kontonr = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
