/*
 * Counts mismatches between two strings over their shared length, aligned either at the start or
 * at the end, and derives an allowed error count from two lengths.
 */
using System;

namespace GardaNix.GSLib
{
    /// <summary>
    /// Mismatch counts between two strings over the length they share.
    /// </summary>
    public static class Matching
    {
        public static int MatchChildRight(string str1, string str2)
        {
            int len = Math.Min(str1.Length, str2.Length);
            int mismatch = 0;
            for (int i = 0; i < len; i++)
            {
                if (str1[i] != str2[i])
                    mismatch++;
            }
            return mismatch;
        }

        /// <summary>
        /// Aligned at the ends: for "ACGT" and "TCG" it compares T/G, G/C and C/T and gives 3,
        /// where MatchChildRight gives 1.
        /// </summary>
        public static int MatchChildLeft(string str1, string str2)
        {
            int len = Math.Min(str1.Length, str2.Length);
            int mismatch = 0;
            for (int i = 1; i <= len; i++)
            {
                if (str1[str1.Length - i] != str2[str2.Length - i])
                    mismatch++;
            }
            return mismatch;
        }

        public static bool MatchRight(string str1, string str2)
        {
            return MatchChildRight(str1, str2) <= 1;
        }

        /// <summary>
        /// Integer division: lengths 100 and 80 with errorTol 20 allow 4 errors; errorTol must not
        /// be zero.
        /// </summary>
        public static int ToleranceErrors(int len1, int len2, int errorTol)
        {
            return Math.Min(len1, len2) / errorTol;
        }
    }
}
