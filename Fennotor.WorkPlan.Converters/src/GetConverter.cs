/*
 * XAML markup extension that looks up a shared converter by its registry key, such as
 * "AmountFormat" or "Dim3Name", when the markup loads, and supplies it to the binding.
 */
using System.Windows.Data;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Converters
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class GetConverter : MarkupExtension
    {
        private string name;
        public GetConverter(string name)
        {
            this.name = name;
        }
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return SharedConverters.GetConverter(name);
        }
    }
}
