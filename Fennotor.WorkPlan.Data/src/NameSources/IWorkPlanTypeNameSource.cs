/*
 * An empty INameSource subtype that marks work plan type names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IWorkPlanTypeNameSource : INameSource
    {
    }
}
