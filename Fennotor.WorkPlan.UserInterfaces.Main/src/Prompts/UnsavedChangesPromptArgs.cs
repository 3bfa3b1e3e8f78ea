/*
 * Carries the user's answer back from an unsaved-changes prompt.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Prompts
{
    public class UnsavedChangesPromptArgs
    {
        public UnsavedChangesResponse Response { get; set; }

        public UnsavedChangesPromptArgs()
        {
        }
    }
}
