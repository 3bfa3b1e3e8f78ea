/*
 * Kinds of user notification, from plain information to errors.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main
{
    public enum NotificationType
    {
        Info,
        Success,
        Error,
        Warning
    }
}
