/*
 * Maps an integer customer key to its name through the injected name source, returning whatever
 * the source gives; registered by the scan as "CustomerName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class CustomerNameConverter : NameValueConverter
    {
        private ICustomerNameSource nameSource;

        public CustomerNameConverter(ICustomerNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
