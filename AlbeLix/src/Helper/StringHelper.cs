using System;

namespace AlbeLix.Helper
{
    public static class StringHelper
    {
        /// <summary>
        /// Whether value occurs in source under the given comparison; false when either is null.
        /// </summary>
        public static bool Contains(string source, string value, StringComparison comparison)
        {
            return source != null && value != null && source.IndexOf(value, comparison) >= 0;
        }
    }
}
