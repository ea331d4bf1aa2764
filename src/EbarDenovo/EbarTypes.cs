/*
 * Declares the small value types passed around during assembly: outcomes of extending a sequence
 * and of a chimera trace, records for a cached read, a located read pair, a chimera splice point,
 * a joined pair and distance figures. It also holds comparers that order located reads and read
 * pairs.
 */
using System.Collections.Generic;

namespace GardaNix.EbarDenovo
{
    public enum Ways { Stopped = 0, Enlongated, Branching, Crossing, Broken }

    public enum ChimericTraceResult { Not = 0, Existed, BiChimeric, RCChimeric }

    public class OpResultSet
    {
        /// <summary>
        /// A new result starts as Enlongated rather than the enum's zero value, Stopped.
        /// </summary>
        public Ways wayExpand = Ways.Enlongated;
        public List<string> listExtStr = null;
        public int extendLen;
    }

    public class CachedRead
    {
        public int readID;
        public int position;
        public int shift;
        public int copies;
        public string readStr;
        public int error;

        public CachedRead(int readID, int position, int shift, int copies, string readStr, int error)
        {
            this.readID = readID;
            this.position = position;
            this.shift = shift;
            this.copies = copies;
            this.readStr = readStr;
            this.error = error;
        }
    }

    public class ReadPairPosition
    {
        public int readID1;
        public int readID2;
        public int copies;
        public int position1;
        public int position2;
        public int length1;
        public int length2;
        public int pairLength;

        public ReadPairPosition(int readID1, int readID2, int copies, int position1, int position2, int length1, int length2)
        {
            this.readID1 = readID1;
            this.readID2 = readID2;
            this.copies = copies;
            this.position1 = position1;
            this.position2 = position2;
            this.length1 = length1;
            this.length2 = length2;
            // The span from read 1's start to read 2's end; e.g. position1 0, position2 100 and
            // length2 50 give 150. It is positive only when read 2 ends after read 1 starts.
            this.pairLength = position2 + length2 - position1;
        }
    }

    public class ChimericPos
    {
        public int readID;
        public int splicePos;

        public ChimericPos(int readID, int splicePos)
        {
            this.readID = readID;
            this.splicePos = splicePos;
        }
    }

    public class ChimericInfo
    {
        public int chimeraType;
        public int idLeftmost;
        public int idRightmost;
        public string strSegment;

        public ChimericInfo(int chimeraType)
        {
            this.chimeraType = chimeraType;
        }
    }

    public class CombinePair
    {
        public string readLeft;
        public string readRight;
        public string insert;
    }

    public class DistanceCounter
    {
        public double averageDi;
        public double varianceDi;
    }

    public class CachedReadComparer
    {
    }

    public class CachedReadCopyComparer
    {
    }

    public class CachedReadShiftComparer
    {
    }

    /// <summary>
    /// Aligned reads (readID, position) by position.
    /// </summary>
    public class ReadLocationComparer : IComparer<KeyValuePair<int, int>>
    {
        /// <summary>
        /// Orders by position, which is the pair's Value, and breaks ties by read id, so reads at
        /// one position always sort the same way.
        /// </summary>
        public int Compare(KeyValuePair<int, int> x, KeyValuePair<int, int> y)
        {
            if (x.Value != y.Value)
                return x.Value.CompareTo(y.Value);
            return x.Key.CompareTo(y.Key);
        }
    }

    public class PairedAceReadComparer
    {
    }

    /// <summary>
    /// Read pairs by the centre of the span they cover.
    /// </summary>
    public class ReadPairCenterComparer : IComparer<ReadPairPosition>
    {
        public int Compare(ReadPairPosition x, ReadPairPosition y)
        {
            // Sums the start and end of the span, which is twice its centre; halving is left out
            // because it scales both sides alike. E.g. 0, 100 and 50 give 150 for a centre of 75.
            return (x.position1 + x.position2 + x.length2).CompareTo(y.position1 + y.position2 + y.length2);
        }
    }
}
