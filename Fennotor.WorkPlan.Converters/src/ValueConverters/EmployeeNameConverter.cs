/*
 * Maps an integer employee key to a name by asking the injected name source, passing its result
 * through unchanged; registered by the scan as "EmployeeName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class EmployeeNameConverter : NameValueConverter
    {
        private IEmployeeNameSource nameSource;

        public EmployeeNameConverter(IEmployeeNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
