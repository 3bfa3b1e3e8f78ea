/*
 * Base contract mapping an integer key to a name. ServiceRegistrator registers the interfaces
 * derived from it.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface INameSource
    {
        string GetName(int key);
    }
}
