/*
 * Markup extension that attaches the shared rules named by Rules to the wrapped Binding, then
 * returns whatever that Binding provides for the target.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Validation
{
    public class ValidateBinding : MarkupExtension
    {
        public Binding Binding { get; set; }
        public string Rules { get; set; }

        public ValidateBinding(Binding binding, string rules)
        {
            Binding = binding;
            Rules = rules;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The check matters beyond null: an empty spec would split into one empty pattern, and
            // that pattern matches every rule key.
            if (!string.IsNullOrEmpty(Rules))
            {
                var validationRules = SharedValidationRules.GetRules(Rules);
                foreach (var validationRule in validationRules)
                {
                    Binding.ValidationRules.Add(validationRule);
                }
            }

            return Binding.ProvideValue(serviceProvider);
        }
    }
}
