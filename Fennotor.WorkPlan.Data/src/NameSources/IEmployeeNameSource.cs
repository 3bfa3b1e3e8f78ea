/*
 * An empty INameSource subtype that marks employee names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IEmployeeNameSource : INameSource
    {
    }
}
