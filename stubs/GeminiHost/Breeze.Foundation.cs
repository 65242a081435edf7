// Stands in for the Gemini host's API: the Solvalix.Foundation helpers Breeze calls (string/JSON/date extensions,
// the Razor template cache, the data session).
namespace Solvalix.Foundation.Commons.Extensions
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text.RegularExpressions;
    using Newtonsoft.Json;

    public static partial class StringExtensions
    {
        /// <summary>
        /// True when the string holds the value, compared as asked.
        /// </summary>
        public static bool Contains(this string value, string find, StringComparison comparison)
        {
            return value.IndexOf(find, comparison) >= 0;
        }

        /// <summary>
        /// True when the string holds the character.
        /// </summary>
        public static bool Contains(this string value, char find)
        {
            return value.IndexOf(find) >= 0;
        }

        /// <summary>
        /// Replaces every occurrence of find, in any case, with replacement.
        /// </summary>
        public static string ReplaceIgnoreCase(this string value, string find, string replacement)
        {
            return Regex.Replace(value, Regex.Escape(find), (replacement ?? string.Empty).Replace("$", "$$"), RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Reads the JSON text as T; empty text gives default(T).
        /// </summary>
        public static T FromJson<T>(this string json)
        {
            return json.IsEmpty() ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// Extension methods on objects, collections and dates used by the apps.
    /// </summary>
    public static partial class ObjectExtensions
    {
        /// <summary>
        /// The object as JSON text.
        /// </summary>
        public static string ToJson(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// The items each followed by the separator, e.g. "a,b,".
        /// </summary>
        public static string ToDelimited(this IEnumerable items, string separator = ",")
        {
            return string.Concat(items.Cast<object>().Select(i => i + separator));
        }

        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                set.Add(item);
            }
        }

        /// <summary>
        /// The UTC time in the user's time zone (a system time zone id); no zone leaves it as it is.
        /// </summary>
        public static DateTime ToLocal(this DateTime utc, string timeZone)
        {
            return timeZone.IsEmpty() ? utc : TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Unspecified), TimeZoneInfo.FindSystemTimeZoneById(timeZone));
        }
    }
}

namespace Solvalix.Foundation.Commons.Enums
{
    /// <summary>
    /// Where a resource text comes from.
    /// </summary>
    public enum Resourcing
    {
        App,
        Resource,
        ResourceValue,
        DevExpress
    }
}

namespace Solvalix.Foundation.Data
{
    /// <summary>
    /// The data session of the current thread (the unit of work the host's repositories share).
    /// </summary>
    public partial class SessionManager
    {
        /// <summary>
        /// Ends the thread's session. The stand-in's repositories keep no session (each database call
        /// has its own connection), so there is nothing to end.
        /// </summary>
        public void CloseSession()
        {
        }
    }
}
