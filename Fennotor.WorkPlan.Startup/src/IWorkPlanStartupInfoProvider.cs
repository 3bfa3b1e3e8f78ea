/*
 * Supplies a WorkPlanStartupInfo to callers without tying them to where it comes from.
 */
namespace Fennotor.WorkPlan.Startup
{
    public interface IWorkPlanStartupInfoProvider
    {
        WorkPlanStartupInfo GetStartupInfo();
    }
}
