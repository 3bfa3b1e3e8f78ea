/*
 * Maps an integer hour activity key to its name via the injected name source, with no fallback of
 * its own; registered by the scan as "HourActivityName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class HourActivityNameConverter : NameValueConverter
    {
        private IHourActivityNameSource nameSource;
        public HourActivityNameConverter(IHourActivityNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
