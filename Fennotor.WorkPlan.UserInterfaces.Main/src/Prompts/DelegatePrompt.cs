/*
 * Implements the prompt contract by forwarding each Prompt call to the action given at
 * construction, so any callback can serve as a prompt.
 */
using System;

namespace Fennotor.WorkPlan.UserInterfaces.Main.Prompts
{
    public class DelegatePrompt<TArgs> : IPrompt<TArgs>
    {
        private Action<TArgs> promptAction;
        
        public DelegatePrompt(Action<TArgs> promptAction)
        {
            this.promptAction = promptAction;
        }

        public void Prompt(TArgs args)
        {
            this.promptAction(args);
        }
    }
}
