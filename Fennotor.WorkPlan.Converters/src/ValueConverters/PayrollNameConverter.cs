/*
 * Maps an integer payroll key to its name by asking the injected name source, with no fallback of
 * its own; registered by the scan as "PayrollName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class PayrollNameConverter : NameValueConverter
    {
        private IPayrollNameSource nameSource;

        public PayrollNameConverter(IPayrollNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
