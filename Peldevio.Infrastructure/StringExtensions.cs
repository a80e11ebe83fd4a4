/*
 * String helpers: regex checks for URL and e-mail shapes, shortening text with an ellipsis, and a
 * shorthand for string.Format.
 */
using System.Text.RegularExpressions;

namespace Peldevio.Infrastructure
{
    public static class StringExtensions
    {
        public static bool IsValidUrl(this string url)
        {
            // A new Regex is built on each call.
            var regex = new Regex(@"^http(s)?://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?$");
            return regex.IsMatch(url);
        }

        public static bool IsValidEmailAddress(this string email)
        {
            var regex = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");
            return regex.IsMatch(email);
        }

        /// <summary>
        /// Text comes back unchanged when maxLength is 3 or less, when text is null, or when it is
        /// already short enough. Otherwise, maxLength 9 on "Hello there friend" cuts to "Hello ",
        /// trims to "Hello" and returns "Hello...", which can be shorter than maxLength.
        /// </summary>
        public static string Truncate(this string text, int maxLength)
        {
            string output = text;
            if (maxLength <= 0)
                return output;
            const string suffix = "...";
            int maxLengthWithoutSuffix = maxLength - suffix.Length;
            if (maxLengthWithoutSuffix <= 0)
                return output;
            if (text == null || text.Length <= maxLength)
                return output;
            output = text.Substring(0, maxLengthWithoutSuffix);
            output = output.TrimEnd();
            output += suffix;
            return output;
        }

        /// <summary>
        /// A convenience method to quickly format strings using the String.Format method.
        /// </summary>
        /// <param name="format">The format string.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>The formatted string</returns>
        public static string F(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
