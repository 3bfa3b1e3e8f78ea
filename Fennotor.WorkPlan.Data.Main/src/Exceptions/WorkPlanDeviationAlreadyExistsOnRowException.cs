/*
 * Exception for an attempt to add a deviation to a row that already has one; its fixed Norwegian
 * message treats this as a program error.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanDeviationAlreadyExistsOnRowException : WorkPlanException
    {
        public WorkPlanDeviationAlreadyExistsOnRowException()
            : base("Det ble forsøkt å opprette et avvik på en rad som allerede har et avvik. Dette skal aldri skje, og betyr at det er en feil i programmet. Vennligst rapporter denne feilen til Fennotor AS.")
        {
        }

    }
}
