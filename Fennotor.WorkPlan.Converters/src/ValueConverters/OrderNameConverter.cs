/*
 * Maps an integer order key to a name through the injected name source, unchanged; the type scan
 * registers it as "OrderName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class OrderNameConverter : NameValueConverter
    {
        private IOrderNameSource nameSource;

        public OrderNameConverter(IOrderNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
