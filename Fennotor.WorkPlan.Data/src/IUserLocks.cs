/*
 * Read-only Employee and Dim2 restriction values for the current user, which UserLocks fills in.
 */
namespace Fennotor.WorkPlan.Data
{
    public interface IUserLocks
    {
        int Employee { get; }
        int Dim2 { get; }
    }
}
