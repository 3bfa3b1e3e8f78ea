/*
 * Lets XAML markup name a shared completion source, resolving it from SharedCompletionSources when
 * the value is provided; an unknown name yields null.
 */
using System;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Completion
{
    [MarkupExtensionReturnType(typeof(Controls.IIntelliCompleteSource))]
    public class GetCompletionSource : MarkupExtension
    {
        private string name;

        public GetCompletionSource(string name)
        {
            this.name = name;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return SharedCompletionSources.Get(name);
        }
    }
}
