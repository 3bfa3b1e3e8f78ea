/*
 * Registration kinds with explicit numbers; 2 and 5 through 9 have no member.
 */
namespace Fennotor.WorkPlan.Data
{
    public enum WorkPlanRegType
    {
        None = 0,
        Rule = 1,
        Addition = 3,
        Single = 4,
        Absence = 10
    }
}
