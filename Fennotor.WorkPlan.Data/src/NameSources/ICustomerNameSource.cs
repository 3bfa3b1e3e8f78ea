/*
 * An empty INameSource subtype that marks customer names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface ICustomerNameSource : INameSource
    {
    }
}
