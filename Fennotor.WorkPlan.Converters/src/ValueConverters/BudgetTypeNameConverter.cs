/*
 * Maps an integer key to a budget type name by asking the injected name source; the type scan
 * registers an instance under the key "BudgetTypeName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class BudgetTypeNameConverter : NameValueConverter
    {
        private IBudgetTypeNameSource nameSource;

        public BudgetTypeNameConverter(IBudgetTypeNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
