// Stands in for the Gemini host's API: Solvalix.Foundation.* (base entity, extensions and the
// text/file/spreadsheet helpers) as far as the Testing app calls them.
namespace Solvalix.Foundation.Commons.Entity
{
    using System;

    /// <summary>
    /// A stored record: its id and when it was made and last changed.
    /// </summary>
    public abstract partial class BaseEntity
    {
        public int Id { get; set; }

        public DateTime Created { get; set; }

        public DateTime Revised { get; set; }
    }
}

namespace Solvalix.Foundation.Commons.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    public static partial class StringExtensions
    {
        /// <summary>
        /// Reads a list of numbers ("1,2, 3"); entries that are no number are left out.
        /// </summary>
        public static List<int> SplitEntries(this string value, char separator)
        {
            int number;

            return (value ?? string.Empty).Split(separator).Where(v => int.TryParse(v.Trim(), out number)).Select(v => int.Parse(v.Trim())).ToList();
        }

        /// <summary>
        /// The issue id of an issue key ("WEB-12" and "GEM:12" give 12, "12" too); 0 when there is none.
        /// </summary>
        public static int GetIssueId(this string issueKey)
        {
            return (issueKey ?? string.Empty).Split('-', ':').Last().Trim().ToInt();
        }

        /// <summary>
        /// The string cut to at most max characters.
        /// </summary>
        public static string ToMax(this string value, int max)
        {
            return value == null || value.Length <= max ? value : value.Substring(0, max);
        }
    }

    public static partial class ObjectExtensions
    {
        /// <summary>
        /// Sorts by a property named in text: "Name", "Name asc" or "Name desc".
        /// </summary>
        public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> items, string ordering)
        {
            var parts = ordering.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var item = Expression.Parameter(typeof(T));
            var key = Expression.Lambda<Func<T, object>>(Expression.Convert(Expression.Property(item, parts[0]), typeof(object)), item).Compile();

            return parts.Length > 1 && parts[1].Equals("desc", StringComparison.OrdinalIgnoreCase) ? items.OrderByDescending(key) : items.OrderBy(key);
        }

        /// <summary>
        /// A time in the user's time zone (a system time zone id) in UTC; no zone leaves it as it is.
        /// </summary>
        public static DateTime ToUtc(this DateTime local, string timeZone)
        {
            return timeZone.IsEmpty() ? local : TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), TimeZoneInfo.FindSystemTimeZoneById(timeZone));
        }
    }
}

namespace Solvalix.Foundation.Utility.Helpers
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using GemBox.Spreadsheet;

    /// <summary>
    /// Turns text into HTML and back.
    /// </summary>
    public static partial class HtmlHelper
    {
        /// <summary>
        /// Line breaks as &lt;br /&gt;.
        /// </summary>
        public static string ConvertTextToHtmlNewLine(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "<br />");
        }

        /// <summary>
        /// HTML as plain text: breaks and paragraph ends become line breaks, tags go, entities are decoded.
        /// </summary>
        public static string ConvertHtmlToText2(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            var text = Regex.Replace(html, @"<br\s*/?>|</p>|</div>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);

            return WebUtility.HtmlDecode(text).Trim();
        }
    }

    /// <summary>
    /// Cleans text typed by users.
    /// </summary>
    public static partial class TextHelper
    {
        /// <summary>
        /// The text without &lt;script&gt; elements.
        /// </summary>
        public static string RemoveScriptTags(string text)
        {
            return text == null ? null : Regex.Replace(text, @"<script[^>]*>.*?</script\s*>|<script[^>]*/?>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
    }

    /// <summary>
    /// Encodes text for the host's pages.
    /// </summary>
    public static partial class EncodingHelper
    {
        /// <summary>
        /// The text HTML-encoded (null as empty).
        /// </summary>
        public static string EncodeString(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }

    /// <summary>
    /// File names and content types.
    /// </summary>
    public static partial class FileHelper
    {
        /// <summary>
        /// The extension of the file name, with its dot (".png"), or empty.
        /// </summary>
        public static string GetFileExtension(string fileName)
        {
            return Path.GetExtension(fileName ?? string.Empty);
        }
    }

    public static partial class ContentHelper
    {
        /// <summary>
        /// The MIME type of a file extension (with or without its dot); application/octet-stream when unknown.
        /// </summary>
        public static string GetFileContentType(string extension)
        {
            switch ((extension ?? string.Empty).TrimStart('.').ToLowerInvariant())
            {
                case "txt": return "text/plain";
                case "htm":
                case "html": return "text/html";
                case "png": return "image/png";
                case "jpg":
                case "jpeg": return "image/jpeg";
                case "gif": return "image/gif";
                case "pdf": return "application/pdf";
                case "zip": return "application/zip";
                case "xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                default: return "application/octet-stream";
            }
        }
    }

    /// <summary>
    /// The host's spreadsheet exports.
    /// </summary>
    public static partial class ExcelHelper
    {
        /// <summary>
        /// A new, empty workbook.
        /// </summary>
        public static ExcelFile GetExcel()
        {
            return new ExcelFile();
        }

        /// <summary>
        /// A name a sheet may have: without : \ / ? * [ ], at most 31 characters, not empty.
        /// </summary>
        public static string SafeWorksheetName(string name)
        {
            var safe = new string((name ?? string.Empty).Select(c => ":\\/?*[]".IndexOf(c) >= 0 ? '_' : c).ToArray()).Trim();

            return safe.Length == 0 ? "Sheet" : safe.Substring(0, Math.Min(safe.Length, 31));
        }
    }
}
