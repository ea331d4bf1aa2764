/*
 * Wraps a read string and encodes windows of it with IntCoding, either forwards from the head or
 * as reverse complement from the tail.
 */
namespace GardaNix.GSLib
{
    /// <summary>
    /// A stored read S; the codes from the tail are those of its reverse complement.
    /// </summary>
    public class CompactString
    {
        private string seqStr;

        public CompactString(string seqStr)
        {
            this.seqStr = seqStr;
        }

        public int Length
        {
            get { return seqStr.Length; }
        }

        public override string ToString()
        {
            return seqStr;
        }

        public int ToIntCodeFromHead(int pos, int len)
        {
            return IntCoding.Encode(seqStr, pos, len);
        }

        /// <summary>
        /// pos counts back from the end: for "AACGT", pos 0 and len 2 take "GT" at index 3 and
        /// encode its reverse complement, "AC", as 1.
        /// </summary>
        public int ToIntCodeFromTail(int pos, int len)
        {
            return IntCoding.EncodeRC(seqStr, seqStr.Length - pos - len, len);
        }

        public int HeadCode(int len)
        {
            return ToIntCodeFromHead(0, len);
        }

        public int TailCode(int len)
        {
            return ToIntCodeFromTail(0, len);
        }
    }
}
