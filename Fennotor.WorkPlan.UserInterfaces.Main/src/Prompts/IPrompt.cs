/*
 * Generic contract for showing a prompt driven by a typed argument object.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Prompts
{
    public interface IPrompt<TArgs>
    {
        void Prompt(TArgs args);
    }
}
