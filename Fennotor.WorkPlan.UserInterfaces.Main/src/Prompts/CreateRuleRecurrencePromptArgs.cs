/*
 * Two-way prompt arguments: the prompt fills in a recurrence pattern for a new rule, or sets
 * Cancel.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Prompts
{
    using Fennotor.WorkPlan.Recurrence;

    public class CreateRuleRecurrencePromptArgs
    {
        public SimpleRecurrencePattern RecurrencePattern { get; set; }
        public bool Cancel { get; set; }

        public CreateRuleRecurrencePromptArgs()
        {
        }
    }
}
