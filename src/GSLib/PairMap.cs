/*
 * Counts how often each ordered pair of read ids occurs. AddPair finds the pair by a 64-bit key
 * and raises its count, or records a new PairInfo in both the dictionary and a list that keeps
 * first-seen order. MapCount and Count give the number of distinct pairs, not the sum of their
 * counts.
 */
using System.Collections.Generic;

namespace GardaNix.GSLib
{
    public class PairInfo
    {
        public int readID1;
        public int readID2;
        public int Count;

        public PairInfo(int readID1, int readID2, int count)
        {
            this.readID1 = readID1;
            this.readID2 = readID2;
            this.Count = count;
        }
    }

    /// <summary>
    /// Most copies first; ties by read ids.
    /// </summary>
    public class PairInfoDescComparer : IComparer<PairInfo>
    {
        public int Compare(PairInfo x, PairInfo y)
        {
            // Reversing the arguments puts larger counts first.
            if (x.Count != y.Count)
                return y.Count.CompareTo(x.Count);
            if (x.readID1 != y.readID1)
                return x.readID1.CompareTo(y.readID1);
            return x.readID2.CompareTo(y.readID2);
        }
    }

    /// <summary>
    /// Distinct read pairs (readID1, readID2) with the number of spots that gave each.
    /// </summary>
    public class PairMap
    {
        private Dictionary<long, PairInfo> dictPair = new Dictionary<long, PairInfo>();
        private List<PairInfo> listPair = new List<PairInfo>();

        public PairMap(bool bDirectional)
        {
        }

        private long PairKey(int readID1, int readID2)
        {
            // readID1 fills the high 32 bits, and the uint cast keeps a negative readID2 from
            // sign-extending over them. Each ordered pair therefore gets its own key, so (a, b)
            // and (b, a) differ.
            return ((long)readID1 << 32) ^ (uint)readID2;
        }

        public PairInfo GetPairInfo(int readID1, int readID2)
        {
            PairInfo pi;
            dictPair.TryGetValue(PairKey(readID1, readID2), out pi);
            return pi;
        }

        public void AddPair(int readID1, int readID2)
        {
            PairInfo pi = GetPairInfo(readID1, readID2);
            if (pi != null)
            {
                pi.Count++;
                return;
            }
            pi = new PairInfo(readID1, readID2, 1);
            dictPair.Add(PairKey(readID1, readID2), pi);
            listPair.Add(pi);
        }

        public int MapCount
        {
            get { return listPair.Count; }
        }

        public int Count
        {
            get { return MapCount; }
        }

        public PairInfo[] GetAllPairInfo()
        {
            // A new array over the same PairInfo objects, so changing a Count through it changes
            // the map.
            return listPair.ToArray();
        }
    }
}
