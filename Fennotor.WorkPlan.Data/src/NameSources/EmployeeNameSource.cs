/*
 * Looks up an employee's name by employee number. The query joins c_Name to tl_Employee on NameID
 * and matches EmployeeNumber, and results are served through a NameCache.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class EmployeeNameSource : IEmployeeNameSource
    {
        private IConnectionFactory connectionFactory;
        private NameCache<int, string> nameCache;

        public EmployeeNameSource(IConnectionFactory connectionFactory)
        {
            this.connectionFactory = connectionFactory;
            nameCache = new NameCache<int, string>(this.connectionFactory, "SELECT Name FROM c..c_Name AS cn JOIN c..tl_Employee AS tle ON tle.NameID = cn.ID WHERE tle.EmployeeNumber = @Key;");
        }

        public string GetName(int key)
        {
            return nameCache[key];
        }
    }
}
