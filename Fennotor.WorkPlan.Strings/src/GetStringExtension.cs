/*
 * Lets XAML markup look up a localized string by name through SharedStrings, returning a fixed
 * marker text when the name is unknown.
 */
using System;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Strings
{
    public class GetStringExtension : MarkupExtension
    {
        private readonly string name;
        public GetStringExtension(string name)
        {
            this.name = name;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return SharedStrings.GetString(name);
        }
    }
}
