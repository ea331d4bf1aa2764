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
            // A positive id selects the reverse complement; zero or a negative id reads the stored
            // string as it is.
            this.bReverse = readID > 0;
        }

        public int Length
        {
            get { return compact.Length; }
        }

        public int ToIntCodeFromTail(int pos, int len)
        {
            // Reading the reverse strand from its tail is reading the stored string from its head,
            // so the reverse case swaps to the head call.
            return bReverse ? compact.ToIntCodeFromHead(pos, len) : compact.ToIntCodeFromTail(pos, len);
        }

        public override string ToString()
        {
            string seqStr = compact.ToString();
            return bReverse ? IntCoding.ReverseComplement(seqStr) : seqStr;
        }
    }
}
