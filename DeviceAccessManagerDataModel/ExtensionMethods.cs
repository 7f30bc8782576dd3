namespace IXVEVO.ProtectTools.DeviceAccessManager
{
    using System;

    /// <summary>
    /// Defines a set of commonly-used extension methods for the .NET framework types.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Convenience method for retrieving a substring that follows the specified search text.
        /// </summary>
        /// <param name="toBeTruncated">The string to search.</param>
        /// <param name="searchText">The search text.</param>
        /// <returns>If found, the subtring of toBeTruncated that follows searchText, otherwise the original string.</returns>
        public static string After(this string toBeTruncated, string searchText)
        {
            if (toBeTruncated == null)
            {
                throw new ArgumentNullException("toBeTruncated");
            }

            if (searchText == null)
            {
                throw new ArgumentNullException("searchText");
            }

            string result = toBeTruncated;

            // Culture-sensitive search; the first occurrence wins. E.g. "a=b=c".After("=") gives
            // "b=c".
            int indexOf = toBeTruncated.IndexOf(searchText, StringComparison.CurrentCulture);

            // When the text is absent the whole string is returned unchanged, not an empty string.
            if (indexOf >= 0)
            {
                result = toBeTruncated.Substring(indexOf + searchText.Length);
            }

            return result;
        }

        /// <summary>
        /// Convenience method for retrieving a substring that precedes the specified search text.
        /// </summary>
        /// <param name="toBeTruncated">The string to search.</param>
        /// <param name="searchText">The search text.</param>
        /// <returns>If found, the subtring of toBeTruncated that precedes searchText, otherwise the original string.</returns>
        public static string Before(this string toBeTruncated, string searchText)
        {
            if (toBeTruncated == null)
            {
                throw new ArgumentNullException("toBeTruncated");
            }

            if (searchText == null)
            {
                throw new ArgumentNullException("searchText");
            }

            string result = toBeTruncated;

            // Culture-sensitive, first occurrence; "a=b=c".Before("=") gives "a".
            int indexOf = toBeTruncated.IndexOf(searchText, StringComparison.CurrentCulture);

            if (indexOf >= 0)
            {
                result = toBeTruncated.Substring(0, indexOf);
            }

            return result;
        }
    }
}
