/*
 * An empty INameSource subtype that marks payroll names.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public interface IPayrollNameSource : INameSource
    {
    }
}
