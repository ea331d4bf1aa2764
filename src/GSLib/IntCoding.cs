/*
 * Converts between nucleotide strings and packed integer codes, and reverse complements strings.
 * Encode packs a window forwards, EncodeRC packs the reverse complement of a window, and
 * CovertCodeToString turns a code back into letters. A window that holds a non-ACGT character or
 * runs out of range gives -1.
 */
using System.Text;

namespace GardaNix.GSLib
{
    /// <summary>
    /// 2-bit coding of nucleotide strings (A=0, C=1, G=2, T=3, first base most significant).
    /// </summary>
    public static class IntCoding
    {
        public static int NucleotideCode(char ch)
        {
            switch (ch)
            {
                case 'A': return 0;
                case 'C': return 1;
                case 'G': return 2;
                case 'T': return 3;
                default: return -1;
            }
        }

        public static string ReverseComplement(string seqStr)
        {
            char[] seqChar = new char[seqStr.Length];
            for (int i = 0, j = seqStr.Length - 1; i < seqStr.Length; i++, j--)
            {
                int n = NucleotideCode(seqStr[i]);
                // "TGCA"[n] is the complement of code n and anything else becomes N; writing from
                // the end reverses the string, so "ACGN" gives "NCGT".
                seqChar[j] = n < 0 ? 'N' : "TGCA"[n];
            }
            return new string(seqChar);
        }

        /// <summary>
        /// Codes stay non-negative, and so distinct from -1, for windows of up to 15 bases; e.g.
        /// "ACG" gives 0, then 1, then 6.
        /// </summary>
        public static int Encode(string seqStr, int start, int len)
        {
            if (start < 0 || len < 0 || start + len > seqStr.Length)
                return -1;

            int code = 0;
            for (int i = start; i < start + len; i++)
            {
                int n = NucleotideCode(seqStr[i]);
                if (n < 0)
                    return -1;
                code = (code << 2) | n;
            }
            return code;
        }

        public static int EncodeRC(string seqStr, int start, int len)
        {
            if (start < 0 || len < 0 || start + len > seqStr.Length)
                return -1;

            int code = 0;
            for (int i = start + len - 1; i >= start; i--)
            {
                int n = NucleotideCode(seqStr[i]);
                if (n < 0)
                    return -1;
                // 3 - n complements the base and walking from the window's end reverses it, so the
                // code equals Encode of the reverse complement.
                code = (code << 2) | (3 - n);
            }
            return code;
        }

        public static int IndexStringToCode(bool bForward, string indexStr)
        {
            if (bForward)
                return Encode(indexStr, 0, indexStr.Length);
            return EncodeRC(indexStr, 0, indexStr.Length);
        }

        public static int GetLeftIndexCode(byte[] rawRead, int indexLen)
        {
            if (rawRead.Length < indexLen)
                return -1;
            return IndexStringToCode(true, Encoding.ASCII.GetString(rawRead, 0, indexLen));
        }

        public static int GetRightIndexCode(byte[] rawRead, int indexLen)
        {
            if (rawRead.Length < indexLen)
                return -1;
            // The right code is the reverse complement of the last indexLen bytes, so each end is
            // coded reading inward from its own edge.
            return IndexStringToCode(false, Encoding.ASCII.GetString(rawRead, rawRead.Length - indexLen, indexLen));
        }

        /// <summary>
        /// Inverse of Encode for a known length, taking two bits per base from the right: 6 with
        /// length 3 gives "ACG".
        /// </summary>
        public static string CovertCodeToString(int code, int indexLen)
        {
            char[] seqChar = new char[indexLen];
            for (int i = indexLen - 1; i >= 0; i--)
            {
                seqChar[i] = "ACGT"[code & 3];
                code >>= 2;
            }
            return new string(seqChar);
        }
    }
}
