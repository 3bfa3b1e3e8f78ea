namespace Fennotor.WorkPlan
{
    /// <summary>
    /// How the work plan is grouped. None (also called User and Bruker by the hosts) leaves
    /// the choice to the user at startup. The integer value is what settings store.
    /// </summary>
    public enum GroupMode
    {
        None = 0,
        User = None,
        Bruker = None,
        Order = 1,
        Employee = 2,
        TimeRegistrationPeriod = 3
    }
}
