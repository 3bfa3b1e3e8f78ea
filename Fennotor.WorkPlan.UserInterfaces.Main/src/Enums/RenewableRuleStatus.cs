/*
 * Tracks where a renewable rule stands in its renewal, including failure.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Enums
{
    public enum RenewableRuleStatus
    {
        None,
        Renewed,
        Renewing,
        Failed
    }
}
