/*
 * An empty INameSource subtype that marks hour activity names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IHourActivityNameSource : INameSource
    {
    }
}
