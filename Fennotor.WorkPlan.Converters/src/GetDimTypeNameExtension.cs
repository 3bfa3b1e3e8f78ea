/*
 * Produces a fixed display name for a dimension type number at XAML load time by running the
 * shared "DimensionTypeName" converter once; the result is not a binding and won't update later.
 */
using Fennotor.WorkPlan.Injection;
using System;
using System.Globalization;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Converters
{
    public class GetDimTypeNameExtension : MarkupExtension
    {
        private int dimType;

        public GetDimTypeNameExtension(int dimType)
        {
            this.dimType = dimType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var converter = SharedConverters.GetConverter("DimensionTypeName");
            // The lookup returns null only in the designer, where dimension type 4 shows as
            // "Dim4".
            if (converter == null)
                return string.Format("Dim{0}", dimType);
            return converter.Convert(dimType, typeof(string), null, CultureInfo.CurrentCulture);
        }
    }
}
