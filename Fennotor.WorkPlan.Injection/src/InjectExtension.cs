/*
 * XAML markup extension that fills a property with an object from the shared resolver.
 */
using System;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Injection
{
    public class InjectExtension : MarkupExtension
    {
        private Type type;
        public InjectExtension(Type type)
        {
            this.type = type;
        }
        /// <summary>
        /// Ignores serviceProvider and asks Injection, so Injection.InstanceResolver must be set
        /// before this XAML loads.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Injection.GetInstance(type);
        }
    }
}
