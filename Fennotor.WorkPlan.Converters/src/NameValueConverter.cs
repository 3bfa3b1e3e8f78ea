using System;
using System.Globalization;
using System.Windows.Data;

namespace Fennotor.WorkPlan.Converters
{
    /// <summary>
    /// Shows an int key as its name; anything else (e.g. no key) shows nothing.
    /// </summary>
    public abstract class NameValueConverter : IValueConverter
    {
        protected abstract string GetName(int key);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int ? GetName((int)value) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
