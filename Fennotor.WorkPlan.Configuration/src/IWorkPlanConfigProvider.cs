/*
 * Lets callers obtain a WorkPlanConfig without depending on where its settings come from.
 */
namespace Fennotor.WorkPlan.Configuration
{
    public interface IWorkPlanConfigProvider
    {
        WorkPlanConfig GetWorkPlanConfig();
    }
}
