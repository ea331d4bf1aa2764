namespace GardaNix.GSLib
{
    /// <summary>
    /// One strand of a stored read: -s is the stored string, +s its reverse complement.
    /// </summary>
    public class SeqRead
    {
        private CompactString compact;
        private bool bReverse;

        public SeqRead(CompactString compact, int readID)
        {
            this.compact = compact;
            this.bReverse = readID > 0;
        }

        public int Length
        {
            get { return compact.Length; }
        }

        public int ToIntCodeFromTail(int pos, int len)
        {
            return compact.ToIntCodeFromTail(pos, len);
        }

        public override string ToString()
        {
            string seqStr = compact.ToString();
            if (!bReverse)
                return seqStr;

            char[] seqChar = new char[seqStr.Length];
            for (int i = 0, j = seqStr.Length - 1; i < seqStr.Length; i++, j--)
            {
                int n = IntCoding.NucleotideCode(seqStr[i]);
                seqChar[j] = n < 0 ? 'N' : "TGCA"[n];
            }
            return new string(seqChar);
        }
    }
}
