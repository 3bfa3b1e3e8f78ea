/*
 * Markup extension that also serves as its own value converter. XAML builds it with a default text
 * and takes the instance itself as the converter. A binding then shows a blank field where the
 * value equals that text, and writes the text back when the field is left blank.
 */
using Fennotor.WorkPlan.Injection;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Fennotor.WorkPlan.Converters
{
    public class DefaultIfEmptyConverterExtension : MarkupExtension, IValueConverter
    {
        private readonly string defaultValue;

        public DefaultIfEmptyConverterExtension(string defaultValue)
        {
            this.defaultValue = defaultValue;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        /// <summary>
        /// Null becomes an empty string and any other value uses ToString, so an int 0 is compared
        /// as "0".
        /// </summary>
        private string GetStringValue(object value)
        {
            if (value == null)
                return string.Empty;
            if(value is string)
            {
                return value as string;
            }
            return value.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The comparison is ordinal and case-sensitive on the text form, so with default "0"
            // an int 0 shows blank.
            if (GetStringValue(value).Equals(defaultValue))
                return string.Empty;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Whitespace-only input also counts as blank, so "  " is written back as the default
            // text rather than passed through.
            if (string.IsNullOrWhiteSpace(GetStringValue(value)))
                return defaultValue;
            return value;
        }

    }
}
