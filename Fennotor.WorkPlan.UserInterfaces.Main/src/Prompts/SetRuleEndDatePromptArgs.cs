/*
 * Mutable arguments for a prompt that sets a rule's date range for a given work plan, with a
 * cancel flag.
 */
namespace Fennotor.WorkPlan.UserInterfaces.Main.Prompts
{
    using System;

    public class SetRuleEndDatePromptArgs
    {
        public int WorkPlanId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool Cancel { get; set; }

        public SetRuleEndDatePromptArgs()
        {
        }
    }
}
