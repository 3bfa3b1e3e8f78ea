/*
 * An empty INameSource subtype that marks user names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IUserNameSource : INameSource
    {
    }
}
