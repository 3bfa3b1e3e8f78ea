/*
 * Immutable input for a prompt about a failed budget check. It pairs the check result with the
 * text to show, and both are set only through the constructor.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Prompts
{
    using Fennotor.WorkPlan.Data.Main;

    public class BudgetNotValidPromptArgs
    {
        public WorkPlanBudgetCheckResult BudgetCheckResult { get; private set; }
        public string Text { get; private set; }

        public BudgetNotValidPromptArgs(WorkPlanBudgetCheckResult budgetCheckResult, string text)
        {
            BudgetCheckResult = budgetCheckResult;
            Text = text;
        }
    }
}
