/*
 * The user's choice when unsaved changes exist: keep them, drop them, or abort.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main
{
    public enum UnsavedChangesResponse
    {
        Save,
        Discard,
        Cancel,
    }
}
