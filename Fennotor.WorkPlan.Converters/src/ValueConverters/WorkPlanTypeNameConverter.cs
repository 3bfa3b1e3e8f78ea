/*
 * Maps an integer work plan type key to its name via the injected name source, passing the result
 * through; registered by the scan as "WorkPlanTypeName".
 */
using Fennotor.WorkPlan.Injection;
using Fennotor.WorkPlan.Data.NameSources;


namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class WorkPlanTypeNameConverter : NameValueConverter
    {
        private IWorkPlanTypeNameSource nameSource;

        public WorkPlanTypeNameConverter(IWorkPlanTypeNameSource nameSource)
        {
            this.nameSource = nameSource;
        }

        protected override string GetName(int key)
        {
            return nameSource.GetName(key);
        }
    }
}
