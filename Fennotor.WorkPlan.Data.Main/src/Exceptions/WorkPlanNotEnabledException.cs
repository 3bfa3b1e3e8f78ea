/*
 * Exception raised when the work plan feature is not enabled for a client.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanNotEnabledException : WorkPlanException
    {
        public WorkPlanNotEnabledException() : base("WorkPlan is not enabled for this client")
        {
        }
    }
}
