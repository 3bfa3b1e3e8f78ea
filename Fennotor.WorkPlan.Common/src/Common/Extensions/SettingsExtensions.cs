/*
 * Turns stored setting text from the two repositories into typed values. All typed reads go
 * through ParseInt or ParseBool, which use the invariant culture and fall back to a default
 * instead of throwing. The single-key overloads fix that default at 0 or false, while the category
 * overloads take it from the caller.
 */
using System.Globalization;

namespace Fennotor.WorkPlan.Common.Extensions
{
    /// <summary>
    /// Typed reads of stored setting strings. A missing or unreadable value gives the default.
    /// </summary>
    public static class SettingsExtensions
    {
        /// <summary>
        /// "12" gives 12, while null, "1.5" or a value past int.MaxValue gives 0.
        /// </summary>
        public static int GetInt(this ISettingsRepository settings, string name)
        {
            return ParseInt(settings.Get(name));
        }

        public static bool GetBool(this ISettingsRepository settings, string name)
        {
            return ParseBool(settings.Get(name), false);
        }

        /// <summary>
        /// Only a null result falls back to defaultValue; stored text is returned unparsed.
        /// </summary>
        public static string GetDefault(this IGSettingsRepository settings, string category, string name, string defaultValue)
        {
            return settings.Get(category, name) ?? defaultValue;
        }

        public static bool GetBool(this IGSettingsRepository settings, string category, string name, bool defaultValue)
        {
            return ParseBool(settings.Get(category, name), defaultValue);
        }

        private static int ParseInt(string value)
        {
            int result;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        /// <summary>
        /// "true"/"false" in any case, or a number where anything but 0 is true.
        /// </summary>
        private static bool ParseBool(string value, bool defaultValue)
        {
            bool result;
            int number;
            if (bool.TryParse(value, out result))
                return result;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return number != 0;
            return defaultValue;
        }
    }
}
