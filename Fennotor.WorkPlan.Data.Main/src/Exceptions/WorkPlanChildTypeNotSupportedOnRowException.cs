/*
 * Exception for an attempt to create a child row whose type the parent row's type does not allow;
 * its fixed Norwegian message treats this as a program error.
 */
namespace Fennotor.WorkPlan.Data.Main.Exceptions
{
    public class WorkPlanChildTypeNotSupportedOnRowException : WorkPlanException
    {
        public WorkPlanChildTypeNotSupportedOnRowException()
            : base("Det ble forsøkt å opprette en etterkommer-linje som ikke er gyldig for radtypen - f.eks. et avvik på en rad som ikke er en repeterende regel (type 1). Dette skal aldri skje, og betyr at det er en feil i programmet. Vennligst rapporter denne feilen til Fennotor AS.")
        {
        }

    }
}
