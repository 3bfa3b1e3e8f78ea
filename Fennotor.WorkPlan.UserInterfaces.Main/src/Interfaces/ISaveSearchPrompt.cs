/*
 * Asks the user whether to save a search, and exposes the name chosen.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Interfaces
{
    public interface ISaveSearchPrompt
    {
        string SearchName { get; }
        bool PromptSaveSearch();
    }
}
