/*
 * Checks and trims nucleotide strings with IntCoding's test, where only upper-case A, C, G and T
 * count as bases, and passes reverse complementing on to IntCoding.
 */
using GardaNix.GSLib;

namespace GardaNix.EbarDenovo
{
    public static class EbarUtility
    {
        private static bool IsNucleotide(char ch)
        {
            return IntCoding.NucleotideCode(ch) >= 0;
        }

        /// <summary>
        /// Tests the half-open range [start, end); an empty range gives true, and a lower-case
        /// letter counts as unknown.
        /// </summary>
        public static bool NoUnknownNucleotide(string seqStr, int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                if (!IsNucleotide(seqStr[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps the leading run of bases up to the first non-base, e.g. "ACNGT" gives "AC".
        /// </summary>
        public static string TrimEmptyRight(string extStr)
        {
            int i = 0;
            while (i < extStr.Length && IsNucleotide(extStr[i]))
            {
                i++;
            }
            return extStr.Substring(0, i);
        }

        /// <summary>
        /// Mirror of TrimEmptyRight: keeps the trailing run, so "ACNGT" gives "GT".
        /// </summary>
        public static string TrimEmptyLeft(string extStr)
        {
            int i = extStr.Length;
            while (i > 0 && IsNucleotide(extStr[i - 1]))
            {
                i--;
            }
            return extStr.Substring(i);
        }

        public static string ReverseComplement(string seqStr)
        {
            return IntCoding.ReverseComplement(seqStr);
        }
    }
}
