/*
 * A name source bound to one dimension type, which it exposes as DimType.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IDimensionNameSource : INameSource
    {
        int DimType { get; }
    }
}
