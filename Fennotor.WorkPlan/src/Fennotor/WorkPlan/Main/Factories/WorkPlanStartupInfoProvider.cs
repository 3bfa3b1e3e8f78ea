/*
 * Holds the startup info given at construction and hands out independent copies of it.
 */
using Fennotor.WorkPlan.Startup;

namespace Fennotor.WorkPlan.Main.Factories
{
    public class WorkPlanStartupInfoProvider : IWorkPlanStartupInfoProvider
    {
        private readonly WorkPlanStartupInfo startupInfo;

        public WorkPlanStartupInfoProvider(WorkPlanStartupInfo startupInfo)
        {
            this.startupInfo = startupInfo;
        }

        public WorkPlanStartupInfo GetStartupInfo()
        {
            // Round-trips through JSON to give each caller a separate object, so changes a caller
            // makes reach neither the stored info nor other callers.
            return WorkPlanStartupInfo.FromJson(startupInfo.ToJson());
        }
    }
}
