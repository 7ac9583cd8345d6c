/*
 * Shortens numbers for display, using K through E prefixes.
 */
using System;
using System.Globalization;

namespace SoldeFen
{
    public static class Utils
    {
        static readonly string[] prefixes = { "", "K", "M", "G", "T", "P", "E" };

        /// <summary>
        /// 1234 gives "1.23K" and 5000000 gives "5M"; prefixes go up to 10^maxExponent.
        /// </summary>
        public static string ToMetricPrefixString(double value, int maxExponent)
        {
            double abs = Math.Abs(value);
            int i = 0;
            // Moves to the next prefix while the value at the current one, rounded to two
            // decimals, is still 1000 or more and the next exponent fits maxExponent; for example,
            // 999999 rounds to 1000 at K, so it gives 1M rather than 1000K.
            while (i + 1 < prefixes.Length && (i + 1) * 3 <= maxExponent && Math.Round(abs / Math.Pow(1000, i), 2) >= 1000)
                i++;
            return (value / Math.Pow(1000, i)).ToString("0.##", CultureInfo.InvariantCulture) + prefixes[i];
        }
    }
}
