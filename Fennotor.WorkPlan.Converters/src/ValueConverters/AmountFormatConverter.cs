/*
 * Formats amounts for display only, with a decimal count read from settings once when the
 * converter is built; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Markup;

using Fennotor.WorkPlan.Common.Extensions;

namespace Fennotor.WorkPlan.Converters.ValueConverters
{
    public class AmountFormatConverter : IValueConverter
    {
        private int decimals;

        public AmountFormatConverter(ISettingsRepository settings)
        {
            var decimals = settings.GetInt("workplan.decimals_in_amount");
            // A setting of 0 falls back to two decimals, so amounts can't be shown without
            // decimals.
            if (decimals == 0)
                decimals = 2;
            this.decimals = decimals;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {            
            string dec = new string('0', decimals);
            // With 2 decimals, 1234.5 gives "1234.50", -3.456 gives "-3.46" (the empty negative
            // section reuses the first with a minus sign), and 0 gives "-" from the zero section.
            return String.Format("{0:0." + dec + ";;-}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
