/*
 * Maps an integer user key to a name through the injected name source, unchanged; the type scan
 * registers it as "UserName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class UserNameConverter : NameValueConverter
    {
        private IUserNameSource nameSource;

        public UserNameConverter(IUserNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
