/*
 * Kinds of parse messages and states of a parse run; None is the first member of each, so it is
 * their default value.
 */
namespace Fennotor.WorkPlan.Import.FileImportAPI
{
    public enum ParseMessageType
    {
        None,
        Info,
        Warning,
        Error,
        Success,
    }
    public enum ParseStatus
    {
        None,
        Running,
        Completed,
        Failed,
        Canceled,
    }
}
