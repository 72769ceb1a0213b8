/*
 * String helpers for Base64 round-trips through a chosen text encoding (UTF-8 by default), for
 * inserting a delimiter after each fixed run of characters, for copying text into a SecureString,
 * and for testing whether text is empty or only whitespace.
 */
using System;
using System.Text;

namespace RENBENEX.Common.Extensions
{
    public static class StringExtensions
    {
        public static string ToBase64(this string text)
        {
            return ToBase64(text, Encoding.UTF8);
        }

        public static string FromBase64(this string text)
        {
            return FromBase64(text, Encoding.UTF8);
        }

        public static string ToBase64(this string text, Encoding encoding)
        {
            // A null encoding is checked first; null text then fails inside GetBytes.
            var bytes = encoding == null ? throw new ArgumentNullException(nameof(encoding)) : encoding.GetBytes(text);

            return Convert.ToBase64String(bytes);
        }

        public static string FromBase64(this string text, Encoding encoding)
        {
            if (encoding == null)
                throw new ArgumentNullException(nameof(encoding));

            byte[] bytes = Convert.FromBase64String(text);

            return encoding.GetString(bytes);
        }

        public static string Splice(this string text, string delimiter, int lineLength = 32)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            if (delimiter == null)
                throw new ArgumentNullException(nameof(delimiter));

            if (lineLength <= 0)
                throw new ArgumentOutOfRangeException(nameof(lineLength), $"Line length must be greater then 0. Actual value was {lineLength}");

            // The pattern becomes, for example, .{3}, and the delimiter is appended to each full
            // match. With delimiter | and length 3, abcdefg gives abc|def|g, while abcdef gives
            // abc|def| with a trailing delimiter. Because . does not match a line feed, counting
            // restarts after each one.
            return System.Text.RegularExpressions.Regex.Replace(text, $".{{{lineLength}}}", "$0" + delimiter);
        }

        public static string SpliceWithNewLine(this string text, int lineLength = 32)
        {
            return Splice(text, Environment.NewLine, lineLength);
        }

        public static System.Security.SecureString ToSecureString(this string text)
        {
            var value = new System.Security.SecureString();

            // Null text throws NullReferenceException here. The result is left writable, and the
            // caller owns its disposal.
            foreach (char c in text) value.AppendChar(c);

            return value;
        }

        public static bool IsEmptyOrWhiteSpace(this string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            // An empty string also returns true, and \s covers tabs and line breaks as well as
            // spaces.
            return System.Text.RegularExpressions.Regex.IsMatch(text, @"^\s*$");
        }
    }
}
