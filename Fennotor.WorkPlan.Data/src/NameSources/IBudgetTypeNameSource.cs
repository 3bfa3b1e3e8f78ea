/*
 * An empty INameSource subtype that marks budget type names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IBudgetTypeNameSource : INameSource
    {
    }
}
