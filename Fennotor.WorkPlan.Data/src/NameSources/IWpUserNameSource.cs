/*
 * An empty INameSource subtype that marks IWpUserNameSource sources.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IWpUserNameSource : INameSource
    {
    }
}
