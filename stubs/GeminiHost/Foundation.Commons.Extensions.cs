// Stands in for the Gemini host's API: Solvalix.Foundation.Commons.Extensions (the string helpers the apps call).
namespace Solvalix.Foundation.Commons.Extensions
{
    using System;

    /// <summary>
    /// Extension methods on strings used by the apps.
    /// </summary>
    public static partial class StringExtensions
    {
        /// <summary>
        /// True when the string holds more than white space.
        /// </summary>
        public static bool HasValue(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// True when the string is null, empty or only white space.
        /// </summary>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Reads a form or setting value as a flag: "true", "on", "yes" and "1" are true, anything else false.
        /// </summary>
        public static bool ToBool(this string value)
        {
            if (value.IsEmpty())
            {
                return false;
            }

            // A checkbox posts "true,false" when ticked; the first value counts.
            var first = value.Split(',')[0].Trim();

            return first.Equals("true", StringComparison.OrdinalIgnoreCase) || first.Equals("on", StringComparison.OrdinalIgnoreCase) ||
                   first.Equals("yes", StringComparison.OrdinalIgnoreCase) || first == "1";
        }

        /// <summary>
        /// Reads the string as a number, or the fallback when it is none.
        /// </summary>
        public static int ToInt(this string value, int fallback = 0)
        {
            int result;

            return int.TryParse(value, out result) ? result : fallback;
        }
    }
}
