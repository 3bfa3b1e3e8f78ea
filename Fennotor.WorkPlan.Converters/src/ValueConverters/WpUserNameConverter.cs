/*
 * Maps an integer key to a name through the injected name source, unchanged; the type scan
 * registers it as "WpUserName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class WpUserNameConverter : NameValueConverter
    {
        private IWpUserNameSource nameSource;

        public WpUserNameConverter(IWpUserNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
