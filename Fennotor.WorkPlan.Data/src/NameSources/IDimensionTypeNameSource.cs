/*
 * An empty INameSource subtype that marks dimension type names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IDimensionTypeNameSource : INameSource
    {
    }
}
