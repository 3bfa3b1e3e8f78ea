/*
 * Builds a name source for the given dimension type on demand.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IDimensionNameSourceFactory
    {
        IDimensionNameSource CreateDimensionNameSource(int dimType);
    }
}
