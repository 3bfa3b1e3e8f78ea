/*
 * Markup extension whose value is the list of shared rule instances that
 * SharedValidationRules.GetRules builds from the semicolon-separated Rules spec.
 */
using System;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Validation
{
    public class GetValidationRules : MarkupExtension
    {
        public string Rules { get; set; }

        public GetValidationRules() { }

        public GetValidationRules(string rules)
        {
            this.Rules = rules;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return SharedValidationRules.GetRules(Rules);
        }
    }
}
