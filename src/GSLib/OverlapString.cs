/*
 * Builds a consensus from overlapping reads: each position keeps a Base that collects characters
 * weighted by copies, and the shown string is each Base's character. The Right inserts lay reads
 * from the left end and the Left inserts from the right end, padding or growing the list as
 * needed. The ensured-extension methods take the run of settled positions from one end. The
 * discriminant methods stop at the first position that has two or more candidate nucleotides.
 */
using System.Collections.Generic;
using System.Text;

namespace GardaNix.GSLib
{
    /// <summary>
    /// A consensus of overlapping reads: one Base a position, each read's chars voting with its copies.
    /// The right family anchors reads at the left end, the left family at the right end.
    /// </summary>
    public class OverlapString
    {
        private List<Base> listBase = new List<Base>();

        public OverlapString()
        {
        }

        public OverlapString(string seqStr) : this(seqStr, 1)
        {
        }

        public OverlapString(string seqStr, int copies)
        {
            InsertReadToSequenceRight(seqStr, 0, copies);
        }

        public int Length
        {
            get { return listBase.Count; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(listBase.Count);
            foreach (Base b in listBase)
            {
                sb.Append(b.ToChar());
            }
            return sb.ToString();
        }

        public string Substring(int start)
        {
            return ToString().Substring(start);
        }

        public string Substring(int start, int len)
        {
            return ToString().Substring(start, len);
        }

        /// <summary>
        /// Clamps len to Length, as TailString also does; TailString(0) gives an empty string.
        /// </summary>
        public string HeadString(int len)
        {
            return ToString().Substring(0, len < Length ? len : Length);
        }

        public string TailString(int len)
        {
            return ToString().Substring(len < Length ? Length - len : 0);
        }

        /// <summary>
        /// len must lie in 0..Length, because List.RemoveRange throws otherwise.
        /// </summary>
        public void RemoveHead(int len)
        {
            listBase.RemoveRange(0, len);
        }

        public void RemoveTail(int len)
        {
            listBase.RemoveRange(Length - len, len);
        }

        /// <summary>
        /// shift is the read's start from the left end; e.g. with Length 5, "ACGT" at shift 3 votes
        /// at 3 and 4 and appends at 5 and 6, giving Length 7. A shift past the end pads with empty
        /// positions, and a negative shift drops the chars left of index 0.
        /// </summary>
        public void InsertReadToSequenceRight(string readStr, int shift, int copies)
        {
            while (Length < shift)
            {
                listBase.Add(new Base());
            }
            for (int j = 0; j < readStr.Length; j++)
            {
                int idx = shift + j;
                if (idx < 0)
                    continue;
                if (idx < Length)
                    listBase[idx].AddBase(readStr[j], copies);
                else
                    listBase.Add(new Base(readStr[j], copies));
            }
        }

        /// <summary>
        /// shift counts from the right end to the read's last char; e.g. with Length 5, "ACGT" at
        /// shift 2 has T, G and C vote at 2, 1 and 0 and inserts A at the front. Each insert raises
        /// Length, so the index stays -1 and later chars keep prepending.
        /// </summary>
        public void InsertReadToSequenceLeft(string readStr, int shift, int copies)
        {
            while (Length < shift)
            {
                listBase.Insert(0, new Base());
            }
            for (int j = readStr.Length - 1; j >= 0; j--)
            {
                int idx = Length - 1 - shift - (readStr.Length - 1 - j);
                if (idx >= Length)
                    continue;
                if (idx >= 0)
                    listBase[idx].AddBase(readStr[j], copies);
                else
                    listBase.Insert(0, new Base(readStr[j], copies));
            }
        }

        public void AddBasesFromHead(int shift, string readStr, int copies)
        {
            InsertReadToSequenceRight(readStr, shift, copies);
        }

        public void AddBasesFromTail(int shift, string readStr, int copies)
        {
            InsertReadToSequenceLeft(readStr, shift, copies);
        }

        public void AddExtensionSequenceRight(string extStr, int copies)
        {
            InsertReadToSequenceRight(extStr, 0, copies);
        }

        public void AddExtensionSequenceLeft(string extStr, int copies)
        {
            InsertReadToSequenceLeft(extStr, 0, copies);
        }

        public void AddExtensionSequenceRightWeighted(string extStr, int copies, int error, int shift)
        {
            AddExtensionSequenceRight(extStr, copies);
        }

        public void AddExtensionSequenceLeftWeighted(string extStr, int copies, int error, int shift)
        {
            AddExtensionSequenceLeft(extStr, copies);
        }

        private bool IsEnsured(int idx)
        {
            return listBase[idx].IsDominant() && listBase[idx].ToChar() != 'N';
        }

        /// <summary>
        /// Takes positions from the left while each is dominant and not N; gives null when the
        /// first fails or the consensus is empty.
        /// </summary>
        public string EnsuredExtRight()
        {
            int len = 0;
            while (len < Length && IsEnsured(len))
            {
                len++;
            }
            if (len == 0)
                return null;
            return HeadString(len);
        }

        public string EnsuredExtLeft()
        {
            int len = 0;
            while (len < Length && IsEnsured(Length - 1 - len))
            {
                len++;
            }
            if (len == 0)
                return null;
            return TailString(len);
        }

        /// <summary>
        /// When a settled run comes before the split, that run is the only candidate; when none
        /// does, there is one string per nucleotide at the split.
        /// </summary>
        private List<string> Discriminants(int idx, string before)
        {
            List<string> list = new List<string>();
            if (before.Length > 0)
            {
                list.Add(before);
                return list;
            }
            foreach (char ch in listBase[idx].Nucleotides())
            {
                list.Add(ch.ToString());
            }
            return list;
        }

        /// <summary>
        /// E.g. "AC" followed by a G/T position gives ["AC"], while a G/T position first gives
        /// ["G","T"]; with no split it gives the whole string, and an empty consensus gives an
        /// empty list.
        /// </summary>
        public List<string> DiscriminantEndsRight()
        {
            for (int i = 0; i < Length; i++)
            {
                if (listBase[i].Nucleotides().Count >= 2)
                    return Discriminants(i, HeadString(i));
            }
            List<string> list = new List<string>();
            if (Length > 0)
                list.Add(ToString());
            return list;
        }

        public List<string> DiscriminantEndsLeft()
        {
            for (int i = Length - 1; i >= 0; i--)
            {
                // Length - 1 - i counts the positions right of i, so a split at the last index
                // gives an empty run and per-nucleotide candidates.
                if (listBase[i].Nucleotides().Count >= 2)
                    return Discriminants(i, TailString(Length - 1 - i));
            }
            List<string> list = new List<string>();
            if (Length > 0)
                list.Add(ToString());
            return list;
        }
    }
}
