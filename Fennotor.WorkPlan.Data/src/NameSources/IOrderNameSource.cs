/*
 * An empty INameSource subtype that marks order names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IOrderNameSource : INameSource
    {
    }
}
