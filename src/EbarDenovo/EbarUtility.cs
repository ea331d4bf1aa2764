namespace GardaNix.EbarDenovo
{
    public static class EbarUtility
    {
        private static bool IsNucleotide(char ch)
        {
            return ch == 'A' || ch == 'C' || ch == 'G' || ch == 'T';
        }

        public static bool NoUnknownNucleotide(string seqStr, int start, int end)
        {
            for (int i = start; i < end; i++)
            {
                if (!IsNucleotide(seqStr[i]))
                    return false;
            }
            return true;
        }

        public static string TrimEmptyRight(string extStr)
        {
            int i = 0;
            while (i < extStr.Length && IsNucleotide(extStr[i]))
            {
                i++;
            }
            return extStr.Substring(0, i);
        }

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
            char[] data = new char[seqStr.Length];
            for (int i = 0, j = data.Length - 1; i < seqStr.Length; i++, j--)
            {
                switch (seqStr[i])
                {
                    case 'A': data[j] = 'T'; break;
                    case 'C': data[j] = 'G'; break;
                    case 'G': data[j] = 'C'; break;
                    case 'T': data[j] = 'A'; break;
                    default: data[j] = 'N'; break;
                }
            }
            return new string(data);
        }
    }
}
