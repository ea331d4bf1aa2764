/*
 * Hands out increasing group and contig serials, and totals the contigs, bases, longest contig and
 * read usage that Program prints at the end of a run.
 */
namespace GardaNix.EbarDenovo
{
    /// <summary>
    /// Serial numbers and the figures of a run.
    /// </summary>
    public class EbarStatistics
    {
        public InsertSizeCounter insertSizeCounterGlobal = null;

        public int contigCount;
        public long contigBases;
        public int longestContig;
        public long usageSpot;
        public long usagePair;

        private int groupSerial;
        private int contigSerial;

        /// <summary>
        /// Pre-increments from the default 0, so the first serial is 1 and no serial repeats within
        /// one instance.
        /// </summary>
        public int GetNewGroupSerial()
        {
            return ++groupSerial;
        }

        public int GetNewContigSerial()
        {
            return ++contigSerial;
        }

        /// <summary>
        /// Each call counts one contig; e.g. lengths 300 then 120 give contigCount 2, contigBases
        /// 420 and longestContig 300.
        /// </summary>
        public void AddContig(int foundCount, int conflictCount, int length)
        {
            contigCount++;
            contigBases += length;
            if (length > longestContig)
                longestContig = length;
        }

        public void SetSpotUsage(long usageSpot, long usagePair)
        {
            this.usageSpot = usageSpot;
            this.usagePair = usagePair;
        }
    }
}
