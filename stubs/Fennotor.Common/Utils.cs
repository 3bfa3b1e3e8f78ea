// Stands in for the maker's common library (Fennotor.Common): conversion, XML, cache and text
// helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Fennotor.Common.Exceptions
{
    /// <summary>
    /// Thrown when the user cancels a dialog.
    /// </summary>
    public class UserCancelledException : Exception
    {
    }
}

namespace Fennotor.Common.Utils.ObjectExtensions
{
    /// <summary>
    /// Conversions of stored or entered values; strings are read in the invariant culture, enums
    /// by name or number.
    /// </summary>
    public static class ConversionExtensions
    {
        /// <summary>
        /// Null, DBNull and empty text give default(T); anything unreadable throws.
        /// </summary>
        public static T To<T>(this object value)
        {
            if (value == null || value == DBNull.Value || value as string == string.Empty)
                return default(T);
            if (value is T)
                return (T)value;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)(value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value));
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// As To, but a missing or unreadable value gives defaultValue.
        /// </summary>
        public static T TryTo<T>(this object value, T defaultValue = default(T))
        {
            if (value == null || value == DBNull.Value || value as string == string.Empty)
                return defaultValue;
            try
            {
                return value.To<T>();
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                return defaultValue;
            }
        }
    }
}

namespace Fennotor.Common.Utils
{
    public static class SerializeUtils
    {
        public static string ToXmlString(this object obj)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Null for null or unreadable XML.
        /// </summary>
        public static T FromXmlString<T>(this string xml) where T : class
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            try
            {
                using (var reader = new StringReader(xml))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Keeps each fetched value for the given time.
    /// </summary>
    public abstract class Cache<TKey, TValue>
    {
        private readonly TimeSpan lifetime;
        private readonly Dictionary<TKey, Tuple<TValue, DateTime>> entries = new Dictionary<TKey, Tuple<TValue, DateTime>>();

        protected Cache(TimeSpan lifetime)
        {
            this.lifetime = lifetime;
        }

        protected abstract TValue FetchNewValue(TKey key);

        public TValue this[TKey key]
        {
            get
            {
                lock (entries)
                {
                    Tuple<TValue, DateTime> entry;
                    if (!entries.TryGetValue(key, out entry) || entry.Item2 <= DateTime.UtcNow)
                        entries[key] = entry = Tuple.Create(FetchNewValue(key), DateTime.UtcNow + lifetime);
                    return entry.Item1;
                }
            }
        }
    }

    /// <summary>
    /// Times of day as entered: "8", "08", "830", "0830", "8:30", "8.30". The date part is
    /// DateTime.MinValue's; empty or unreadable text gives midnight.
    /// </summary>
    public static class TimeUtils
    {
        private static readonly Regex TimeRegex = new Regex(@"^\s*(\d{1,2})(?:[:.,]?(\d{2}))?\s*$");

        public static DateTime TextToTime(string text)
        {
            var match = TimeRegex.Match(text ?? string.Empty);
            if (!match.Success)
                return DateTime.MinValue;
            int hours = int.Parse(match.Groups[1].Value);
            int minutes = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;
            return hours < 24 && minutes < 60 ? DateTime.MinValue.AddHours(hours).AddMinutes(minutes) : DateTime.MinValue;
        }

        public static string TimeToText(DateTime time)
        {
            return time.ToString("HH:mm", CultureInfo.InvariantCulture);
        }
    }

    public class ReplaceText
    {
        public ReplaceText(string token, string text)
        {
            Token = token;
            Text = text;
        }

        public string Token { get; private set; }
        public string Text { get; private set; }
    }

    /// <summary>
    /// Replaces every token in a template by its text.
    /// </summary>
    public class Replacer
    {
        public List<ReplaceText> Expressions { get; } = new List<ReplaceText>();

        public string ReplaceString(string template)
        {
            foreach (var expression in Expressions)
                template = template.Replace(expression.Token, expression.Text);
            return template;
        }
    }
}
