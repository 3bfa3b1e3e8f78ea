/*
 * A factory that returns its created object typed only as object.
 */
namespace Fennotor.WorkPlan.UniInterop
{
    public interface IUniUSFactory
    {
        object CreateUniUS();
    }
}
