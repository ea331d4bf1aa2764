/*
 * Grows one contig outward from a seed read pair and tracks, in integer coordinates, where each
 * read placed in it starts. The constructor puts the two seed reads at the two ends of the seed
 * sequence. PrepareContig then aligns more reads along that sequence and tests whether growth on
 * both sides is possible. ExtensionRight/Left, BridgingRight/Left and RepeatSensingRight/Left
 * return candidate extension strings in an OpResultSet, and TrailingRight/Left or the ABExpanding
 * variants append those bases and place the reads that now fit. All of them share readAlignedPool,
 * readFoundPool, the expected-mate maps, the k-mer sets and the per-coordinate follower caches,
 * and they read and set read flags in the DataHouse, while SafeTrim, SafeTrimOb and
 * FinallyAlignPairs cut the sequence back to the reads' span and mark pairs and leftover mates
 * used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GardaNix.GSLib;

namespace GardaNix.EbarDenovo
{
    /// <summary>
    /// Coordinate rule used throughout: endPosLeft is the coordinate of sequence[0], so coordinate
    /// c maps to sequence index c - endPosLeft, and every update here keeps endPosRight -
    /// endPosLeft equal to sequence.Length. The right search window is the suffix that starts at
    /// coordinate shiftPosRight, and the left window is the prefix that ends at shiftPosLeft.
    /// Trailing moves a window edge by exactly the appended length, so during growth each window
    /// keeps the length of the seed read it started from.
    /// </summary>
    public class EbarContig
    {
        /// <summary>
        /// Read ID to the coordinate of the read's first base, for every read accepted into the
        /// contig. AddExpectation and ReasonablePairingRight/Left index this map directly, so a
        /// read must be added here before it is used as an anchor.
        /// </summary>
        public Dictionary<int, int> readAlignedPool = new Dictionary<int, int>();
        /// <summary>
        /// Reads that matched within tolerance but were not accepted (read ID to start coordinate).
        /// SetFoundPoolUsage later moves some of them into readAlignedPool when a mate is already
        /// placed.
        /// </summary>
        public Dictionary<int, int> readFoundPool = new Dictionary<int, int>();
        /// <summary>
        /// Expected mate ID mapped to the aligned read whose right-mate list named it. An entry is
        /// dropped once that mate is placed. Being in this map relaxes the match rules in several
        /// searches and supplies the anchor for ReasonablePairingRight.
        /// </summary>
        public Dictionary<int, int> dictForseeRight = new Dictionary<int, int>();
        /// <summary>
        /// Left-side counterpart of dictForseeRight, filled from DataHouse.GetMatesLeft and read by
        /// ReasonablePairingLeft.
        /// </summary>
        public Dictionary<int, int> dictForseeLeft = new Dictionary<int, int>();
        /// <summary>
        /// Every pair whose two reads have both been placed, ordered left read first. It starts
        /// with the seed pair and is read by SetPairsUsed, FinallyAlignPairs and the copy counters.
        /// </summary>
        public List<ReadPairPosition> listFoundPairs = new List<ReadPairPosition>();
        /// <summary>
        /// Tags from ReadPairToTag for the pairs in listFoundPairs, so a pair found again from
        /// either read is recorded only once.
        /// </summary>
        public HashSet<string> setFoundPairs = new HashSet<string>();
        /// <summary>
        /// Reads rejected for the right side (too many mismatches or an unreasonable pair span).
        /// Later right-side searches skip them for the life of this object; Clone starts with this
        /// set empty.
        /// </summary>
        public HashSet<int> setRidRight = new HashSet<int>();
        /// <summary>
        /// Left-side counterpart of setRidRight.
        /// </summary>
        public HashSet<int> setRidLeft = new HashSet<int>();
        /// <summary>
        /// Reads whose overhang already voted in an ExtensionRight call. TrailingRight takes a read
        /// out again once it matches inside the grown sequence.
        /// </summary>
        public HashSet<int> setCrxRight = new HashSet<int>();
        /// <summary>
        /// Left-side counterpart of setCrxRight, maintained by ExtensionLeft and TrailingLeft.
        /// </summary>
        public HashSet<int> setCrxLeft = new HashSet<int>();
        /// <summary>
        /// Every k-mer of length paras.indexLen passed to SetIndexStr. setIndexStringRC holds their
        /// reverse complements, so a string is in the RC set when its reverse complement (per
        /// EbarUtility.ReverseComplement) was recorded as a k-mer of this contig.
        /// </summary>
        public HashSet<string> setIndexString = new HashSet<string>();
        public HashSet<string> setIndexStringRC = new HashSet<string>();
        /// <summary>
        /// Coordinate mapped to the index code last looked up there. Together with
        /// dictFollowListRight this is the follower cache of GetFollowersAndCachedRight; the left
        /// maps serve GetFollowersAndCachedLeft.
        /// </summary>
        public Dictionary<int, int> dictPosCodeRight = new Dictionary<int, int>();
        public Dictionary<int, int> dictPosCodeLeft = new Dictionary<int, int>();
        /// <summary>
        /// Coordinate mapped to the follower list returned for it. The list may be null and is
        /// cached as such.
        /// </summary>
        public Dictionary<int, List<int>> dictFollowListRight = new Dictionary<int, List<int>>();
        public Dictionary<int, List<int>> dictFollowListLeft = new Dictionary<int, List<int>>();

        /// <summary>
        /// IDs of the aligned reads with the largest and the smallest start coordinate, kept
        /// current by AddExpectation. FinallyAlignPairs resets both to 0 and refills them from
        /// listFoundPairs.
        /// </summary>
        public int rightmostID = -1;
        public int leftmostID = -1;
        public bool bWayToRight = true;
        public bool bWayToLeft = true;
        public bool bValid = true;

        private DataHouse dh;
        private EbarParas paras;
        private EbarWriter writer;
        /// <summary>
        /// Lower bound for paras.minInsertLen in UpdateInsertEstimation. The constructor replaces
        /// the 110 default with (seed sequence length + first seed read length) / 2.
        /// </summary>
        private int minInsertOrg = 110;
        public string sequence;
        public string reference;
        public string caption;
        /// <summary>
        /// Start coordinate of the second seed read, computed as seqLen - len1 - len2. Because the
        /// first seed read ends at coordinate 0, the second then ends exactly at endPosRight.
        /// </summary>
        private int offsetLR;
        /// <summary>
        /// Insert-size statistics fed by every recorded pair. It is either the shared counter
        /// passed to the constructor or one owned by this contig; Clone copies it through
        /// InsertSizeCounter.Clone.
        /// </summary>
        public InsertSizeCounter sizeCounter;

        /// <summary>
        /// Source of read strings. Clone shares this instance rather than copying it.
        /// </summary>
        private ReadCache readCache;
        private CachedReadComparer crComparer = new CachedReadComparer();
        public PairInfo pairInfoSeed;
        /// <summary>
        /// Copy count of the seed pair. When it is 2 or less, PrepareContig ignores reads that
        /// occur 10 or more times.
        /// </summary>
        private int seedCount;

        public int startID;
        /// <summary>
        /// Set from dh.dictSeedToContigGroup by the first newly aligned read that has an entry
        /// there while groupID is still 0.
        /// </summary>
        public int groupID;
        /// <summary>
        /// shiftPosLeft/shiftPosRight bound the two search windows, and endPosLeft/endPosRight are
        /// the coordinates of the sequence ends (right end exclusive).
        /// </summary>
        public int shiftPosLeft;
        public int shiftPosRight;
        public int endPosLeft;
        public int endPosRight;
        /// <summary>
        /// Coordinate where the latest unbroken run of extension k-mers whose reverse complement
        /// was already recorded began; 0 means no such run. Set in TrailingLeft/Right and used by
        /// SafeTrimOb to cut the contig.
        /// </summary>
        public int chimericPosLeft;
        public int chimericPosRight;

        /// <summary>
        /// Builds the contig from the seed pair. Trace for a 300-base sequence and two 100-base
        /// reads: endPosLeft = -100, endPosRight = 200, read1 at -100, read2 at offsetLR = 100,
        /// shiftPosLeft = 0 and shiftPosRight = 100. So both windows are exactly the seed reads,
        /// and minInsertOrg = (300 + 100) / 2 = 200.
        /// </summary>
        public EbarContig ( DataHouse dh, EbarParas paras, EbarWriter writer, PairInfo pairInfo,
                                    string sequence, ReadCache cache, InsertSizeCounter insertSizeCounterGlobal )
        {
            this.dh  = dh;
            this.paras = paras;
            this.writer = writer;
            this.readCache = cache;
            this.pairInfoSeed = pairInfo;
            this.seedCount =  pairInfo.Count;

            string strRead1 = cache.GetReadString ( pairInfo.readID1 );
            string strRead2 = cache.GetReadString ( pairInfo.readID2 );

            // Insert floor: half the sum of sequence length and first read length, (300 + 100) / 2
            // = 200 in the example above.
            minInsertOrg = ( sequence.Length + strRead1.Length ) / 2;

            // A null global counter gives this contig its own counter, sized from the seed
            // sequence and the seed pair count.
            if ( insertSizeCounterGlobal == null )
            {
                sizeCounter = new InsertSizeCounter ( sequence.Length, pairInfo.Count );
            }
            else
            {
                sizeCounter = insertSizeCounterGlobal;
            }

            this.sequence = sequence;
            offsetLR = sequence.Length - strRead1.Length - strRead2.Length;

            shiftPosLeft = 0;
            shiftPosRight = offsetLR;
            endPosLeft = -strRead1.Length;
            endPosRight = sequence.Length - strRead1.Length;
            startID = pairInfo.readID1;
            leftmostID = pairInfo.readID1;
            rightmostID = pairInfo.readID2;

            // Seed read 1 starts at the first base of the sequence; read 2 starts at offsetLR, so
            // it ends at the last base.
            readAlignedPool.Add ( pairInfo.readID1, endPosLeft );
            readAlignedPool.Add ( pairInfo.readID2, shiftPosRight );

            // Registers the seed reads' other mates as expected on each side. Each call skips the
            // partner seed read, so the seed pair is not expected again.
            AddExpectationOrg ( pairInfo.readID1, pairInfo.readID2 );
            AddExpectationOrg ( pairInfo.readID2, pairInfo.readID1 );

            // The seed pair is the first found pair, with read1 as the left read.
            ReadPairPosition rppSeed = new ReadPairPosition ( pairInfo.readID1, pairInfo.readID2, pairInfo.Count, endPosLeft, shiftPosRight, strRead1.Length, strRead2.Length );
            listFoundPairs.Add ( rppSeed );
        }

        /// <summary>
        /// Bare constructor used by Clone, which copies the remaining state. Read cache, size
        /// counter, sequence and coordinates stay unset until the caller fills them.
        /// </summary>
        public EbarContig ( DataHouse dh, EbarParas paras, EbarWriter writer, PairInfo pairInfo )
        {
            this.dh = dh;
            this.paras = paras;
            this.writer = writer;
            this.pairInfoSeed = pairInfo;
        }

        /// <summary>
        /// Retunes paras.minInsertLen and paras.maxInsertLen from the current size statistics, and
        /// so affects every later ReasonablePairing check. Example: average 300 and deviation 10
        /// give max = 350, raised to 300 + 100 = 400; min = 250, which stays because it is above a
        /// minInsertOrg of 200.
        /// </summary>
        public void UpdateInsertEstimation()
        {
            int avg = (int)sizeCounter.AvgSize();
            double dev = sizeCounter.StdDev();

            // Both bounds sit five standard deviations from the average, truncated to int.
            int shiftIncrease = (int)( dev * 5.0 );
            int shiftDecrease = (int)( dev * 5.0 );

            paras.maxInsertLen = avg + shiftIncrease;
            // The upper bound is never closer than 100 bases to the average, even when the
            // deviation is tiny.
            if ( paras.maxInsertLen < avg + 100 )
            {
                paras.maxInsertLen = avg + 100;
            }
            paras.minInsertLen = avg - shiftDecrease;
            // The lower bound is never allowed below minInsertOrg.
            if ( paras.minInsertLen < minInsertOrg )
            {
                paras.minInsertLen = minInsertOrg;
            }
 
        }

        /// <summary>
        /// Checks whether two reads at coordinates p1 and p2 span a plausible insert. aligon is the
        /// distance from the leftmost start to the rightmost end. Example: p1 = 100, p2 = 0, both
        /// lengths 100 gives 100 - 0 + 100 = 200, which must lie in [minInsertLen, maxInsertLen].
        /// Identical coordinates always return false.
        /// </summary>
        public bool ReasonablePairSize ( int p1, int p2, int len1, int len2 )
        {
            if ( p1 == p2 )
                return false;

            int aligon;
            if ( p2 < p1 )
            {
                // When the left read is longer than the span to the right read's end, the left
                // read alone decides the span.
                if ( p1 - p2 + len1 > len2 )
                    aligon = p1 - p2 + len1;
                else
                    aligon = len2;
            }
            else
            {
                if ( p2 - p1 + len2 > len1 )
                    aligon = p2 - p1 + len2;
                else
                    aligon = len1;
            }

            if ( aligon < paras.minInsertLen )
                return false;

            if ( aligon > paras.maxInsertLen )
                return false;

            return true;
        }

        /// <summary>
        /// Span check for an expected right mate placed at pairedPos. The anchor is the aligned
        /// read that named it in dictForseeRight. Span = pairedPos - anchor start + paired read
        /// length; for example an anchor at 0 and a 100-base mate at 250 give 350. Callers must
        /// first confirm that pairedID is in dictForseeRight, because the indexer throws otherwise.
        /// </summary>
        public bool ReasonablePairingRight ( int pairedID, int pairedPos )
        {
            int aligonID = dictForseeRight[pairedID];
            int aligonPos = readAlignedPool[aligonID];
            int diff = pairedPos - aligonPos;
            int aligon = diff + dh.GetReadLength ( pairedID );

            if ( aligon < paras.minInsertLen )
                return false;

            if ( aligon > paras.maxInsertLen )
                return false;

            return true;
        }

        /// <summary>
        /// Left mirror of ReasonablePairingRight. The span is anchor start - pairedPos plus the
        /// paired read's length; the anchor's own length is not added. pairedID must be in
        /// dictForseeLeft.
        /// </summary>
        public bool ReasonablePairingLeft ( int pairedID, int pairedPos )
        {
            int aligonID = dictForseeLeft[pairedID];
            int aligonPos = readAlignedPool[aligonID];
            int diff = aligonPos - pairedPos;
            int aligon = diff + dh.GetReadLength ( pairedID );

            if ( aligon < paras.minInsertLen )
                return false;

            if ( aligon > paras.maxInsertLen )
                return false;

            return true;
        }

        public string GetCachedReadStr(int readID)
        {
            return readCache.GetReadString(readID);
        }

        /// <summary>
        /// Aligns reads along the seed sequence and decides whether this seed is worth growing. It
        /// returns false when a read next to a seed end is used or chimeric, when a read matching
        /// inside the sequence is used or chimeric, when coverage or the aligned-read count is too
        /// low, or when either side lacks an expected mate that is unused and not seemingly
        /// chimeric. Reads found here are placed even when the method returns false.
        /// </summary>
        public bool PrepareContig()
        {
            #region seed reads checking
            string strRead1 = readCache.GetReadString ( pairInfoSeed.readID1 );
            string strRead2 = readCache.GetReadString ( pairInfoSeed.readID2 );

            // The reads just past each seed end are checked first. If the first overlapping read
            // found there is used or chimeric, this seed is dropped before any alignment work.
            if ( !FirstNeightborRight ( strRead2 ) ) 
                return false;
            if ( !FirstNeightborLeft ( strRead1 ) ) 
                return false;

            #endregion

            #region start alignment to the right
            // Collects every follower met during the rightward scan, placed or not, so the
            // leftward scan does not examine it again.
            HashSet<int> setAlignedIDs = new HashSet<int> ();
            // Rightward scan. i is the coordinate where a read would start, and posStr is the
            // sequence from there to the end. The loop stops while at least minReadLen bases
            // remain.
            for ( int i = endPosLeft; i <= endPosRight - paras.minReadLen; i++ ) 
            {
                int pos = i - endPosLeft;
                string posStr = sequence.Substring ( pos );
                string indexStr = posStr.Substring ( 0, paras.indexLen );
                // Records the k-mer at this position in the contig's k-mer sets, which the RC
                // checks in later steps rely on.
                SetIndexStr ( indexStr );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                // Followers are reads whose first k-mer equals indexStr, as reported by the
                // DataHouse lookup; the result is cached per coordinate.
                List<int> followers = GetFollowersAndCachedRight ( i, indexCode, posStr );
                if ( followers == null ) 
                    continue;

                // Only the bases after the shared k-mer are compared; the k-mer itself already
                // matched through the lookup.
                string strLeftOut = posStr.Substring ( paras.indexLen );
                foreach ( int index in followers ) 
                {
                    if ( !setAlignedIDs.Contains ( index ) ) 
                    {
                        setAlignedIDs.Add ( index );
                    }
                    if ( readAlignedPool.ContainsKey ( index ) )
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    // A low-copy seed (count 2 or less) ignores reads with 10 or more copies; any
                    // other combination is examined.
                    if ( !( seedCount <= 2 && rdCount >= 10 ) ) 
                    {
                        string otherSideReal = readCache.GetReadString ( index );

                        // Only reads that end inside the current sequence are considered in this
                        // pass.
                        if ( otherSideReal.Length > posStr.Length ) 
                            continue;

                        string otherSide = otherSideReal.Substring ( paras.indexLen );

                        int maxError = Matching.ToleranceErrors ( strLeftOut.Length, otherSide.Length, paras.errorTol );

                        int error = Matching.MatchChildRight ( strLeftOut, otherSide );
                        if ( error > maxError )
                            continue;

                        // A matching read that is already used by another contig, or marked
                        // chimeric, makes the whole seed fail at once.
                        if ( dh.IsReadUsed ( index ) )
                            return false;

                        if ( dh.IsReadChimeric ( index ) )
                            return false;

                        // Expected mates are placed even with mismatches, other reads only with an
                        // exact match. Placing calls AddExpectation with direction 0, so the new
                        // read's mates become expected on both sides.
                        if ( dictForseeRight.ContainsKey ( index ) || dictForseeLeft.ContainsKey ( index ) ) 
                        {
                            if ( !readAlignedPool.ContainsKey ( index ) ) {
                                readAlignedPool.Add ( index, i );
                                AddExpectation ( index, 0 );
                            }
                        }
                        else if ( error == 0 ) 
                        {
                            if ( !readAlignedPool.ContainsKey ( index ) ) 
                            {
                                readAlignedPool.Add ( index, i );
                                AddExpectation ( index, 0 );
                            }
                        }
                        else 
                        {
                            // Reads within tolerance but with mismatches are only remembered as
                            // found, at the first coordinate where they matched.
                            if ( !readFoundPool.ContainsKey ( index ) )
                                readFoundPool.Add ( index, i );
                        }
                    }
                }
            }
            #endregion 

            #region start alignment to the left
            // Leftward scan: i is the coordinate where a read would end, and posStr is the
            // sequence prefix up to there. The same filters apply, mirrored.
            for ( int i = endPosRight; i >= endPosLeft + paras.minReadLen; i-- ) 
            {

                int pos = i - endPosLeft;
                string posStr = sequence.Substring ( 0, pos );
                string indexStr = posStr.Substring ( posStr.Length - paras.indexLen );
                SetIndexStr ( indexStr );
                int indexCode = IntCoding.IndexStringToCode ( false, indexStr );

                List<int> followers = GetFollowersAndCachedLeft ( i, indexCode, posStr );
                if ( followers == null ) 
                    continue;

                string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen );
                foreach ( int index in followers ) 
                {
                    if ( setAlignedIDs.Contains ( index ) )
                        continue;				

                    int rdCount = dh.GetReadCount ( index );
                    // This is the negation of the rightward filter: the read is examined unless
                    // the seed count is 2 or less and the read has 10 or more copies.
                    if ( pairInfoSeed.Count > 2 || rdCount < 10 ) 
                    {
                        string otherSideReal = readCache.GetReadString ( index );
                        if ( otherSideReal.Length > posStr.Length ) 
                            continue;

                        string otherSide = otherSideReal.Substring ( 0, otherSideReal.Length - paras.indexLen );

                        int maxError = Matching.ToleranceErrors ( strLeftOut.Length, otherSide.Length, paras.errorTol );

                        int error = Matching.MatchChildLeft ( strLeftOut, otherSide );
                        if ( error > maxError ) 
                            continue;

                        if ( dh.IsReadUsed ( index ) )
                            return false;

                        if ( dh.IsReadChimeric ( index ) )
                            return false;

                        // Start coordinate of a read that ends at i.
                        int pos2 = i - otherSideReal.Length;		
                        if ( dictForseeRight.ContainsKey ( index ) || dictForseeLeft.ContainsKey ( index ) ) 
                        {
                            if ( !readAlignedPool.ContainsKey ( index ) ) {
                                readAlignedPool.Add ( index, pos2 );
                                AddExpectation ( index, 0 );
                            }
                        } 
                        else if ( error == 0 ) 
                        {
                            if ( !readAlignedPool.ContainsKey ( index ) ) 
                            {
                                readAlignedPool.Add ( index, pos2 );
                                AddExpectation ( index, 0 );
                            }
                        }
                        else 
                        {
                            if ( !readFoundPool.ContainsKey ( index ) )
                                readFoundPool.Add ( index, pos2 );
                        }
                    }
                }		
            }
            #endregion

            // Sums the lengths of aligned reads and drops them from both expectation maps, since
            // they are no longer pending.
            int chain = 0;
            foreach ( int index in readAlignedPool.Keys ) 
            {
                chain += readCache.GetRead ( index ).Length;

                if ( dictForseeRight.ContainsKey ( index ) ) 
                {
                    dictForseeRight.Remove ( index );
                }

                if ( dictForseeLeft.ContainsKey ( index ) ) 
                {
                    dictForseeLeft.Remove ( index );
                }
            }
            // Coverage in tenths of the sequence length, so 15 means 1.5-fold. Example: 400
            // aligned bases on a 300-base sequence give 4000 / 300 = 13 and the seed is rejected;
            // 500 bases give 16 and it passes.
            int covRate = chain * 10 / sequence.Length;
            if ( covRate < 15 )             // skip a low-covered contig
                return false;

            // At least three aligned reads are required, the two seed reads included.
            if ( readAlignedPool.Count < 3 ) 
                return false;
            #region extendable test for Right

            // Growth to the right needs at least one expected right mate that is unused and not
            // flagged as seemingly chimeric; the left check below is the same.
            bool bTestRight = false;
            foreach ( int index in dictForseeRight.Keys ) 
            {
                if ( dh.IsReadUnused ( index ) && !dh.IsReadSeemChimeric ( index ) ) 
                {
                    bTestRight = true;
                    break;
                }
            }
            if ( !bTestRight ) 
                return false;
            #endregion

            #region extendable test for Left

            bool bTestLeft = false;
            foreach ( int index in dictForseeLeft.Keys ) 
            {
                if ( dh.IsReadUnused ( index ) && !dh.IsReadSeemChimeric ( index ) ) 
                {
                    bTestLeft = true;
                    break;
                }
            }
            if ( !bTestLeft ) 
                return false;
            #endregion

            return true;
        }

        /// <summary>
        /// Seeds dictForseeRight/Left for one seed read. Each mate of readID other than pairID that
        /// is not yet used is mapped to readID. An existing entry is overwritten, so the seed read
        /// called last wins.
        /// </summary>
        private void AddExpectationOrg(int readID, int pairID )
        {
            int readPos = readAlignedPool[readID];
            List<Mates> listMates = dh.GetMatesRight ( readID );
            foreach ( Mates m in listMates )
            {
                if ( m.pairID == pairID )
                    continue;
                if ( dh.IsReadUsed ( m.pairID ) )
                    continue;
                if ( !dictForseeRight.ContainsKey ( m.pairID ) )
                    dictForseeRight.Add ( m.pairID, readID );
                else
                    dictForseeRight[m.pairID] = readID;
            }
            listMates = dh.GetMatesLeft ( readID );
            foreach ( Mates m in listMates )
            {
                if ( m.pairID == pairID )
                    continue;
                if ( dh.IsReadUsed ( m.pairID ) )
                    continue;
                if ( !dictForseeLeft.ContainsKey ( m.pairID ) )
                    dictForseeLeft.Add ( m.pairID, readID );
                else
                    dictForseeLeft[m.pairID] = readID;
            }
        }

        /// <summary>
        /// Called right after readID is placed in readAlignedPool. It drops readID from both
        /// expectation maps, updates rightmostID and leftmostID, records every pair whose mate is
        /// already placed or found, and queues unplaced mates as expected. dir 0 queues on both
        /// sides, a positive dir only right mates, a negative dir only left mates.
        /// </summary>
        private void AddExpectation(int readID, int dir )
        {
            dictForseeLeft.Remove(readID);
            dictForseeRight.Remove(readID);

            int rdiID = abs(readID);

            List<Mates> listMates;
            // readID must already be in readAlignedPool; this lookup throws otherwise.
            int readPos = readAlignedPool[readID];
            if ( readPos > readAlignedPool[rightmostID] )
                rightmostID = readID;
            int readLen = readCache.GetRead ( readID ).Length;

            #region from right mates
            // Right mates of readID: each mate is either paired up with a known position or
            // becomes expected on the right.
            listMates = dh.GetMatesRight ( readID );
            foreach ( Mates m in listMates )
            {
                // Mates already expected on the right are left alone, keeping their first anchor.
                if ( dictForseeRight.ContainsKey ( m.pairID ) ) continue;

                int mpIDneg =  -m.pairID;
                if ( dh.IsReadChimeric ( m.pairID ) )
                    continue;
                // A mate whose negated ID is already placed or found is skipped.
                if ( readAlignedPool.ContainsKey ( mpIDneg ) || readFoundPool.ContainsKey ( mpIDneg ) )
                    continue;

                // With no known position for the mate, aligonPos stays equal to readPos, which
                // routes it to the expectation branch below.
                int aligonPos = readPos;
                if ( readAlignedPool.ContainsKey ( m.pairID ) )
                {
                    aligonPos = readAlignedPool[m.pairID];
                }
                else if ( readFoundPool.ContainsKey ( m.pairID ) )
                {
                    aligonPos = readFoundPool[m.pairID];			
                }

                int mateLen = readCache.GetRead ( m.pairID ).Length;

                // The mate lies to the right. The pair is kept only if the span is under twice
                // maxInsertLen. Example: read at 100, a 100-base mate at 350 and maxInsertLen 400
                // give 350 - 100 + 100 = 350 < 800, so the pair (read, mate) is recorded and its
                // length is counted in sizeCounter.
                if ( aligonPos > readPos )
                {
                    if ( aligonPos - readPos + mateLen < paras.maxInsertLen * 2 )
                    {
                        string pairTag = ReadPairToTag ( readID, m.pairID );
                        if ( !setFoundPairs.Contains ( pairTag ) )
                        {
                            setFoundPairs.Add ( pairTag );
                            ReadPairPosition rpp = new ReadPairPosition ( readID, m.pairID, m.pairCount, readPos, aligonPos, readLen, mateLen );
                            listFoundPairs.Add ( rpp );
                            sizeCounter.Add ( rpp.pairLength, m.pairCount );
                        }
                    }
                }
                else if ( aligonPos < readPos )
                {
                    if ( readPos - aligonPos + readLen < paras.maxInsertLen * 2 )
                    {
                        string pairTag = ReadPairToTag ( m.pairID, readID );
                        if ( !setFoundPairs.Contains ( pairTag ) )
                        {
                            setFoundPairs.Add ( pairTag );
                            ReadPairPosition rpp = new ReadPairPosition ( m.pairID, readID, m.pairCount, aligonPos, readPos, mateLen, readLen );
                            listFoundPairs.Add ( rpp );
                            sizeCounter.Add ( rpp.pairLength, m.pairCount );
                        }
                    }
                }
                else if ( dir >= 0 )
                {
                    if ( !dictForseeRight.ContainsKey ( m.pairID ) )
                        dictForseeRight.Add ( m.pairID, readID );
                }
            }
            #endregion

            if ( readPos < readAlignedPool[leftmostID] )
                leftmostID = readID;

            #region for left mates
            // Left mates of readID: the same three-way rule, mirrored, with dir 0 or negative
            // allowing new left expectations.
            listMates = dh.GetMatesLeft ( readID );
            foreach ( Mates m in listMates )
            {
                if ( dictForseeLeft.ContainsKey ( m.pairID ) ) continue;

                int mpIDneg =  -m.pairID;
                if ( dh.IsReadChimeric ( m.pairID ) )
                    continue;
                if ( readAlignedPool.ContainsKey ( mpIDneg ) || readFoundPool.ContainsKey ( mpIDneg ) )
                    continue;

                int aligonPos = readPos;
                if ( readAlignedPool.ContainsKey ( m.pairID ) )
                {
                    aligonPos = readAlignedPool[m.pairID];
                }
                else if ( readFoundPool.ContainsKey ( m.pairID ) )
                {
                    aligonPos = readFoundPool[m.pairID];
                }

                int mateLen = readCache.GetRead ( m.pairID ).Length;

                if ( aligonPos < readPos )
                {
                    if ( readPos - aligonPos + readLen < paras.maxInsertLen * 2 )
                    {
                        string pairTag = ReadPairToTag ( m.pairID, readID );
                        if ( !setFoundPairs.Contains ( pairTag ) )
                        {
                            setFoundPairs.Add ( pairTag );
                            ReadPairPosition rpp = new ReadPairPosition ( m.pairID, readID, m.pairCount, aligonPos, readPos, mateLen, readLen );
                            listFoundPairs.Add ( rpp );
                            sizeCounter.Add ( rpp.pairLength, m.pairCount );
                        }
                    }
                }
                else if ( aligonPos > readPos )
                {
                    if ( aligonPos - readPos + mateLen < paras.maxInsertLen * 2 )
                    {
                        string pairTag = ReadPairToTag ( readID, m.pairID );
                        if ( !setFoundPairs.Contains ( pairTag ) )
                        {
                            setFoundPairs.Add ( pairTag );
                            ReadPairPosition rpp = new ReadPairPosition ( readID, m.pairID, m.pairCount, readPos, aligonPos, readLen, mateLen );
                            listFoundPairs.Add ( rpp );
                            sizeCounter.Add ( rpp.pairLength, m.pairCount );
                        }
                    }
                }
                else if ( dir <= 0 )
                {
                    if ( !dictForseeLeft.ContainsKey ( m.pairID ) )
                        dictForseeLeft.Add ( m.pairID, readID );
                }
            }
            #endregion
        }

        /// <summary>
        /// Marks in the DataHouse every pair collected in listFoundPairs as used.
        /// </summary>
        public void SetPairsUsed()
        {
            foreach ( ReadPairPosition p in listFoundPairs )
            {
                dh.UsePair ( p.readID1, p.readID2 );
            }
        }

        /// <summary>
        /// Walks the read in non-overlapping k-mer steps from its start and returns true once two
        /// consecutive steps are both known contig k-mers. Example with indexLen 20 and a 100-base
        /// read: windows start at 0, 20, 40 and 60, and the last 20 bases are not tested.
        /// </summary>
        private bool CheckExpectedRight( int extID )
        {
            string otherSide = GetCachedReadStr ( extID );

            int checkCount = 0;
            int required = 2;
            bool result = false;
            for ( int i = 0; i <= otherSide.Length - paras.indexLen - 1; i += paras.indexLen ) 
            {
                string idxStr = otherSide.Substring ( i, paras.indexLen );
                if ( setIndexString.Contains ( idxStr ) ) 
                {
                    checkCount++;
                } 
                else
                {
                    // A k-mer not in the contig resets the run, so matches must be adjacent.
                    checkCount = 0;
                }

                if ( checkCount >= required ) 
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Looks for the first read overlapping past the start of strRead (shifted 1 to length -
        /// indexLen bases) with at most one mismatch. That read alone decides the result: chimeric
        /// or used gives false, otherwise true. If no shift yields such a read, the result is also
        /// true; a read shorter than indexLen gives false.
        /// </summary>
        private bool FirstNeightborRight(string strRead)
        {
            int terminal = strRead.Length - paras.indexLen;
            if ( terminal < 0 )
                return false;
            
            for ( int i = 1; i <= terminal; i++)
            {
                string strSkipped = strRead.Substring ( i );
                string indexStr = strSkipped.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> followers = GetFollowersRight ( indexCode, strSkipped );
                if ( followers == null )
                    continue;

                string strLeftOut = strSkipped.Substring ( paras.indexLen );
                foreach ( int index in followers )
                {
                    string otherSide = readCache.GetReadString ( index );
                    // The candidate must cover all of strSkipped, so only reads at least as long
                    // as the remainder are considered.
                    if ( otherSide.Length < strSkipped.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( paras.indexLen );
                    int error = Matching.MatchChildRight ( strLeftOut, otherSideValid );
                    if ( error > 1 )
                        continue;
                    if ( dh.IsReadChimeric ( index ) )
                        return false;
                    if ( dh.IsReadUsed ( index ) )
                        return false;
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Left mirror of FirstNeightborRight: strRead is trimmed from its end, and candidates must
        /// end at the trimmed end and cover the whole prefix.
        /// </summary>
        private bool FirstNeightborLeft(string strRead)
        {
            int terminal = strRead.Length - paras.indexLen;
            if ( terminal < 0 )
                return false;

            for ( int i = 1; i <= terminal; i++ )
            {
                string strSkipped = strRead.Substring ( 0, strRead.Length - i );
                string indexStr = strSkipped.Substring ( strSkipped.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, indexStr );
                List<int> followers = GetFollowersLeft ( indexCode, strSkipped );
                if ( followers == null )
                    continue;

                string strLeftOut = strSkipped.Substring ( 0, strSkipped.Length - paras.indexLen );
                foreach ( int index in followers )
                {
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < strSkipped.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                    int error = Matching.MatchChildLeft ( strLeftOut, otherSideValid );
                    if ( error > 1 )
                        continue;
                    if ( dh.IsReadChimeric ( index ) )
                        return false;
                    if ( dh.IsReadUsed ( index ) )
                        return false;
                    return true;
                }
            }
            return true;
        }
        /// <summary>
        /// Left mirror of CheckExpectedRight, stepping from the read's end toward its start. For a
        /// 100-base read and indexLen 20 it tests windows at 80, 60, 40, 20 and 0.
        /// </summary>
        private bool CheckExpectedLeft( int extID )
        {
            string otherSide = GetCachedReadStr ( extID );

            int checkCount = 0;
            int required = 2;
            bool result = false;
            // lookahead from the terminal
            for ( int i = otherSide.Length - paras.indexLen; i >= 0; i -= paras.indexLen )
            {
                string idxStr = otherSide.Substring ( i, paras.indexLen );
                if ( setIndexString.Contains ( idxStr ) ) 
                {
                    checkCount++;
                } 
                else 
                {
                    checkCount = 0;
                }

                if ( checkCount >= required ) 
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        private void AddReadRight(int readID, int readPos, string readStr, int readCount ) 
        {

        }

        private void AddFoundRead(int readID, int readPos ) 
        {

        }

        private void AddReadLeft(int readID, int readPos, string readStr, int readCount ) 
        {

        }

        private void AddReadUnkown (int readID, int foundPos )
        {

        }

        /// <summary>
        /// Absolute distance between two coordinates.
        /// </summary>
        private int ReadDistance(int pos1, int pos2) {
            if ( pos1 > pos2 )
                return pos1 - pos2;
            return pos2 - pos1;
        }

        private int PairingDistance(int pairedID, int pairedPos)
        {
            return 0;
        }


        /// <summary>
        /// Proposes bases to add on the right by shifting a read start across the right window and
        /// collecting reads that overhang its end. The overhangs vote in ossMore. If early shifts
        /// find exact candidates whose overhang shows no rival read, it also tries to reach further
        /// through mate pairs. It returns Enlongated with one string, Broken when no string is
        /// agreed, or Stopped when the window end repeats too close to its start.
        /// </summary>
        public OpResultSet ExtensionRight()
        {
            OpResultSet opSet = new OpResultSet();

            // strLocalSeq is the right window: the suffix starting at coordinate shiftPosRight.
            string strLocalSeq = sequence.Substring ( shiftPosRight - endPosLeft );
            int endOfTrial = strLocalSeq.Length - paras.indexLen;
            string radixStr = strLocalSeq.Substring ( endOfTrial );

            // k is the largest shift tried. It starts at the last k-mer's start minus half a k-mer
            // (100-base window, indexLen 20: 80 - 10 = 70). While the window's tail also occurs
            // earlier, k drops below that earlier occurrence and the tail grows by one base, until
            // its first occurrence is its own position. For example, a repeat at index 30 makes k
            // = 29.
            int k = endOfTrial - paras.indexLen / 2;
            int idx = strLocalSeq.IndexOf ( radixStr );
            while ( idx < endOfTrial ) 
            {
                if ( idx < k )
                    k = idx - 1;
                radixStr = strLocalSeq.Substring ( endOfTrial = endOfTrial - 1 );
                idx = strLocalSeq.IndexOf ( radixStr );
            }
            
            // The window's end repeats at its very start, so no safe shift exists.
            if ( k < 1 )
            {
                opSet.wayExpand = Ways.Stopped;
                return opSet;
            }


            int testCount = 0;
            int saveCount = 0;
            String testStrE = null;
            List<CachedRead> crListCandidate = new List<CachedRead> ();
            HashSet<int> inMate = new HashSet<int> ();
            OverlapString ossMore = new OverlapString ();

            // Shift loop: at shift i, a read would start i bases into the window, at coordinate
            // rdpos.
            for ( int i = 1; i <= k; i++ )
            {
                int rdpos = shiftPosRight + i;
                string posStr = strLocalSeq.Substring ( i );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> followers = GetFollowersAndCachedRight ( rdpos, indexCode, posStr );
                if ( followers == null )
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );
                // error starts at the tolerance for this remainder and only shrinks as better
                // reads are kept, so later reads must match at least as well as the best one so
                // far.
                int error = Matching.ToleranceErrors ( strLeftOut.Length, strLeftOut.Length, paras.errorTol );

                List<CachedRead> otherSideCRList = new List<CachedRead>();
                foreach ( int index in followers ) 
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    // Skips reads already placed, rejected, already voted, or whose reverse
                    // complement is placed.
                    if ( readAlignedPool.ContainsKey ( index ) )
                        continue;
                    if (setRidRight.Contains(index))
                        continue;
                    if (setCrxRight.Contains(index))
                        continue;
                    int rcID = dh.ReverseComplement ( index );
                    if ( readAlignedPool.ContainsKey ( rcID ) )
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    // Reads with more than 10 copies are considered only when they are expected
                    // right mates.
                    if ( rdCount > 10 ) {
                        if ( !dictForseeRight.ContainsKey ( index ) )
                            continue;
                    }
                    string otherSide = readCache.GetReadString ( index );
                    // The read must reach at least to the window end so that it can overhang it.
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( paras.indexLen );

                    int er = Matching.MatchChildRight ( strLeftOut, otherSideValid );

                    // Parsed as (not expected and er > 1) or er > error. A read that is not
                    // expected gets at most one mismatch, and no read may be worse than the
                    // current best.
                    if ( !dictForseeRight.ContainsKey ( index ) && er > 1 || er > error )
                    {
                        if (!setRidRight.Contains(index))
                            setRidRight.Add(index);
                        continue;
                    }

                    error = er;
                    CachedRead cr = new CachedRead ( index, rdpos, i, rdCount, otherSide, er );
                    otherSideCRList.Add ( cr );
                    // Past the first indexLen shifts, more than 10 acceptable reads at one shift
                    // ends the whole search, not just this shift.
                    if (i > paras.indexLen && otherSideCRList.Count > 10)
                        break;
                }

                if ( i > paras.indexLen && otherSideCRList.Count > 10)
                    break;

                if ( otherSideCRList.Count > 0 )
                {
                    // testCount counts shifts that produced at least one candidate.
                    testCount++;
                    foreach ( CachedRead cr in otherSideCRList )
                    {
                        // The best error may have dropped after this read was listed; such reads
                        // are rejected now.
                        if ( cr.error > error )
                        {
                            if (!setRidRight.Contains(cr.readID))
                                setRidRight.Add(cr.readID);
                            continue;
                        }
                        // With few candidates at a deep shift, each one is checked for chimerism
                        // before it may vote.
                        if ( i >= paras.indexLen && otherSideCRList.Count <= 2 )
                        {
                            if ( ChimeraCheckTraceBackRight(cr.readID, cr.readStr) != ChimericTraceResult.Not )
                                continue;
                        }
                        // Overhang: the part of the read beyond the window end, that is after
                        // posStr.Length bases.
                        string otherSideHead = cr.readStr.Substring ( posStr.Length );
                        string otherSideString = EbarUtility.TrimEmptyRight ( otherSideHead );
                        if ( otherSideString.Length > 0 )
                        {
                            // saveCount tracks the shortest non-empty overhang, used later as the
                            // minimum result length.
                            if ( saveCount == 0 || otherSideString.Length < saveCount )
                                saveCount = otherSideString.Length;
                            ossMore.AddExtensionSequenceRightWeighted(otherSideString, cr.copies, cr.error, cr.shift  );
                            if ( !setCrxRight.Contains ( cr.readID ) )
                                setCrxRight.Add ( cr.readID );
                        }

                        // Exact matches not already expected become candidates for the mate-pair
                        // search.
                        if ( cr.error == 0 )
                        {
                            if ( !dictForseeRight.ContainsKey ( cr.readID ) )
                                crListCandidate.Add ( cr );
                        }
                    }
                }


                // mated reads
                if ( i > paras.indexLen && testStrE == null && testCount < 3 )
                {
                    if ( crListCandidate.Count > 0 )
                    {
                        int candidateCounter = 0;
                        // At most five candidates are tried per shift.
                        foreach ( CachedRead cr in crListCandidate )		// push onto the stack
                        {
                            candidateCounter++;
                            if ( candidateCounter > 5 )
                                break;
                            // eps is the candidate's overhang. It must be at least a k-mer, and
                            // MateSaveRight must report no read ending inside it with fewer
                            // mismatches than the tolerance.
                            int eps = cr.readStr.Length - posStr.Length;
                            if ( eps >= paras.indexLen && MateSaveRight ( eps, cr.readStr ) )
                            {
                                List<Mates> lstM = dh.GetMatesRight ( cr.readID );
                                foreach ( Mates m in lstM )
                                {
                                    if ( readAlignedPool.ContainsKey ( m.pairID ) || inMate.Contains ( m.pairID ) )
                                        continue;
                                    // A used pair stops the scan of this candidate's mates, not
                                    // just this mate.
                                    if ( dh.IsPairUsed ( cr.readID, m.pairID ) )
                                        break;
                                    inMate.Add ( m.pairID );
                                    int rcID = dh.ReverseComplement ( m.pairID );
                                    if ( readAlignedPool.ContainsKey ( rcID ) )
                                        continue;
                                    string strOtherSideReal = GetCachedReadStr ( m.pairID );
                                    if ( ChimeraCheckTraceBackRight(m.pairID, strOtherSideReal) != ChimericTraceResult.Not )
                                        continue;

                                    // Builds a sequence from the mate back toward the candidate
                                    // read; null when the candidate is not reached.
                                    testStrE = MateExtensionRight ( cr.readID, rdpos, m.pairID, cr.readStr, otherSideCRList.Count  );
                                    if ( testStrE != null && testStrE.Length < posStr.Length )
                                        testStrE = null;
                                    else if ( testStrE != null )
                                    {
                                        // Keeps only a short piece beyond the window end. Example
                                        // with posStr 80, a 300-base result, a 100-base mate and
                                        // indexLen 20: 220 > 100, so the piece starts at 80 with
                                        // length 300 - 80 - 100 + 21 = 141.
                                        if ( testStrE.Length - posStr.Length > strOtherSideReal.Length )
                                            testStrE = testStrE.Substring ( posStr.Length, testStrE.Length - posStr.Length - strOtherSideReal.Length + paras.indexLen + 1 );
                                        else if ( testStrE.Length - posStr.Length > paras.indexLen + 1 )
                                            testStrE = testStrE.Substring ( posStr.Length, paras.indexLen + 1 );
                                        else
                                            testStrE = testStrE.Substring ( posStr.Length );

                                        // The piece is always shorter than the candidate read.
                                        if ( testStrE.Length >= cr.readStr.Length )
                                            testStrE = testStrE.Substring ( 0, cr.readStr.Length - 1 );

                                        // Setting testCount to 5 marks success and ends the shift
                                        // loop below.
                                        testCount = 5;			// found
                                        break;
                                    }
                                }
                                if ( testStrE != null )
                                    break;
                            }
                        }
                    }
                }

                if ( testCount >= 5 || testStrE != null )
                    break;


                // bases extension check
                if ( testStrE == null ) 
                {
                    // Candidates are dropped after each shift without a mate result, so the mate
                    // search only sees the current shift's reads.
                    crListCandidate.Clear ();
                }

            }	// end: terminal shifting

            opSet.wayExpand = Ways.Broken;
            string extStrE = null;
            // Consensus from ossMore is tried only when at least two shifts voted.
            if ( testCount > 1 && ossMore.Length > 0 )
                extStrE =  ossMore.EnsuredExtRight();

            // The mate-derived piece is used only when no consensus was produced. A single voting
            // shift with an overhang shorter than a k-mer is taken as it is.
            if ( extStrE == null && testStrE != null && testStrE != "" )
                extStrE = testStrE;
            else if ( testCount == 1 && ossMore.Length > 0 && ossMore.Length < paras.indexLen )
                extStrE = ossMore.ToString();

            if ( extStrE != null )
            {
                // A result shorter than the shortest overhang is widened to that many leading
                // bases of ossMore.
                if ( extStrE.Length < saveCount )
                    extStrE = ossMore.HeadString ( saveCount );
                opSet.wayExpand = Ways.Enlongated;
                opSet.listExtStr = new List<string> ();
                opSet.listExtStr.Add ( extStrE );
            }

            return opSet;
        }

        /// <summary>
        /// Left mirror of ExtensionRight over the left window (the prefix ending at shiftPosLeft):
        /// reads must end at a shifted position and overhang the window start, and the left
        /// overhangs vote.
        /// </summary>
        public OpResultSet ExtensionLeft()
        {
            OpResultSet opSet = new OpResultSet();

            string strLocalSeq = sequence.Substring ( 0, shiftPosLeft - endPosLeft );

            // Grows the window's prefix while it still occurs later in the window. idxLastBst
            // records the furthest end of such a later occurrence plus one. Example for a 100-base
            // window and indexLen 20 with a unique prefix: idxLastBst stays 20, so k = 100 - 20 -
            // 10 = 70; a repeat at 50 gives idxLastBst 71 and k = 19.
            int bstLen = paras.indexLen;
            int idxLastBst = bstLen;
            string strBst = strLocalSeq.Substring ( 0, bstLen );
            int idxBst = strLocalSeq.LastIndexOf ( strBst );
            while ( idxBst > 0 ) 
            {
                if ( idxBst + bstLen + 1 > idxLastBst ) 
                {
                    idxLastBst = idxBst + bstLen + 1;
                }
                strBst = strLocalSeq.Substring ( 0, bstLen = bstLen + 1 );
                idxBst = strLocalSeq.LastIndexOf ( strBst );
            }

            
            int k = strLocalSeq.Length - idxLastBst - paras.indexLen/2;
            if ( k < 1 )				// not able to search, 1st base was conspicuous, at least
            {
                opSet.wayExpand = Ways.Stopped;
                return opSet;
            }

            int testCount = 0;
            int saveCount = 0;
            String testStrS = null;
            List<CachedRead> crListCandidate = new List<CachedRead> ();
            HashSet<int> inMate = new HashSet<int> ();
            OverlapString ossMore = new OverlapString ();

            // terminal left-shifting for seed reads ordinary search		
            for ( int i = 1; i <= k; i++ )
            {
                string posStr;
                string indexStr;
                // pos is the coordinate where posStr ends; a matching read ends there.
                int pos = shiftPosLeft - i;
                posStr = strLocalSeq.Substring ( 0, strLocalSeq.Length - i );
                if ( posStr.Length <= paras.indexLen ) 
                    break;
                indexStr = posStr.Substring( posStr.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, indexStr );
                List<int> followers = GetFollowersAndCachedLeft ( pos, indexCode, posStr );
                if ( followers == null )
                    continue;
                string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen);
                int error = Matching.ToleranceErrors ( strLeftOut.Length, strLeftOut.Length, paras.errorTol );

                List<CachedRead> otherSideCRList = new List<CachedRead> ();
                foreach ( int index in followers ) 
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    if ( readAlignedPool.ContainsKey ( index ) )
                        continue;
                    if (setRidLeft.Contains(index))
                        continue;
                    if (setCrxLeft.Contains(index))
                        continue;
                    int rcID = dh.ReverseComplement ( index );
                    if ( readAlignedPool.ContainsKey ( rcID ) )
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    if ( rdCount > 10 ) {
                        if ( !dictForseeLeft.ContainsKey ( index ) )
                            continue;
                    }
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                    // Start coordinate of a read that ends at pos.
                    int pos2 = pos - otherSide.Length;

                    int er = Matching.MatchChildLeft ( strLeftOut, otherSideValid );

                    // Same acceptance rule as on the right: a read that is not expected gets at
                    // most one mismatch, and none may exceed the current best error.
                    if ( !dictForseeLeft.ContainsKey ( index ) && er > 1 || er > error )
                    {
                        if (!setRidLeft.Contains(index))
                            setRidLeft.Add(index);
                        continue;
                    }

                    error = er;
                    CachedRead cr = new CachedRead ( index, pos2, i, rdCount, otherSide, er );
                    otherSideCRList.Add ( cr );
                    if (i > paras.indexLen && otherSideCRList.Count > 10)
                        break;
                }


                if ( i > paras.indexLen && otherSideCRList.Count > 10)
                    break;

                if ( otherSideCRList.Count > 0 )
                {
                    testCount++;
                    foreach ( CachedRead cr in otherSideCRList )         // attach extension base
                    {
                        if ( cr.error > error )
                        {
                            if (!setRidLeft.Contains(cr.readID))
                                setRidLeft.Add(cr.readID);
                            continue;
                        }
                        if ( i >= paras.indexLen && otherSideCRList.Count <= 2 && !dh.IsReadChimeric(cr.readID) )
                        {
                            if ( ChimeraCheckTraceBackLeft(cr.readID, cr.readStr) != ChimericTraceResult.Not )
                                continue;
                        }

                        // Overhang on the left: the read's leading bases before posStr begins.
                        string otherSideTail = cr.readStr.Substring ( 0, cr.readStr.Length - posStr.Length ); // take base to search
                        string otherSideString = EbarUtility.TrimEmptyLeft( otherSideTail );
                        if ( otherSideString.Length > 0 )
                        {
                            if ( saveCount == 0 || otherSideString.Length < saveCount )
                                saveCount = otherSideString.Length;
                            ossMore.AddExtensionSequenceLeft ( otherSideString, cr.copies );
                            if ( !setCrxLeft.Contains ( cr.readID ) )
                                setCrxLeft.Add ( cr.readID );
                        }

                        if ( cr.error == 0 )
                        {
                            if ( !dictForseeLeft.ContainsKey ( cr.readID ) )
                                crListCandidate.Add ( cr );
                        }
                    }
                }

                // mate search ------------------------------------------------------
                if ( i > paras.indexLen && testStrS == null && testCount < 3 )
                {
                    if ( crListCandidate.Count > 0 )
                    {
                        int candidateCounter = 0;
                        foreach ( CachedRead cr in crListCandidate )		// push onto the stack
                        {
                            candidateCounter++;
                            if ( candidateCounter > 5 )
                                break;
                            int eps = cr.readStr.Length - posStr.Length;
                            // eps is the leading overhang, and MateSaveLeft checks it for a
                            // better-matching competing read.
                            if ( eps >= paras.indexLen && MateSaveLeft ( eps, cr.readStr ) )
                            {
                                List<Mates> lstM = dh.GetMatesLeft ( cr.readID );
                                foreach ( Mates m in lstM )		
                                {
                                    if ( readAlignedPool.ContainsKey ( m.pairID ) || inMate.Contains ( m.pairID ) )
                                        continue;
                                    // A used pair stops the scan of this candidate's mates.
                                    if ( dh.IsPairUsed ( m.pairID, cr.readID ) )
                                        break;
                                    inMate.Add ( m.pairID );				
                                    int rcID = dh.ReverseComplement ( m.pairID );
                                    if ( readAlignedPool.ContainsKey ( rcID ) )
                                        continue;
                                    string strOtherSideReal = GetCachedReadStr ( m.pairID );
                                    if ( ChimeraCheckTraceBackLeft(m.pairID, strOtherSideReal) != ChimericTraceResult.Not )
                                        continue;

                                    testStrS = MateExtensionLeft ( cr.readID, cr.position, m.pairID, cr.readStr, otherSideCRList.Count );
                                    if ( testStrS != null && testStrS.Length < posStr.Length )
                                        testStrS = null;
                                    else if ( testStrS != null )
                                    {
                                        // Mirror trimming: keeps a piece that ends where the
                                        // window begins. With a result longer than posStr plus the
                                        // mate, it starts just after the mate's first length -
                                        // indexLen - 1 bases.
                                        if ( testStrS.Length - posStr.Length > strOtherSideReal.Length )
                                            testStrS = testStrS.Substring (strOtherSideReal.Length - paras.indexLen-1,  testStrS.Length - posStr.Length - strOtherSideReal.Length + paras.indexLen + 1);
                                        else if ( testStrS.Length - posStr.Length > paras.indexLen + 1 )
                                            testStrS = testStrS.Substring ( testStrS.Length - posStr.Length - paras.indexLen - 1, paras.indexLen + 1);
                                        else
                                            testStrS = testStrS.Substring ( 0, testStrS.Length - posStr.Length );
                                        // The piece is kept shorter than the candidate read by
                                        // taking its trailing bases.
                                        if ( testStrS.Length >= cr.readStr.Length )
                                            testStrS = testStrS.Substring ( testStrS.Length - cr.readStr.Length + 1 );

                                        testCount = 5;			// found
                                        break;
                                    }
                                }
                                if ( testStrS != null )
                                    break;
                            }
                        }
                    }
                }
                if ( testCount >= 5 || testStrS != null )
                    break;
                if ( testStrS == null )
                {
                    crListCandidate.Clear ();
                }
            }	// end: terminal shifting

            opSet.wayExpand = Ways.Broken;
            string extStrS = null;
            // Same selection as on the right: consensus first, then the mate piece, then a short
            // single-shift vote; results shorter than the shortest overhang are widened.
            if ( testCount > 1 && ossMore.Length > 0 )
                extStrS = ossMore.EnsuredExtLeft();

            if ( extStrS == null && testStrS != null && testStrS != "" )
                extStrS = testStrS;
            else if ( testCount == 1 && ossMore.Length > 0 && ossMore.Length < paras.indexLen )
                extStrS = ossMore.ToString();

            if ( extStrS != null )
            {
                if ( extStrS.Length < saveCount )
                    extStrS = ossMore.TailString ( saveCount );
                opSet.wayExpand = Ways.Enlongated;
                opSet.listExtStr = new List<string> ();
                opSet.listExtStr.Add ( extStrS );
            }

            return opSet;
        }

        /// <summary>
        /// Tries to jump a gap using expected right mates. Each mate's first nailLen bases are
        /// searched inside the right window, the read after the nail must match the window to its
        /// end, and the overhang becomes a bridge. At most three bridges are collected; one bridge
        /// shorter than half the window is used as it is, otherwise a consensus is required.
        /// Returns Enlongated or Stopped.
        /// </summary>
        public OpResultSet BridgingRight()
        {
            OpResultSet opSet = new OpResultSet();
            string strLocalSeq = sequence.Substring ( shiftPosRight - endPosLeft );
            // The nail search skips the window's first base.
            string strLocalSeqTrim = strLocalSeq.Substring ( 1, strLocalSeq.Length-1);
            int countChimeric = 0;

            int countBridge = 0;
            OverlapString ossBridge = new OverlapString ();
            int minHang = 0;

            foreach ( KeyValuePair<int, int> pair in dictForseeRight )
            {
                int readID = pair.Key;
                if ( dh.IsReadUsed ( readID ) )
                    continue;

                string readStr = GetCachedReadStr ( readID );
                string tail = readStr.Substring ( readStr.Length - paras.indexLen );
                // Mates whose last k-mer is the reverse complement of a recorded contig k-mer are
                // skipped.
                if ( setIndexStringRC.Contains ( tail ) )
                    continue;

                string nail = readStr.Substring ( 0,  paras.nailLen );

                int posMatch = -1;
                int posMatch2 = 0;
                int error = 0;
                int rdCount = 0;
                string otherSideString = null;
                bool bBridged = false;
                while ( true )
                {
                    // Walks every occurrence of the nail. posMatch is an index in the trimmed
                    // window, so the nail starts at window index posMatch + 1.
                    posMatch = strLocalSeqTrim.IndexOf ( nail, posMatch + 1 );
                    if ( posMatch == -1 )
                        break;
                    posMatch2 = posMatch + 1;
                    if ( posMatch2 < 1 )
                        continue;

                    // head is the window after the nail. Example for a 100-base window, nailLen 10
                    // and posMatch 59: the nail covers 60 to 69 and head is 70 to 99 (30 bases).
                    string head = strLocalSeq.Substring ( posMatch + paras.nailLen +1, strLocalSeq.Length - posMatch-paras.nailLen-1 );
                    string readAfterNail = readStr.Substring ( paras.nailLen );
                    // The read must extend past the window end; otherwise the next occurrence is
                    // tried.
                    if ( readAfterNail.Length <= head.Length  )
                        continue;
                    error = Matching.MatchChildRight ( head, readAfterNail );
                    int maxError = Matching.ToleranceErrors ( head.Length, readAfterNail.Length, paras.errorTol );
                    if ( error > maxError )
                        continue;
                    if ( ChimeraCheckTraceBackRight ( readID, readStr ) != ChimericTraceResult.Not )
                    {
                        countChimeric++;
                        continue;
                    }
                    rdCount = dh.GetReadCount ( readID );

                    // The overhang is what the read adds beyond the window end: 90 - 30 = 60 bases
                    // in the example above.
                    string otherSideTail = readAfterNail.Substring ( head.Length );
                    otherSideString = EbarUtility.TrimEmptyRight ( otherSideTail );

                    // A short overhang, or one whose first k-mer is new to the contig, is
                    // accepted. An overhang that starts with a known k-mer makes the loop try the
                    // next nail occurrence.
                    if ( otherSideString.Length <= paras.indexLen )
                    {
                        bBridged = true;
                        break;
                    }
                    string tail2 = otherSideString.Substring ( 0, paras.indexLen );

                    if ( !setIndexString.Contains ( tail2 ) )
                    {
                        bBridged = true;
                        break;
                    }
                }

                if ( bBridged && otherSideString.Length > 0 )
                {
                    if ( minHang == 0 || otherSideString.Length < minHang )
                        minHang = otherSideString.Length;
                    countBridge++;
                    ossBridge.AddExtensionSequenceRightWeighted ( otherSideString, rdCount, posMatch2, error );
                }
                // Three accepted bridges are enough and end the scan of expected mates.
                if ( countBridge >= 3 )
                {
                    break;
                }
            }

            opSet.wayExpand = Ways.Stopped;
            if ( countBridge > 0 )
            {
                string extStrE;
                // A single bridge counts on its own only if shorter than half the window;
                // otherwise EnsuredExtRight must agree.
                if ( countBridge == 1 && ossBridge.Length < strLocalSeq.Length/2 )
                    extStrE = ossBridge.ToString();
                else
                    extStrE = ossBridge.EnsuredExtRight ();

                if ( extStrE != null )
                {
                    // Results shorter than the shortest bridge overhang are widened to that
                    // length.
                    if ( extStrE.Length < minHang )
                        extStrE = ossBridge.HeadString ( minHang );

                    opSet.wayExpand = Ways.Enlongated;
                    opSet.listExtStr = new List<string> ();
                    opSet.listExtStr.Add ( extStrE );
                }
            }

            return opSet;
        }

        /// <summary>
        /// Left mirror of BridgingRight: the nail is each expected left mate's last nailLen bases,
        /// the read before the nail must match the window start, and the leading overhang becomes
        /// the bridge.
        /// </summary>
        public OpResultSet BridgingLeft()
        {
            OpResultSet opSet = new OpResultSet();
            string strLocalSeq = sequence.Substring ( 0, shiftPosLeft - endPosLeft );
            // The nail search skips the window's last base.
            string strLocalSeqTrim = strLocalSeq.Substring ( 0, strLocalSeq.Length-1 );
            int countChimeric = 0;

            int countBridge = 0;
            OverlapString ossBridge = new OverlapString ();
            int minHang = 0;

            foreach ( KeyValuePair<int, int> pair in dictForseeLeft )
            {
                int readID = pair.Key;
                if ( dh.IsReadUsed ( readID ) )
                    continue;

                string readStr = GetCachedReadStr ( readID );
                string head = readStr.Substring ( 0, paras.indexLen );
                if ( setIndexStringRC.Contains ( head ) )
                    continue;

                string nail = readStr.Substring ( readStr.Length - paras.nailLen );

                int posMatch = -1;
                int posMatch2 = 0;
                int error = 0;
                int rdCount = 0;
                string otherSideString = null;
                bool bBridged = false;
                while ( true )
                {
                    posMatch = strLocalSeqTrim.IndexOf ( nail, posMatch + 1 );
                    if ( posMatch == -1 )
                        break;
                    // posMatch2 is the distance from the nail's end to the window end. Example for
                    // a 100-base window, nailLen 10 and posMatch 30: 60.
                    posMatch2 = strLocalSeq.Length - paras.nailLen-posMatch;		// position in the extender. should > 1
                    if ( posMatch2 < 1 )
                        continue;

                    // tail is the window before the nail, 30 bases in that example; with a
                    // 100-base read the overhang is its first 90 - 30 = 60 bases.
                    string tail = strLocalSeq.Substring ( 0, posMatch );
                    string readBeforeNail = readStr.Substring (0,readStr.Length - paras.nailLen);
                    if ( readBeforeNail.Length <= tail.Length  )
                        continue;
                    error = Matching.MatchChildLeft ( tail, readBeforeNail );
                    int maxError = Matching.ToleranceErrors ( tail.Length, readBeforeNail.Length, paras.errorTol );
                    if ( error > maxError )
                        continue;
                    if ( ChimeraCheckTraceBackLeft ( readID, readStr ) != ChimericTraceResult.Not )
                    {
                        countChimeric++;
                        continue;
                    }
                    rdCount = dh.GetReadCount ( readID );

                    string otherSideTail = readBeforeNail.Substring ( 0,  readBeforeNail.Length - tail.Length );
                    otherSideString = EbarUtility.TrimEmptyLeft( otherSideTail );

                    if ( otherSideString.Length <= paras.indexLen )
                    {
                        bBridged = true;
                        break;
                    }

                    // Accepted when the overhang's last k-mer is new to the contig, mirroring the
                    // right-side rule.
                    string tail2 = otherSideString.Substring ( otherSideString.Length - paras.indexLen );

                    if ( !setIndexString.Contains ( tail2 ) )
                    {
                        bBridged = true;
                        break;
                    }
                }

                if ( bBridged && otherSideString.Length > 0 )
                {
                    if ( minHang == 0 || otherSideString.Length < minHang )
                        minHang = otherSideString.Length;
                    countBridge++;
                    ossBridge.AddExtensionSequenceLeftWeighted ( otherSideString, rdCount, error, posMatch2 );
                }
                if ( countBridge >= 3 )
                {
                    break;
                }
            }

            opSet.wayExpand = Ways.Stopped;
            if ( countBridge > 0 )
            {
                string extStrS;
                if ( countBridge == 1 && ossBridge.Length < strLocalSeq.Length/2 )
                    extStrS = ossBridge.ToString();
                else
                    extStrS = ossBridge.EnsuredExtLeft ();

                if ( extStrS != null )
                {
                    if ( extStrS.Length < minHang )
                        extStrS = ossBridge.TailString ( minHang );

                    opSet.wayExpand = Ways.Enlongated;
                    opSet.listExtStr = new List<string> ();
                    opSet.listExtStr.Add ( extStrS );
                }
            }

            return opSet;
        }

        /// <summary>
        /// Appends extStr and places the reads that now fit across the new end, undoing the append
        /// and returning false if an exact-match read is chimeric or has its reverse complement
        /// placed. Afterwards it may rewrite the lastShift bases just before the extension with the
        /// reads' consensus, and it moves shiftPosRight by extStr.Length. lastShift is capped at
        /// indexLen; null extStr returns false with nothing changed.
        /// </summary>
        public bool TrailingRight( int lastShift, String extStr )
        {
            if ( lastShift > paras.indexLen )
                lastShift = paras.indexLen;

            if ( extStr == null ) 
                return false;

            sequence = sequence + extStr;
            endPosRight = endPosLeft + sequence.Length;
            // testEx is the old right window plus the extension, so its length is the window
            // length plus extStr.Length.
            string testEx = sequence.Substring ( shiftPosRight - endPosLeft );
            // ossTrail starts from the last lastShift bases before the extension plus the
            // extension, and collects reads covering that stretch.
            OverlapString ossTrail = new OverlapString ( testEx.Substring ( testEx.Length - lastShift - extStr.Length ) );

            bool bChimeric = false;
            // First pass: reads starting 1 to extStr.Length bases into the window that end inside
            // testEx.
            for ( int i = 1; i <= extStr.Length; i++ )
            {
                int posE = shiftPosRight + i;
                string posStr = testEx.Substring ( i );
                if ( posStr.Length <= paras.indexLen )
                    break;
                // length is the part of posStr before the extension.
                int length = posStr.Length - extStr.Length;

                string indexStr = posStr.Substring ( 0, paras.indexLen );
                SetIndexStr ( indexStr );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                // chimericPosRight holds the first coordinate of the current run of k-mers whose
                // reverse complement was already recorded; any other k-mer resets it to 0.
                if ( !setIndexStringRC.Contains( indexStr ))
                    chimericPosRight = 0;
                else if ( chimericPosRight == 0 )
                    chimericPosRight = posE;

                List<int> followers = GetFollowersAndCachedRight ( posE, indexCode, posStr );
                if ( followers == null )
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );
                foreach ( int index in followers ) 
                {
                    if ( setRidRight.Contains ( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index );
                    // Only reads that end within testEx are considered in this pass.
                    if ( otherSide.Length > posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( paras.indexLen );

                    int maxError = Matching.ToleranceErrors ( strLeftOut.Length, otherSideValid.Length, paras.errorTol );
                    int error = Matching.MatchChildRight ( strLeftOut, otherSideValid );

                    if ( error > maxError )
                        continue;

                    // A read matching inside the grown sequence no longer counts as an extension
                    // voter.
                    if ( setCrxRight.Contains ( index ) )
                        setCrxRight.Remove ( index );
                    int rcIndex = dh.ReverseComplement ( index );
                    // An exact match whose reverse complement is placed, or which is chimeric,
                    // rolls back the append and restores endPosRight.
                    if ( error == 0 && readAlignedPool.ContainsKey ( rcIndex ) )
                    {
                        sequence = sequence.Substring(0, sequence.Length - extStr.Length);
                        endPosRight = endPosLeft + sequence.Length;
                        return false;
                    }
                    if ( error == 0 &&  dh.IsReadChimeric ( index ) )
                    {
                        sequence = sequence.Substring ( 0, sequence.Length - extStr.Length );
                        endPosRight = endPosLeft + sequence.Length;
                        return false;
                    }
                    // After the first exact match, single-copy reads with one mismatch are no
                    // longer accepted in either pass.
                    if ( error == 0 )
                    {
                        bChimeric = true;
                    }
                    // Accepted when the match is exact, or when the read is a single copy with at
                    // most one mismatch and no exact match has been seen yet, or when it is an
                    // expected right mate. Accepted reads queue only right mates (dir 1).
                    if ( error == 0 || 
                            ( !bChimeric && error <= 1 && rdCount == 1 || dictForseeRight.ContainsKey ( index ) ) )
                    {
                        if ( !readAlignedPool.ContainsKey ( index ) ) 
                        {
                            readAlignedPool.Add ( index, posE );
                            AddExpectation ( index, 1 );				// go along in testing
                        }

                        if ( dh.dictSeedToContigGroup.ContainsKey( index ) && groupID == 0 )
                        {
                            groupID = dh.dictSeedToContigGroup[index];
                        }

                        // When the read reaches into the extension, its bases from lastShift
                        // before the extension onward vote in ossTrail. Example: window 100,
                        // extension 4, lastShift 3 and i = 2 give length 98, so a 100-base read
                        // contributes read[95..99], which is testEx 97 to 101.
                        if ( otherSide.Length > length && length > lastShift )
                        {
                            string otherSideTail = otherSide.Substring ( length - lastShift );
                            ossTrail.AddExtensionSequenceRight ( otherSideTail, rdCount );
                        }
                    } 
                    else 
                    {
                        // Other reads within tolerance are remembered in readFoundPool.
                        if ( !readFoundPool.ContainsKey ( index ) )
                            readFoundPool.Add ( index, posE );		// found but not safely added
                    }

                    // Every read that matched within tolerance stops being expected on either
                    // side, whether placed or only found.
                    dictForseeRight.Remove ( index );
                    dictForseeLeft.Remove ( index );
                }
            }


            // Second pass: reads that end 0 to extStr.Length - 1 bases before the new end, matched
            // by their last k-mer.
            for ( int i = 0; i < extStr.Length; i++ )
            {
                string posStrE = testEx.Substring ( 0, testEx.Length - i );
                if ( posStrE.Length <= paras.indexLen )
                    break;
                // posE is the coordinate where posStrE ends.
                int posE = endPosRight - i;

                string indexStrE = posStrE.Substring ( posStrE.Length - paras.indexLen );
                SetIndexStr ( indexStrE );
                int indexCodeE = IntCoding.IndexStringToCode ( false, indexStrE );

                List<int> followers = GetFollowersAndCachedLeft ( posE, indexCodeE, posStrE );
                if ( followers == null )
                    continue;
                string strLeftOut = posStrE.Substring ( 0, posStrE.Length - paras.indexLen );
                foreach ( int index in followers ) 
                {
                    if ( setRidRight.Contains ( index ) )
                        continue;
                    if ( readAlignedPool.ContainsKey( index ) )
                        continue;
                    if ( readFoundPool.ContainsKey( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index );
                    // Start coordinate of a read ending at posE, since testEx begins at
                    // shiftPosRight.
                    int otherPos = shiftPosRight + posStrE.Length - otherSide.Length;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                    int maxError = Matching.ToleranceErrors ( strLeftOut.Length, otherSideValid.Length, paras.errorTol );
                    int error = Matching.MatchChildLeft ( strLeftOut, otherSideValid );

                    if ( error > maxError )
                        continue;

                    if ( setCrxRight.Contains ( index ) )
                        setCrxRight.Remove ( index );

                    int rcIndex = dh.ReverseComplement ( index );
                    if ( error == 0 && readAlignedPool.ContainsKey ( rcIndex ) ) 
                    {
                        sequence = sequence.Substring(0, sequence.Length - extStr.Length);
                        endPosRight = endPosLeft + sequence.Length;
                        return false;
                    }
                    if ( error == 0 && dh.IsReadChimeric ( index ) )
                    {
                        sequence = sequence.Substring ( 0, sequence.Length - extStr.Length );
                        endPosRight = endPosLeft + sequence.Length;
                        return false;
                    }

                    if ( error == 0 )
                    {
                        bChimeric = true;
                    }
                    if ( error == 0 || 
                            ( !bChimeric && error <= 1 && rdCount == 1 || dictForseeRight.ContainsKey ( index ) ) )
                    {
                        if ( !readAlignedPool.ContainsKey ( index ) ) 
                        {
                            readAlignedPool.Add ( index, otherPos );
                            AddExpectation ( index, 1 );				// go along in testing
                        }

                        if ( dh.dictSeedToContigGroup.ContainsKey ( index ) && groupID == 0 )
                        {
                            groupID = dh.dictSeedToContigGroup[index];
                        }

                        // ecs is where the voting part of the read starts. Example: extension 4,
                        // lastShift 3, i = 1 and a 100-base read give 100 - 4 + 1 - 3 = 94, so the
                        // read's last 6 bases (3 before the extension and 3 of it) vote.
                        int ecs = otherSide.Length - extStr.Length + i - lastShift;
                        if ( ecs > 0 )
                        {
                            string otherSideSign = otherSide.Substring (  ecs );		// 1bp have considered
                            ossTrail.AddExtensionSequenceRight ( otherSideSign, rdCount );
                        }
                    } 
                    else 
                    {
                        readFoundPool.Add ( index, otherPos );		// found but not safely added
                    }

                    dictForseeRight.Remove ( index );
                    dictForseeLeft.Remove ( index );
                }
            }

            // If no read lengthened the trail, its first lastShift bases replace the same bases in
            // the sequence, which aligns those bases with the reads' consensus.
            string trail = ossTrail.ToString();
            if ( lastShift > 0 && trail.Length == extStr.Length + lastShift )
            {
                string trailT = trail.Substring ( 0, trail.Length - extStr.Length );
                sequence = sequence.Substring ( 0, sequence.Length - trail.Length ) + trailT  + extStr;
            }
            // The window edge moves by the appended length, keeping the right window's length
            // constant.
            shiftPosRight += extStr.Length;

            return true;
        }

        /// <summary>
        /// Tests one branch string without changing the contig. Reads that start past the branch
        /// are stacked onto window + extStr; a k-mer whose reverse complement was already recorded
        /// ends the test with null. It returns the grown part beyond the window only if it is at
        /// least stamina long, its last added read passes the chimera check and no new k-mer folds
        /// back onto the contig.
        /// </summary>
        public String BranchExpandTestRight( string extStr, int stamina )
        {
            if ( extStr == null )
                return null;

            // shiftStart is the window length, endPosRight - shiftPosRight.
            int shiftStart = endPosRight - shiftPosRight;
            string strLocalSeq = sequence.Substring ( shiftPosRight - endPosLeft ) + extStr;
            OverlapString ossTrail = new OverlapString ( strLocalSeq, 100000);

            int resultPos = -1;
            // Shifts start past the branch so that reads must rest on the branch and beyond it.
            // The bound is fixed from the initial string, even as inserted reads lengthen
            // ossTrail.
            for ( int i = extStr.Length + 1; i <= strLocalSeq.Length - paras.indexLen; i++ )
            {
                int posE = shiftPosRight + i;
                string posStr = ossTrail.Substring( i );
                if ( posStr.Length <= paras.indexLen )
                    break;

                string indexStr = posStr.Substring ( 0, paras.indexLen );
                SetIndexStr ( indexStr );
                if ( setIndexStringRC.Contains ( indexStr ) )
                    return null;

                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );

                List<int> followers = GetFollowersAndCachedRight ( posE, indexCode, posStr );
                if ( followers == null )
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );

                // The per-shift error bound starts at 2 and drops to the best match seen at this
                // shift.
                int maxError = 2;

                foreach ( int index in followers ) 
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    String otherSideReal = readCache.GetReadString ( index );
                    String otherSide = otherSideReal.Substring ( paras.indexLen );
                    int validErrorCount = Matching.ToleranceErrors ( strLeftOut.Length, otherSide.Length, paras.errorTol );
                    int baseError = Matching.MatchChildRight ( strLeftOut, otherSide );

                    if ( baseError > validErrorCount )
                        continue;

                    if ( baseError > maxError )
                        continue;
                    else
                        maxError = baseError;

                    // Exact matches and expected right mates are stacked; an expected mate whose
                    // span fails ReasonablePairingRight is rejected instead.
                    if ( baseError == 0 || 
                            baseError <= maxError && dictForseeRight.ContainsKey ( index ) )
                    {
                        if ( dictForseeRight.ContainsKey ( index ) 
                                && !ReasonablePairingRight( index, posE ) )
                        {
                            if (!setRidRight.Contains(index))
                                setRidRight.Add(index);
                        }
                        else
                        {
                            ossTrail.InsertReadToSequenceRight ( otherSideReal, i, rdCount );
                            // resultPos keeps the last read stacked, which is the one checked for
                            // chimerism below.
                            resultPos = index;
                        }
                    }
                }
            }

            if ( resultPos == -1 )
            {
                return null;
            }

            // Length added beyond the window; at least stamina bases are required.
            int leng = ossTrail.Length - shiftStart;
            if ( leng < stamina )
                return null;

            if ( ChimeraCheckTraceBackRight ( resultPos ) != ChimericTraceResult.Not )
                return null;

            strLocalSeq = ossTrail.ToString();
            // Scans every k-mer from just before the window end onward for a reverse complement
            // already recorded in the contig.
            for ( int a = shiftStart - paras.indexLen +1; a < strLocalSeq.Length - paras.indexLen; a++ )
            {
                string idxCode = strLocalSeq.Substring ( a, paras.indexLen );
                if ( setIndexStringRC.Contains ( idxCode ) )
                    return null;
            }

            return strLocalSeq.Substring ( shiftStart );
        }

        /// <summary>
        /// Left mirror of BranchExpandTestRight: the branch is prefixed, reads ending before the
        /// branch are stacked leftward, and the grown part before the window is returned or null.
        /// </summary>
        public String BranchExpandTestLeft( string extStr, int stamina )
        {
            if ( extStr == null )
                return null;

            // shiftStart is the left window length, shiftPosLeft - endPosLeft.
            int shiftStart = shiftPosLeft - endPosLeft;
            string strLocalSeq = extStr + sequence.Substring ( 0, shiftStart );
            OverlapString ossTrail = new OverlapString ( strLocalSeq, 100000 );

            int resultPos = -1;
            for ( int i = extStr.Length + 1; i <= strLocalSeq.Length - paras.indexLen; i++ )
            {
                string posStrE = strLocalSeq.Substring ( 0, strLocalSeq.Length - i );
                if ( posStrE.Length <= paras.indexLen )
                    break;
                string indexStrE = posStrE.Substring ( posStrE.Length - paras.indexLen );
                SetIndexStr ( indexStrE );

                int indexCodeE = IntCoding.IndexStringToCode ( false, indexStrE );
                if ( setIndexStringRC.Contains ( indexStrE ) )
                    return null;
                List<int> followers = GetFollowersAndCachedLeft ( shiftPosLeft-i, indexCodeE, posStrE );
                if ( followers == null )
                    continue;
                string strLeftOut = posStrE.Substring ( 0, posStrE.Length - paras.indexLen );

                int maxError = 2;

                foreach ( int index in followers ) 
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    String otherSideReal = readCache.GetReadString ( index );
                    string otherSide = otherSideReal.Substring ( 0, otherSideReal.Length - paras.indexLen );
                    int validErrorCount = Matching.ToleranceErrors ( strLeftOut.Length, otherSide.Length, paras.errorTol );
                    int baseError = Matching.MatchChildLeft ( strLeftOut, otherSide );

                    if ( baseError > validErrorCount )
                        continue;

                    if ( baseError > maxError )
                        continue;
                    else
                        maxError = baseError;

                    if ( baseError == 0 || 
                            baseError <= maxError && dictForseeLeft.ContainsKey ( index ) )
                    {
                        // Start coordinate of a read ending i bases before shiftPosLeft, used for
                        // the pairing check.
                        int otherPos = shiftPosLeft - i - otherSideReal.Length;
                        if ( dictForseeLeft.ContainsKey ( index ) 
                                && !ReasonablePairingLeft (index, otherPos ) )
                        {
                            if (!setRidLeft.Contains(index))
                                setRidLeft.Add(index);
                        }
                        else
                        {
                            ossTrail.InsertReadToSequenceLeft ( otherSideReal, i, rdCount );
                            resultPos = index;
                        }
                    }
                }
            }


            if ( resultPos == -1 )
            {
                return null;
            }

            int leng = ossTrail.Length - shiftStart;
            if ( leng < stamina )
                return null;

            if ( ChimeraCheckTraceBackLeft ( resultPos ) != ChimericTraceResult.Not )
                return null;

            strLocalSeq = ossTrail.ToString();
            // Every k-mer start in the new part before the window is checked against the RC set.
            for ( int a = 0; a < strLocalSeq.Length - shiftStart; a++ )
            {
                string idxCode = strLocalSeq.Substring ( a, paras.indexLen );
                if ( setIndexStringRC.Contains ( idxCode ) )
                    return null;
            }

            return strLocalSeq.Substring ( 0, strLocalSeq.Length - shiftStart );
        }

        /// <summary>
        /// Same read stacking as BranchExpandTestRight, without tracking a last read or the chimera
        /// check. On success it appends the grown part through TrailingRight with lastShift 0, so
        /// no earlier bases are rewritten. It returns false when the RC check or the stamina length
        /// fails, or when TrailingRight rolls back.
        /// </summary>
        public bool ABExpandingRight (string extStr, int stamina)
        {
            if ( extStr == null )
                return false;

            int shiftStart = endPosRight - shiftPosRight;
            string strLocalSeq = sequence.Substring ( shiftPosRight - endPosLeft ) + extStr;
            OverlapString ossTrail = new OverlapString ( strLocalSeq, 100000 );
            
            for ( int i = extStr.Length + 1; i <= strLocalSeq.Length - paras.indexLen; i++ )
            {
                int posE = shiftPosRight + i;
                string posStr = ossTrail.Substring ( i );
                if ( posStr.Length <= paras.indexLen )
                    break;

                string indexStr = posStr.Substring ( 0, paras.indexLen );
                SetIndexStr ( indexStr );
                if ( setIndexStringRC.Contains ( indexStr ) )
                    return false;
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> followers = GetFollowersAndCachedRight ( posE, indexCode, posStr );
                if ( followers == null )
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );

                int maxError = 2;

                foreach ( int index in followers ) 
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSideReal = readCache.GetReadString ( index );
                    String otherSide = otherSideReal.Substring ( paras.indexLen );
                    int validErrorCount = Matching.ToleranceErrors ( strLeftOut.Length, otherSide.Length, paras.errorTol );
                    int baseError = Matching.MatchChildRight ( strLeftOut, otherSide );

                    if ( baseError > validErrorCount )
                        continue;

                    if ( baseError > maxError )
                        continue;
                    else
                        maxError = baseError;

                    if ( baseError == 0 || 
                            baseError <= maxError && dictForseeRight.ContainsKey ( index ) )
                    {
                        if ( dictForseeRight.ContainsKey ( index ) 
                                && !ReasonablePairingRight ( index, posE ) )
                        {
                            if (!setRidRight.Contains(index))
                                setRidRight.Add(index);
                        }
                        else
                        {
                            ossTrail.InsertReadToSequenceRight ( otherSideReal, i, rdCount );
                        }
                    }
                }
            }

            int leng = ossTrail.Length - shiftStart;
            if ( leng < stamina )
                return false;

            strLocalSeq = ossTrail.ToString();
            for ( int a = shiftStart - paras.indexLen +1; a < strLocalSeq.Length - paras.indexLen; a++ )
            {
                string idxCode = strLocalSeq.Substring ( a, paras.indexLen );
                if ( setIndexStringRC.Contains ( idxCode ) )
                    return false;
            }
            string trails = strLocalSeq.Substring ( shiftStart );
            return TrailingRight ( 0, trails );
        }

        /// <summary>
        /// Left mirror of TrailingRight: prepends extStr, moves endPosLeft left by its length,
        /// places reads at the new start, undoes everything on the same exact-match conditions, may
        /// rewrite the lastShift bases after the extension, and then moves shiftPosLeft left by
        /// extStr.Length.
        /// </summary>
        public bool TrailingLeft( int lastShift, String extStr )
        {
            if ( lastShift > paras.indexLen )
                lastShift = paras.indexLen;

            if ( extStr == null )
                return false;

            sequence = extStr + sequence;
            endPosLeft = endPosLeft - extStr.Length;
            // testEx is the extension plus the old left window.
            string testEx = sequence.Substring ( 0, shiftPosLeft - endPosLeft );
            // ossTrail is seeded with the extension and the lastShift bases after it.
            OverlapString ossTrail = new OverlapString ( testEx.Substring ( 0, extStr.Length + lastShift ) );

            bool bChimeric = false;
            // First pass: reads that end 1 to extStr.Length bases before the window's right edge
            // and lie inside testEx. In this pass bChimeric is not set by exact matches; the flag
            // takes effect only through the second pass.
            for ( int i = 1; i <= extStr.Length; i++ )
            {
                string posStrE = testEx.Substring ( 0, testEx.Length - i );
                if ( posStrE.Length <= paras.indexLen )
                    break;
                string indexStrE = posStrE.Substring ( posStrE.Length - paras.indexLen );
                SetIndexStr ( indexStrE );
                int length = posStrE.Length - extStr.Length;

                int indexCodeE = IntCoding.IndexStringToCode ( false, indexStrE );
                // chimericPosLeft marks the start of the current run of k-mers whose reverse
                // complement was already recorded, measured as shiftPosLeft - i; any other k-mer
                // resets it to 0.
                if ( !setIndexStringRC.Contains ( indexStrE ) )
                    chimericPosLeft = 0;
                else if ( chimericPosLeft == 0 )
                    chimericPosLeft = shiftPosLeft- i;

                List<int> followers = GetFollowersAndCachedLeft ( shiftPosLeft - i, indexCodeE, posStrE );
                if ( followers == null )
                    continue;
                string strLeftOut = posStrE.Substring ( 0, posStrE.Length - paras.indexLen );
                foreach ( int index in followers ) 
                {
                    if ( setRidLeft.Contains ( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length > posStrE.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );

                    int maxError = Matching.ToleranceErrors ( strLeftOut.Length, otherSideValid.Length, paras.errorTol );
                    int error = Matching.MatchChildLeft ( strLeftOut, otherSideValid );

                    if ( error > maxError )
                        continue;

                    if ( setCrxLeft.Contains ( index ) )
                        setCrxLeft.Remove ( index );

                    int rcIndex = dh.ReverseComplement ( index );
                    if ( error == 0 && readAlignedPool.ContainsKey ( rcIndex ) ) 
                    {
                        // Rolling back removes the prefix again and restores endPosLeft.
                        sequence = sequence.Substring ( extStr.Length );
                        endPosLeft += extStr.Length;
                        return false;
                    }
                    if ( error == 0 && dh.IsReadChimeric ( index ) )
                    {
                        sequence = sequence.Substring ( extStr.Length );
                        endPosLeft += extStr.Length;
                        return false;
                    }

                    // Start coordinate of a read ending at shiftPosLeft - i.
                    int alignedPosLeft = shiftPosLeft - i - otherSide.Length;
                    if ( error == 0 || 
                            ( !bChimeric && error <= 1 && rdCount == 1 || dictForseeLeft.ContainsKey ( index ) ) )
                    {
                        if ( !readAlignedPool.ContainsKey ( index ) ) 
                        {
                            readAlignedPool.Add ( index, alignedPosLeft );
                            // Accepted left-side reads queue only left mates (dir -1).
                            AddExpectation ( index, -1 );
                        }

                        if ( dh.dictSeedToContigGroup.ContainsKey ( index ) && groupID == 0 )
                        {
                            groupID = dh.dictSeedToContigGroup[index];
                        }

                        // When the read reaches into the extension, its bases up to lastShift past
                        // the extension vote.
                        if ( otherSide.Length > length && length > lastShift)
                        {
                            string otherSideHead = otherSide.Substring ( 0, otherSide.Length - length + lastShift );		// 1bp have considered
                            ossTrail.AddExtensionSequenceLeft ( otherSideHead, rdCount );
                        }
                    } 
                    else 
                    {
                        if ( !readFoundPool.ContainsKey ( index ) )
                            readFoundPool.Add ( index, alignedPosLeft );
                    }

                    dictForseeRight.Remove ( index );
                    dictForseeLeft.Remove ( index );
                }
            }

            // Second pass: reads starting 0 to extStr.Length - 1 bases into testEx, matched by
            // their first k-mer.
            for ( int i = 0; i < extStr.Length; i++ )
            {
                string posStr = testEx.Substring ( i );
                if ( posStr.Length <= paras.indexLen )
                    break;
                // pos is the start coordinate of posStr and hence of a read matched at its first
                // k-mer.
                int pos = shiftPosLeft - posStr.Length;

                string indexStr = posStr.Substring ( 0, paras.indexLen );
                SetIndexStr ( indexStr );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );

                List<int> followers = GetFollowersAndCachedRight ( pos, indexCode, posStr );
                if ( followers == null )
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );
                foreach ( int index in followers ) 
                {
                    if ( setRidLeft.Contains ( index ) )
                        continue;
                    if ( readAlignedPool.ContainsKey( index ) )
                        continue;
                    if ( readFoundPool.ContainsKey( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSideReal = readCache.GetReadString ( index );
                    string otherSide = otherSideReal.Substring ( paras.indexLen );
                    int maxError = Matching.ToleranceErrors ( strLeftOut.Length, otherSide.Length, paras.errorTol );
                    int error = Matching.MatchChildRight ( strLeftOut, otherSide );

                    if ( error > maxError )
                        continue;

                    if ( setCrxLeft.Contains ( index ) )
                        setCrxLeft.Remove ( index );

                    int rcIndex = dh.ReverseComplement ( index );
                    if ( error == 0 && readAlignedPool.ContainsKey ( rcIndex ) ) 
                    {
                        sequence = sequence.Substring ( extStr.Length );
                        endPosLeft += extStr.Length;
                        return false;
                    }
                    if ( error == 0 && dh.IsReadChimeric ( index ) )
                    {
                        sequence = sequence.Substring ( extStr.Length );
                        endPosLeft += extStr.Length;
                        return false;
                    }
                    if ( error == 0 )
                    {
                        bChimeric = true;
                    }
                    if ( error == 0 ||
                            ( !bChimeric && error <= 1 && rdCount == 1 || dictForseeLeft.ContainsKey ( index ) ) )
                    {
                        if ( !readAlignedPool.ContainsKey ( index ) ) 
                        {
                            readAlignedPool.Add ( index, pos );
                            AddExpectation ( index, -1 );
                        }

                        if ( dh.dictSeedToContigGroup.ContainsKey ( index ) && groupID == 0 )
                        {
                            groupID = dh.dictSeedToContigGroup[index];
                        }

                        // ecs is the number of leading read bases that vote. Example: extension 4,
                        // lastShift 3 and i = 1 give 6, covering the 3 remaining extension bases
                        // and 3 window bases.
                        int ecs = extStr.Length - i  + lastShift;
                        if ( otherSideReal.Length > ecs )
                        {
                            string otherSideHead = otherSideReal.Substring ( 0, ecs );		// 1bp have considered
                            ossTrail.AddExtensionSequenceLeft ( otherSideHead, rdCount );
                        }
                    } 
                    else 
                    {
                        if ( !readFoundPool.ContainsKey ( index ) )
                            readFoundPool.Add ( index, pos );
                    }

                    dictForseeRight.Remove ( index );
                    dictForseeLeft.Remove ( index );
                }
            }


            string trail = ossTrail.ToString();
            if ( lastShift > 0 && trail.Length == extStr.Length + lastShift )
            {
                // If the trail did not grow, the lastShift bases after the extension are replaced
                // with the consensus.
                string trailT = trail.Substring ( extStr.Length );
                sequence = extStr + trailT + sequence.Substring ( trail.Length );
            }

            // The left window edge moves with the prepended length.
            shiftPosLeft -= extStr.Length;

            return true;
        }

        /// <summary>
        /// Left mirror of ABExpandingRight: stacks reads before a prefixed branch and, on success,
        /// prepends the grown part through TrailingLeft with lastShift 0.
        /// </summary>
        public bool ABExpandingLeft(string extStr, int stamina)
        {
            if ( extStr == null )
                return false;

            int shiftStart = shiftPosLeft - endPosLeft;
            string strLocalSeq = extStr + sequence.Substring ( 0, shiftStart );
            OverlapString ossTrail = new OverlapString ( strLocalSeq, 100000 );

            int leng;
            for ( int i = extStr.Length + 1; i <= strLocalSeq.Length - paras.indexLen; i++ )
            {
                string posStrE = strLocalSeq.Substring ( 0, strLocalSeq.Length - i );
                if ( posStrE.Length <= paras.indexLen )
                    break;
                string indexStrE = posStrE.Substring ( posStrE.Length - paras.indexLen );
                SetIndexStr ( indexStrE );

                int indexCodeE = IntCoding.IndexStringToCode ( false, indexStrE );
                if ( setIndexStringRC.Contains ( indexStrE ) )
                    return false;

                List<int> followers = GetFollowersAndCachedLeft ( shiftPosLeft- i, indexCodeE, posStrE );
                if ( followers == null )
                    continue;
                string strLeftOut = posStrE.Substring ( 0, posStrE.Length - paras.indexLen );

                int maxError = 2;

                foreach ( int index in followers ) 
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    String otherSideReal = readCache.GetReadString ( index );
                    string otherSide = otherSideReal.Substring ( 0, otherSideReal.Length - paras.indexLen );
                    int validErrorCount = Matching.ToleranceErrors ( strLeftOut.Length, otherSide.Length, paras.errorTol );
                    int baseError = Matching.MatchChildLeft ( strLeftOut, otherSide );

                    if ( baseError > validErrorCount )
                        continue;

                    if ( baseError > maxError )
                        continue;
                    else
                        maxError = baseError;

                    if ( baseError == 0 || 
                            baseError <= maxError && dictForseeLeft.ContainsKey ( index ) )
                    {
                        int otherPos = shiftPosLeft - i - otherSideReal.Length;
                        if ( dictForseeLeft.ContainsKey ( index ) 
                                && !ReasonablePairingLeft ( index, otherPos ) )
                        {
                            if (!setRidLeft.Contains(index))
                                setRidLeft.Add(index);
                        }
                        else
                        {
                            ossTrail.InsertReadToSequenceLeft ( otherSideReal, i, rdCount );
                        }
                    }
                }
            }

            leng = ossTrail.Length - shiftStart;
            if ( leng < stamina )
                return false;

            strLocalSeq = ossTrail.ToString();
            for ( int a = 0; a < strLocalSeq.Length - shiftStart; a++ )
            {
                string idxCode = strLocalSeq.Substring ( a, paras.indexLen );
                if ( setIndexStringRC.Contains ( idxCode ) )
                    return false;
            }

            string trails = strLocalSeq.Substring ( 0, strLocalSeq.Length - shiftStart );
            return TrailingLeft ( 0, trails );
        }

        /// <summary>
        /// Tries to promote found reads. For each found read that is not yet aligned, every mate
        /// already placed at a different coordinate causes the read to be placed at its found
        /// coordinate and the pair to be recorded, counted and marked used in the DataHouse. Mates
        /// without a placement leave mateAlign equal to the read's position, so no pair is formed
        /// for them.
        /// </summary>
        public void SetFoundPoolUsage()
        {
            foreach ( KeyValuePair<int, int> pair in readFoundPool )
            {
                int cdID = pair.Key;
                if ( readAlignedPool.ContainsKey ( cdID ) )
                    continue;
                int otherSide = pair.Value;
                int length = readCache.GetRead ( cdID ).Length;
                List<Mates> lstM;
                lstM = dh.GetMatesRight ( cdID );

                foreach ( Mates m in lstM )
                {
                    int mateOtherSide = 0;
                    int mateAlign = otherSide;
                    if ( readAlignedPool.ContainsKey ( m.pairID ) )
                    {
                        mateAlign = readAlignedPool[m.pairID];
                    }

                    // Only a placed mate at a different coordinate triggers placement;
                    // mateOtherSide (the mate's length) is 0 otherwise.
                    if ( otherSide != mateAlign )
                    {
                        mateOtherSide = readCache.GetRead ( m.pairID ).Length;
                        if ( !readAlignedPool.ContainsKey ( cdID ) )
                        {
                            readAlignedPool.Add ( cdID, otherSide );
                        }
                        if ( !readAlignedPool.ContainsKey ( m.pairID ) )
                        {
                            readAlignedPool.Add ( m.pairID, mateAlign );
                        }
                    }
                    // The pair is stored left read first, so the tag order follows the
                    // coordinates.
                    if ( mateAlign > otherSide )
                    {
                        string pairTag = ReadPairToTag ( cdID, m.pairID );
                        if ( !setFoundPairs.Contains ( pairTag ) )
                        {
                            setFoundPairs.Add ( pairTag );
                            ReadPairPosition rpp = new ReadPairPosition ( cdID, m.pairID, m.pairCount, otherSide, mateAlign, length, mateOtherSide );
                            sizeCounter.Add ( rpp.pairLength, m.pairCount );
                            listFoundPairs.Add ( rpp );
                            dh.UsePair ( cdID, m.pairID );
                        }
                    }
                    else if ( mateAlign < otherSide )
                    {
                        string pairTag = ReadPairToTag ( m.pairID, cdID );
                        if ( !setFoundPairs.Contains ( pairTag ) )
                        {
                            setFoundPairs.Add ( pairTag );
                            ReadPairPosition rpp = new ReadPairPosition ( m.pairID, cdID, m.pairCount, mateAlign, otherSide, mateOtherSide, length );
                            sizeCounter.Add ( rpp.pairLength, m.pairCount );
                            listFoundPairs.Add ( rpp );
                            dh.UsePair ( m.pairID, cdID );
                        }
                    }
                }

                lstM = dh.GetMatesLeft ( cdID );

                foreach ( Mates m in lstM )
                {
                    int mateOtherSide = 0;
                    int mateAlign = otherSide;
                    if ( readAlignedPool.ContainsKey ( m.pairID ) )
                    {
                        mateAlign = readAlignedPool[m.pairID];
                    }
                    if ( otherSide != mateAlign )
                    {
                        mateOtherSide = readCache.GetRead ( m.pairID ).Length;
                        if ( !readAlignedPool.ContainsKey ( cdID ) )
                        {
                            readAlignedPool.Add ( cdID, otherSide );
                        }
                        if ( !readAlignedPool.ContainsKey ( m.pairID ) )
                        {
                            readAlignedPool.Add ( m.pairID, mateAlign );
                        }
                    }
                    if ( mateAlign < otherSide )
                    {
                        string pairTag = ReadPairToTag ( m.pairID, cdID );

                        if ( !setFoundPairs.Contains ( pairTag ) )
                        {
                            setFoundPairs.Add ( pairTag );
                            ReadPairPosition rpp = new ReadPairPosition ( m.pairID, cdID, m.pairCount, mateAlign, otherSide, mateOtherSide, length );
                            sizeCounter.Add ( rpp.pairLength, m.pairCount );
                            listFoundPairs.Add ( rpp );
                            dh.UsePair ( m.pairID, cdID );
                        }
                    }
                    else if ( mateAlign > otherSide )
                    {
                        string pairTag = ReadPairToTag ( cdID, m.pairID );

                        if ( !setFoundPairs.Contains ( pairTag ) )
                        {
                            setFoundPairs.Add ( pairTag );
                            ReadPairPosition rpp = new ReadPairPosition ( cdID, m.pairID, m.pairCount, otherSide, mateAlign, length, mateOtherSide );
                            sizeCounter.Add ( rpp.pairLength, m.pairCount );
                            listFoundPairs.Add ( rpp );
                            dh.UsePair ( cdID, m.pairID );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steps a k-mer window leftward from the end of seg while the reverse complement of each
        /// k-mer is in setIndexStringRC, then returns seg.Length - posShift - indexLen, the start
        /// of the window where the walk stopped.
        /// </summary>
        private int ExamRCSpliceRight(string seg)
        {
            int posShift = 0;
            string rcZeroAdded;
            do 
            {
                string tail = seg.Substring ( seg.Length - paras.indexLen - posShift, paras.indexLen );
                posShift++;
                rcZeroAdded = EbarUtility.ReverseComplement ( tail );
            } while ( seg.Length - paras.indexLen - posShift >= 0
                        && setIndexStringRC.Contains ( rcZeroAdded ) );

            if ( posShift >= 0 )
                return seg.Length - posShift - paras.indexLen;
            return -1;
        }


        /// <summary>
        /// Same walk from the start of seg moving right. It returns the same seg.Length - posShift
        /// - indexLen expression as the right version.
        /// </summary>
        private int ExamRCSpliceLeft(string seg)
        {
            int posShift = 0;
            string rcZeroAdded;
            do 
            {
                string head = seg.Substring ( posShift++, (paras.indexLen) );
                rcZeroAdded = EbarUtility.ReverseComplement ( head );
            } while ( seg.Length - paras.indexLen - posShift >= 0
                        && setIndexStringRC.Contains ( rcZeroAdded ) );

            if ( posShift >= 0 )
                return seg.Length - posShift - paras.indexLen;
            return -1;
        }

        /// <summary>
        /// Decides whether readID joins two unrelated regions on its right side. Reads with an
        /// already-recorded reverse complement near its end count as a simple repeat and give
        /// RCChimeric. Otherwise the read is extended rightward with overlapping reads to about
        /// twice its length, the extension is traced back leftward from its far end, and
        /// BuildChimeraRight compares the two strings; a strong disagreement over the read gives
        /// BiChimeric. Used reads return Existed when chimeric, otherwise Not.
        /// </summary>
        public ChimericTraceResult ChimeraCheckTraceBackRight ( int readID, string readStr )
        {
            if ( dh.IsReadUsed ( readID ) )
            {
                if ( dh.IsReadChimeric ( readID ) )
                    return ChimericTraceResult.Existed;
                return ChimericTraceResult.Not;
            }

            int limit = dh.GetReadCount ( readID );
            string tail;
            string rcZeroAdded;

            // eliminate simple repetitive
            int posShift = 0;
            // Walks k-mers leftward from the read end while their reverse complements are
            // recorded, but stops once posShift + indexLen reaches 18. Reaching 18 flags the read
            // as seemingly chimeric. Example with indexLen 12: the walk reaches posShift 6 only if
            // the k-mers at shifts 0 to 4 all matched.
            do 
            {
                tail = readStr.Substring ( readStr.Length - paras.indexLen - posShift, paras.indexLen );
                posShift++;
                rcZeroAdded = EbarUtility.ReverseComplement ( tail );
            } while ( posShift+paras.indexLen<18 && ( readStr.Length - paras.indexLen - posShift >= 0
                        && setIndexStringRC.Contains ( rcZeroAdded ) ) );

            if ( posShift + paras.indexLen >= 18 )
            {
                if (!dh.IsReadSeemChimeric(readID))
                    dh.SetReadSeemChimeric(readID);
                return ChimericTraceResult.RCChimeric;
            }

            // check for chimera ---------- to the right -----------
            OverlapString ossOtherSide = new OverlapString ( readStr, limit );
            Dictionary<int, int> dictAlignRead = new Dictionary<int, int> ();

            // dictAlignRead maps each stacked read to the shift at which it was inserted; the
            // tested read is at 0.
            dictAlignRead.Add ( readID, 0 );
            int count = 0;
            // Forward extension stops at twice the read length, or when the shift leaves a k-mer
            // or less.
            while ( ossOtherSide.Length < readStr.Length * 2 )
            {
                count++;
                string posStr = ossOtherSide.Substring ( count );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> subfollows = dh.GetFollowersRight ( indexCode, posStr );
                if ( subfollows == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );

                foreach ( int index in subfollows )
                {
                    if ( dictAlignRead.ContainsKey ( index) ) 
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( paras.indexLen );
                    // At most one mismatch is allowed outside the shared k-mer.
                    int error = Matching.MatchChildRight ( strLeftOut, otherSideValid );
                    // accept only one error from the base
                    if ( error > 1 )
                        continue;

                    int rcIndex = dh.ReverseComplement ( index );
                    // A stacked read whose reverse complement is placed in this contig ends the
                    // check: RCChimeric if it starts inside the tested read, Not if it starts
                    // beyond it.
                    if ( readAlignedPool.ContainsKey ( rcIndex ) )
                    {
                        if ( count < readStr.Length )
                            return ChimericTraceResult.RCChimeric;
                        return ChimericTraceResult.Not;
                    }

                    ossOtherSide.InsertReadToSequenceRight ( otherSide, count, rdCount );

                    dictAlignRead.Add ( index, count );
                }
            }

            // Without at least two k-mers of growth beyond the read, no decision is possible and
            // the read passes.
            if ( ossOtherSide.Length < readStr.Length + paras.indexLen*2 )
            {
                return ChimericTraceResult.Not;
            }

            // trimming Right side ---------------- traceback for Left -------
            string strOtherSide = ossOtherSide.Substring ( readStr.Length );
            OverlapString ossBack = new OverlapString ( strOtherSide );
            for ( int i = 1; i <= strOtherSide.Length; i++ )
            {
                string strBack = ossBack.Substring ( 0, ossBack.Length - i );
                if ( strBack.Length < paras.indexLen +1 )
                    break;
                string tail3 = strBack.Substring ( strBack.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, tail3 );
                List<int> subfollows = dh.GetFollowersLeft ( indexCode, strBack );
                if ( subfollows == null )
                    continue;
                // posSpan is the half of strBack just before its final k-mer, and followers are
                // checked there with at most two mismatches. Example: a 100-base strBack with
                // indexLen 20 gives span 40, so strBack[40..79] is compared.
                int span = ( strBack.Length - paras.indexLen +1) / 2;		// half of the span flanking the readStr being tested
                string posSpan = strBack.Substring( strBack.Length - paras.indexLen - span, span );
                foreach ( int index in subfollows )
                {
                    string other = GetCachedReadStr ( index );
                    if ( other.Length < strBack.Length )
                        continue;

                    // trim a tail and compare                                  
                    string otherHead = other.Substring ( 0, other.Length - paras.indexLen );
                    int error = Matching.MatchChildLeft ( posSpan, otherHead );
                    if ( error > 2 )
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    ossBack.InsertReadToSequenceLeft ( other, i, rdCount );
                }
            }

            // If nothing could be traced back, the read passes.
            if ( ossBack.Length == strOtherSide.Length )        // not be able to traceback all region
                return ChimericTraceResult.Not;

            string readTrace = ossBack.ToString();

            bool bChimeric = BuildChimeraRight ( dictAlignRead, readID, readStr, ossOtherSide.ToString(), readTrace );

            if ( bChimeric )
                return ChimericTraceResult.BiChimeric;

            return ChimericTraceResult.Not;
        }

        /// <summary>
        /// Like ChimeraCheckTraceBackRight, but it reads the sequence from the cache. Any
        /// overlapping read already placed or found in this contig ends the check as Not, because
        /// the hanging read then reconnects to the contig.
        /// </summary>
        public ChimericTraceResult ChimeraCheckHangingRight ( int readID )
        {
            if ( dh.IsReadUsed ( readID ) )
            {
                if ( dh.IsReadChimeric ( readID ) )
                    return ChimericTraceResult.Existed;
                return ChimericTraceResult.Not;
            }

            int limit = dh.GetReadCount ( readID );
            string readStr = readCache.GetReadString ( readID );
            string tail;
            string rcZeroAdded;

            // eliminate simple repetitive
            int posShift = 0;
            do 
            {
                tail = readStr.Substring ( readStr.Length - paras.indexLen - posShift, paras.indexLen );
                posShift++;
                rcZeroAdded = EbarUtility.ReverseComplement ( tail );
            } while ( posShift+paras.indexLen<18 && ( readStr.Length - paras.indexLen - posShift >= 0
                        && setIndexStringRC.Contains ( rcZeroAdded ) ) );

            if ( posShift + paras.indexLen >= 18 )
            {
                if (!dh.IsReadSeemChimeric(readID))
                    dh.SetReadSeemChimeric(readID);
                return ChimericTraceResult.RCChimeric;
            }

            // check for chimera ---------- to the right -----------
            OverlapString ossOtherSide = new OverlapString ( readStr, limit );
            Dictionary<int, int> dictAlignRead = new Dictionary<int, int> ();

            dictAlignRead.Add ( readID, 0 );
            int count = 0;
            while ( ossOtherSide.Length < readStr.Length * 2 )
            {
                count++;
                string posStr = ossOtherSide.Substring ( count );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> subfollows = dh.GetFollowersRight ( indexCode, posStr );
                if ( subfollows == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );

                foreach ( int index in subfollows )
                {
                    if ( dictAlignRead.ContainsKey ( index) ) 
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index ); 
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( paras.indexLen );
                    int error = Matching.MatchChildRight ( strLeftOut, otherSideValid );
                    // accept only one error from the base
                    if ( error > 1 )
                        continue;

                    if ( readAlignedPool.ContainsKey ( index ) ||
                            readFoundPool.ContainsKey ( index ) )			
                    {
                            return ChimericTraceResult.Not;
                    }

                    int rcIndex = dh.ReverseComplement ( index );
                    if ( readAlignedPool.ContainsKey ( rcIndex ) )
                    {
                        if ( count < readStr.Length )
                            return ChimericTraceResult.RCChimeric;
                        return ChimericTraceResult.Not;
                    }

                    ossOtherSide.InsertReadToSequenceRight ( otherSide, count, rdCount );

                    dictAlignRead.Add ( index, count );
                }
            }

            if ( ossOtherSide.Length < readStr.Length + paras.indexLen*2 )
            {
                return ChimericTraceResult.Not;
            }

            // trimming Right side ---------------- traceback for Left -------
            string strOtherSide = ossOtherSide.Substring ( readStr.Length );
            OverlapString ossBack = new OverlapString ( strOtherSide );
            for ( int i = 1; i <= strOtherSide.Length; i++ )
            {
                string strBack = ossBack.Substring ( 0, ossBack.Length - i );
                if ( strBack.Length < paras.indexLen +1 )
                    break;
                string tail3 = strBack.Substring ( strBack.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, tail3 );
                List<int> subfollows = dh.GetFollowersLeft ( indexCode, strBack );
                if ( subfollows == null )
                    continue;
                int span = ( strBack.Length - paras.indexLen +1) / 2;		// half of the span flanking the readStr being tested
                string posSpan = strBack.Substring( strBack.Length - paras.indexLen - span, span );
                foreach ( int index in subfollows )
                {
                    string other = GetCachedReadStr ( index );
                    if ( other.Length < strBack.Length )
                        continue;

                    // trim a tail and compare                                  
                    string otherHead = other.Substring ( 0, other.Length - paras.indexLen );
                    int error = Matching.MatchChildLeft ( posSpan, otherHead );
                    if ( error > 2 )
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    ossBack.InsertReadToSequenceLeft ( other, i, rdCount );
                }
            }

            if ( ossBack.Length == strOtherSide.Length )        // not be able to traceback all region
                return ChimericTraceResult.Not;

            string readTrace = ossBack.ToString();

            bool bChimeric = BuildChimeraRight ( dictAlignRead, readID, readStr, ossOtherSide.ToString(), readTrace );

            if ( bChimeric )
                return ChimericTraceResult.BiChimeric;

            return ChimericTraceResult.Not;
        }

        /// <summary>
        /// Convenience overload that reads the string from the cache.
        /// </summary>
        public ChimericTraceResult ChimeraCheckTraceBackRight( int readID )
        {
            String readStr = GetCachedReadStr ( readID );
            return ChimeraCheckTraceBackRight ( readID, readStr );
        }

        /// <summary>
        /// Alternative right check. It scans suffixes of the read from deep shifts toward shift 1
        /// and takes the first low-coverage read matching exactly at its first k-mer, which decides
        /// the result. Very shallow shifts (5 or less) pass. A follower with a long run of
        /// already-recorded reverse-complement k-mers is marked chimeric and the read passes.
        /// Otherwise the follower is extended leftward, and if that extension disagrees with the
        /// read's own prefix by more than one base, the follower or the read is marked chimeric.
        /// </summary>
        public ChimericTraceResult ChimeraCheckTraceBackRight_OLD20150116 ( int readID, string readStr )
        {
            int limit = dh.GetReadCount ( readID );

            int edge = readStr.Length - paras.indexLen - paras.indexLen/2;
            for ( int k = edge; k >= 1; k-- )
            {
                string posStr = readStr.Substring ( k );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string tail = posStr.Substring ( 0, paras.indexLen );

                int indexCode = IntCoding.IndexStringToCode ( true, tail );
                List<int> subfollows = dh.GetFollowersRight ( indexCode, posStr );
                if ( subfollows == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );

                foreach ( int index in subfollows )
                {
                    int rdCount = dh.GetReadCount ( index );
                    // Only followers below paras.lowCoverage copies take part.
                    if ( rdCount >= paras.lowCoverage )
                        continue;

                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;

                    string otherSideValid = otherSide.Substring ( paras.indexLen );
                    int error = Matching.MatchChildRight ( strLeftOut, otherSideValid );
                    if ( error > 0 ) 
                          continue;

                    if ( k <= 5 )
                        return ChimericTraceResult.Not;

                    // check if the result aims at a simple but weird repeat
                    int posShift = 0;
                    string tail2;
                    string rcZeroAdded;
                    do 
                    {
                        tail2 = otherSide.Substring ( otherSide.Length - paras.indexLen - posShift, paras.indexLen );
                        posShift++;
                        rcZeroAdded = EbarUtility.ReverseComplement ( tail2 );
                    } while ( otherSide.Length - paras.indexLen - posShift >= 0
                                && setIndexStringRC.Contains ( rcZeroAdded ) );

                    // Here the follower, not the tested read, is marked chimeric, and the tested
                    // read passes.
                    if ( posShift > paras.indexLen )
                    {
                        if (!dh.IsReadChimeric ( index ))
                            dh.SetReadChimeric ( index );
                        return ChimericTraceResult.Not;
                    }

                    OverlapString otherSideOss = new OverlapString ( otherSide, rdCount );
                    for ( int cr = 1; cr <= k; cr++ )
                    {
                        string strLeft = otherSideOss.Substring ( 0, otherSideOss.Length - cr );
                        if ( strLeft.Length < paras.indexLen * 2 )
                            break;

                        string tail3 = strLeft.Substring ( strLeft.Length - paras.indexLen );

                        int indexCode2 = IntCoding.IndexStringToCode ( false, tail3 );
                        List<int> subfollows2 = dh.GetFollowersLeft ( indexCode2, strLeft );
                        if ( subfollows2 == null )
                            continue;
                        string strLeft2;
                        // The comparison window before the final k-mer is a full k-mer once the
                        // shift reaches two k-mers, half a k-mer before that.
                        if ( cr >= paras.indexLen * 2 )
                            strLeft2 = strLeft.Substring ( strLeft.Length - paras.indexLen * 2, paras.indexLen );
                        else
                            strLeft2 = strLeft.Substring ( strLeft.Length - paras.indexLen - paras.indexLen / 2, paras.indexLen / 2 );

                        foreach ( int index2 in subfollows2 )
                        {
                            string other = GetCachedReadStr ( index2 );
                            if ( other.Length < strLeft.Length )
                                continue;

                            string otherLeft = other.Substring ( 0, other.Length - paras.indexLen );
                            int error2 = Matching.MatchChildLeft ( strLeft2, otherLeft );
                            if ( error2 > 2 )
                                continue;

                            int rdCount2 = dh.GetReadCount ( index2 );

                            otherSideOss.InsertReadToSequenceLeft ( other, cr, rdCount2 );
                        }
                    }

                    if ( otherSideOss.Length == otherSide.Length )
                        return ChimericTraceResult.Not;

                    string otherSideOssLeft = otherSideOss.Substring ( 0, otherSideOss.Length - otherSide.Length );
                    // readOnOwn is the read's bases from 1 up to the shift k, which the follower's
                    // leftward extension must reproduce.
                    string readOnOwn = readStr.Substring ( 1, k-1 );

                    int read21Error = Matching.MatchChildLeft ( otherSideOssLeft, readOnOwn );
                    if ( read21Error > 1 )
                    {
                        string otherSideOssRight = otherSideOss.Substring ( otherSideOss.Length - otherSide.Length );
                        // If the follower's own bases were changed while stacking, the follower is
                        // blamed; otherwise the tested read is marked chimeric and BiChimeric
                        // returned.
                        if ( otherSideOssRight != otherSide )
                        {
                            if (!dh.IsReadChimeric ( index ))
                                dh.SetReadChimeric ( index );
                            return ChimericTraceResult.Not;
                        }

                        if (!dh.IsReadChimeric ( readID ))
                            dh.SetReadChimeric ( readID );
                        return ChimericTraceResult.BiChimeric;
                    }
                    else
                    {
                        return ChimericTraceResult.Not;
                    }
                }
            }

            return ChimericTraceResult.Not;
        }

        /// <summary>
        /// Left mirror of ChimeraCheckTraceBackRight: the repeat walk starts at the read's
        /// beginning, the read is extended leftward (skipping reads for which dh.IsIncomplete is
        /// true), the extension is traced back rightward, and BuildChimeraLeft judges the result.
        /// </summary>
        public ChimericTraceResult ChimeraCheckTraceBackLeft(int readID, string readStr) 
        {
            if ( dh.IsReadUsed ( readID ) )
            {
                if ( dh.IsReadChimeric ( readID ) )
                    return ChimericTraceResult.Existed;
                return ChimericTraceResult.Not;
            }

            int limit = dh.GetReadCount ( readID );

            string tail;
            string rcZeroAdded;

            // eliminate simple repetitive
            int posShift = 0;
            do 
            {
                // The walk moves right from the read start while k-mers' reverse complements are
                // recorded, with the same 18-base stop and flag.
                tail = readStr.Substring ( posShift++, paras.indexLen );
                rcZeroAdded = EbarUtility.ReverseComplement ( tail );
            } while ( posShift+paras.indexLen<18 && ( posShift+paras.indexLen < readStr.Length
                        && setIndexStringRC.Contains ( rcZeroAdded ) ) );

            if ( posShift + paras.indexLen >= 18 )
            {
                if (!dh.IsReadSeemChimeric(readID))
                    dh.SetReadSeemChimeric(readID);
                return ChimericTraceResult.RCChimeric;
            }

            OverlapString ossOtherSide = new OverlapString ( readStr, limit );

            Dictionary<int, int> dictAlignRead = new Dictionary<int, int> ();
            dictAlignRead.Add ( readID, 0 );
            int count = 0;
            while ( ossOtherSide.Length < readStr.Length * 2 )
            {
                count++;
                string posStr = ossOtherSide.Substring ( 0, ossOtherSide.Length - count );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( posStr.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, indexStr );
                List<int> subfollows = dh.GetFollowersLeft ( indexCode, posStr );
                if ( subfollows == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen );

                foreach ( int index in subfollows )
                {
                    if ( dictAlignRead.ContainsKey ( index) ) 
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    if ( dh.IsIncomplete ( otherSide ))
                        continue;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                    int error = Matching.MatchChildLeft ( strLeftOut, otherSideValid );
                    // accept only one error from the base
                    if ( error > 1 )
                        continue;

                    int rcIndex = dh.ReverseComplement ( index );
                    if ( readAlignedPool.ContainsKey ( rcIndex ) )
                    {
                        if ( count < readStr.Length )
                            return ChimericTraceResult.RCChimeric;
                        return ChimericTraceResult.Not;
                    }

                    ossOtherSide.InsertReadToSequenceLeft ( otherSide, count, rdCount );

                    dictAlignRead.Add ( index, count );
                }
            }

            if ( ossOtherSide.Length < readStr.Length + paras.indexLen*2 )
            {
                return ChimericTraceResult.Not;
            }

            string strOtherSide = ossOtherSide.Substring ( 
                                              0, ossOtherSide.Length - readStr.Length );

            OverlapString ossBack = new OverlapString ( strOtherSide );
            for ( int i = 1; i <= strOtherSide.Length; i++ )
            {
                string strBack = ossBack.Substring ( i );
                // The traceback stops once less than two k-mers remain.
                if ( strBack.Length < paras.indexLen * 2 )
                    break;
                string head = strBack.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, head );
                List<int> subfollows = dh.GetFollowersRight ( indexCode, strBack );
                if ( subfollows == null )
                    continue;
                int span = ( strBack.Length - paras.indexLen +1) / 2;		// half of the span flanking the readStr being tested
                // posSpan is the half of strBack right after its first k-mer.
                string posSpan = strBack.Substring( paras.indexLen, span );
                foreach ( int index in subfollows )
                {
                    string other = GetCachedReadStr ( index );
                    if ( other.Length < strBack.Length )
                        continue;

                    string otherHead = other.Substring ( paras.indexLen );
                    int error = Matching.MatchChildRight ( posSpan, otherHead );
                    // no more that 2 errors allowed
                    if ( error > 2 )
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    ossBack.InsertReadToSequenceRight ( other, i, rdCount );
                }
            }

            if ( ossBack.Length == strOtherSide.Length )        // not be able to traceback all region
                return ChimericTraceResult.Not;

            string readTrace = ossBack.ToString();

            bool bChimeric = BuildChimeraLeft ( dictAlignRead, readID, readStr, ossOtherSide.ToString(), readTrace );

            if ( bChimeric )
                return ChimericTraceResult.BiChimeric;

            return ChimericTraceResult.Not;
        }

        /// <summary>
        /// Left mirror of ChimeraCheckHangingRight. Any overlapping read already placed or found in
        /// this contig ends the check as Not. The traceback loop stops below one k-mer rather than
        /// two.
        /// </summary>
        public ChimericTraceResult ChimeraCheckHangingLeft ( int readID )
        {
            if ( dh.IsReadUsed ( readID ) )
            {
                if ( dh.IsReadChimeric ( readID ) )
                    return ChimericTraceResult.Existed;
                return ChimericTraceResult.Not;
            }

            int limit = dh.GetReadCount ( readID );
            string readStr = readCache.GetReadString ( readID );

            string tail;
            string rcZeroAdded;

            // eliminate simple repetitive
            int posShift = 0;
            do 
            {
                tail = readStr.Substring ( posShift++, paras.indexLen );
                rcZeroAdded = EbarUtility.ReverseComplement ( tail );
            } while ( posShift+paras.indexLen<18 && ( posShift+paras.indexLen < readStr.Length
                        && setIndexStringRC.Contains ( rcZeroAdded ) ) );

            if ( posShift + paras.indexLen >= 18 )
            {
                if (!dh.IsReadSeemChimeric(readID))
                    dh.SetReadSeemChimeric(readID);
                return ChimericTraceResult.RCChimeric;
            }

            OverlapString ossOtherSide = new OverlapString ( readStr, limit );

            Dictionary<int, int> dictAlignRead = new Dictionary<int, int> ();
            dictAlignRead.Add ( readID, 0 );
            int count = 0;
            while ( ossOtherSide.Length < readStr.Length * 2 )
            {
                count++;
                string posStr = ossOtherSide.Substring ( 0, ossOtherSide.Length - count );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( posStr.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, indexStr );
                List<int> subfollows = dh.GetFollowersLeft ( indexCode, posStr );
                if ( subfollows == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen );

                foreach ( int index in subfollows )
                {
                    if ( dictAlignRead.ContainsKey ( index) ) 
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    if ( dh.IsIncomplete ( otherSide ))
                        continue;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                    int error = Matching.MatchChildLeft ( strLeftOut, otherSideValid );
                    // accept only one error from the base
                    if ( error > 1 )
                        continue;

                    if ( readAlignedPool.ContainsKey ( index ) )			
                    {
                        return ChimericTraceResult.Not;
                    }
                    if ( readFoundPool.ContainsKey ( index ) )			
                    {
                        return ChimericTraceResult.Not;
                    }

                    int rcIndex = dh.ReverseComplement ( index );
                    if ( readAlignedPool.ContainsKey ( rcIndex ) )
                    {
                        if ( count < readStr.Length )
                            return ChimericTraceResult.RCChimeric;
                        return ChimericTraceResult.Not;
                    }

                    ossOtherSide.InsertReadToSequenceLeft ( otherSide, count, rdCount );

                    dictAlignRead.Add ( index, count );
                }
            }

            if ( ossOtherSide.Length < readStr.Length + paras.indexLen*2 )
            {
                return ChimericTraceResult.Not;
            }

            string strOtherSide = ossOtherSide.Substring ( 
                                              0, ossOtherSide.Length - readStr.Length );

            OverlapString ossBack = new OverlapString ( strOtherSide );
            for ( int i = 1; i <= strOtherSide.Length; i++ )
            {
                string strBack = ossBack.Substring ( i );
                if ( strBack.Length < paras.indexLen )
                    break;
                string head = strBack.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, head );
                List<int> subfollows = dh.GetFollowersRight ( indexCode, strBack );
                if ( subfollows == null )
                    continue;
                int span = ( strBack.Length - paras.indexLen +1) / 2;		// half of the span flanking the readStr being tested
                string posSpan = strBack.Substring( paras.indexLen, span );
                foreach ( int index in subfollows )
                {
                    string other = GetCachedReadStr ( index );
                    if ( other.Length < strBack.Length )
                        continue;

                    string otherHead = other.Substring ( paras.indexLen );
                    int error = Matching.MatchChildRight ( posSpan, otherHead );
                    // no more that 2 errors allowed
                    if ( error > 2 )
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    ossBack.InsertReadToSequenceRight ( other, i, rdCount );
                }
            }

            if ( ossBack.Length == strOtherSide.Length )        // not be able to traceback all region
                return ChimericTraceResult.Not;

            string readTrace = ossBack.ToString();

            bool bChimeric = BuildChimeraLeft ( dictAlignRead, readID, readStr, ossOtherSide.ToString(), readTrace );

            if ( bChimeric )
                return ChimericTraceResult.BiChimeric;

            return ChimericTraceResult.Not;
        }

        /// <summary>
        /// Compares the leftward extension and its traceback base by base from the left, skipping
        /// index 0. The first mismatch must lie at or beyond the extension's length minus the read
        /// length; an earlier mismatch falls in the added prefix and is ignored. At least indexLen
        /// / 2 mismatches are needed to call it chimeric. Then every stacked read whose stored
        /// range [pos, pos + length) strictly contains extLength - edgeMinus is flagged seemingly
        /// chimeric, and a ChimericPos is logged in the DataHouse.
        /// </summary>
        private bool BuildChimeraLeft ( Dictionary<int, int> dictAlignRead, int readID, string readStr,
                                                    string strAlignExt, string strAlignRet )
        {
            int countError = 0;
            int edgeMinus = 0;
            for ( int i=1; i < strAlignExt.Length && i < strAlignRet.Length; i++ )
            {
                if ( strAlignExt[i] != strAlignRet[i] )
                {
                    countError++;
                    if ( edgeMinus == 0 )
                    {
                        edgeMinus = i;
                        if ( edgeMinus < strAlignExt.Length - readStr.Length )            // low-end error. it is able to be ignored
                            return false;
                    }

                    // Counting stops once indexLen / 2 mismatches are found, which already decides
                    // the case.
                    if ( countError >= paras.indexLen/2 )
                        break;
                }
            }
            if ( countError < paras.indexLen/2 )
                return false;

            // used for filter positions.
            int posFilter = strAlignExt.Length - edgeMinus;
            foreach ( KeyValuePair<int,int> pair in dictAlignRead )
            {
                int readIndex = pair.Key;
                int pos = pair.Value;
                int length = readCache.GetRead ( readIndex ).Length;

                if ( pos < posFilter && pos + length > posFilter )        // not drop before adding the chimeric junction
                {
                    if ( !dh.IsReadSeemChimeric ( readIndex ) )
                        dh.SetReadSeemChimeric ( readIndex );
                }
            }

            // Logged offset: edgeMinus - extension length + read length.
            int aligon = edgeMinus - strAlignExt.Length + readStr.Length;
            dh.listChimericPos.Add ( new ChimericPos ( readID, aligon ) );
            dh.nLeftChimericTest++;
            return true;
        }

        public ChimericTraceResult ChimeraCheckTraceBackLeft ( int readID )
        {
            string readStr = GetCachedReadStr ( readID );

            return ChimeraCheckTraceBackLeft ( readID, readStr );
        }

        /// <summary>
        /// Right mirror of BuildChimeraLeft: the strings are compared from their right ends. The
        /// first mismatch, counted from the end, must be at least the extension length minus the
        /// read length away. Example: a 250-base extension and a 100-base read need edgeMinus of at
        /// least 150; edgeMinus 180 gives posFilter 70 and logged offset 250 - 180 - 100 = -30.
        /// </summary>
        private bool BuildChimeraRight ( Dictionary<int, int> dictAlignRead, int readID, string readStr,
                                                    string strAlignExt, string strAlignRet)
        {
            int countError = 0;
            int edgeMinus = 0;
            for ( int i=1; i < strAlignExt.Length && i < strAlignRet.Length; i++ )
            {
                if ( strAlignExt[strAlignExt.Length-1-i] != strAlignRet[strAlignRet.Length-1-i] )
                {
                    countError++;
                    if ( edgeMinus == 0 )
                    {
                        edgeMinus = i;
                        if ( edgeMinus < strAlignExt.Length - readStr.Length )            // high-end error. it is able to be ignored
                            return false;
                    }

                    if ( countError >= paras.indexLen/2 )
                        break;
                }
            }
            if ( countError < paras.indexLen/2 )
                return false;

            // used for filter positions.
            int posFilter = strAlignExt.Length - edgeMinus;
            foreach ( KeyValuePair<int,int> pair in dictAlignRead )
            {
                int readIndex = pair.Key;
                int pos = pair.Value;
                int length = readCache.GetRead ( readIndex ).Length;

                if ( pos < posFilter && pos + length > posFilter )        // not drop before adding the chimeric junction
                {
                    if ( !dh.IsReadSeemChimeric ( readIndex ) )
                        dh.SetReadSeemChimeric ( readIndex );
                }
            }

            int aligon = strAlignExt.Length - edgeMinus - readStr.Length;
            dh.listChimericPos.Add ( new ChimericPos ( readID, aligon ) );
            dh.nRightChimericTest++;
            return true;
        }

        /// <summary>
        /// Grows strSeg rightward with every overlapping read within tolerance, trying shifts from
        /// 0 up to nChimericSegLen - indexLen, and stops once the string reaches nChimericSegLen.
        /// </summary>
        private string EnlongateSeqRight(string strSeg)
        {
            OverlapString ossEx = new OverlapString ( strSeg );
            for ( int i = paras.nChimericSegLen - paras.indexLen, j = 0; j < i; j++ )
            {
                string posStr = ossEx.Substring ( j );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> subfollows = dh.GetFollowersRight ( indexCode, posStr );
                if ( subfollows == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );

                foreach ( int index in subfollows ) 
                {
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;

                    string otherSideValid = otherSide.Substring ( paras.indexLen );
                    int errors = Matching.ToleranceErrors ( strLeftOut.Length, otherSideValid.Length, paras.errorTol );
                    int error = Matching.MatchChildRight ( strLeftOut, otherSideValid );
                    if ( error > errors ) 
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    ossEx.InsertReadToSequenceRight ( otherSide, j, rdCount );
                }

                if ( ossEx.Length >= paras.nChimericSegLen )
                {
                    break;
                }
            }

            return ossEx.ToString();
        }

        /// <summary>
        /// Left mirror of EnlongateSeqRight, trimming shifts from the end and inserting reads
        /// leftward.
        /// </summary>
        private string EnlongateSeqLeft(string strSeg) 
        {
            OverlapString ossEx = new OverlapString ( strSeg );
            for ( int i = paras.nChimericSegLen - paras.indexLen, j = 0; j < i; j++ ) {
                string posStr = ossEx.Substring ( 0, ossEx.Length - j );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( posStr.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, indexStr );
                List<int> subfollows = dh.GetFollowersLeft ( indexCode, posStr );
                if ( subfollows == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen );

                foreach ( int index in subfollows ) {
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                    int errors = Matching.ToleranceErrors ( strLeftOut.Length, otherSideValid.Length, paras.errorTol );
                    int error = Matching.MatchChildLeft ( strLeftOut, otherSideValid );
                    if ( error > errors ) 
                        continue;

                    int rdCount = dh.GetReadCount ( index );
                    ossEx.InsertReadToSequenceLeft ( otherSide, j, rdCount );
                }

                if ( ossEx.Length >= paras.nChimericSegLen )
                {
                    break;
                }
            }

            return ossEx.ToString ();

        }

        /// <summary>
        /// Magnitude of a read ID, used in AddExpectation.
        /// </summary>
        private int abs(int id)
        {
            if ( id > 0 )
                return id;
            else
                return -id;
        }

        /// <summary>
        /// Left mirror of ChimeraCheckTraceBackRight_OLD20150116. It scans prefixes of the read,
        /// takes the first low-coverage read matching exactly at its last k-mer, extends it
        /// rightward, and compares that extension with the read's own trailing bases. Unlike the
        /// right version, it has no reverse-complement repeat walk on the follower.
        /// </summary>
        public ChimericTraceResult ChimeraCheckTraceBackLeft_OLD20150116( int readID, string readStr)
        {
            int limit = dh.GetReadCount ( readID );

            int edge = readStr.Length - paras.indexLen - paras.indexLen/2;
            for ( int k = edge; k >= 1; k-- )
            {
                string posStr = readStr.Substring ( 0, readStr.Length - k );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string tail = posStr.Substring ( posStr.Length - paras.indexLen );

                int indexCode = IntCoding.IndexStringToCode ( false, tail );
                List<int> subfollows = dh.GetFollowersLeft ( indexCode, posStr );
                if ( subfollows == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen );

                foreach ( int index in subfollows )
                {
                    int rdCount = dh.GetReadCount ( index );
                    if ( rdCount >= paras.lowCoverage )
                        continue;                       // low coverage only

                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;

                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                    int error = Matching.MatchChildLeft ( strLeftOut, otherSideValid );
                    if ( error > 0 ) 
                          continue;

                    if ( k <= 5 )
                        return ChimericTraceResult.Not;


                    // check if the result aims at a simple but weird repeat
                    OverlapString otherSideOss = new OverlapString ( otherSide, rdCount );
                    for ( int cr = 1; cr <= k; cr++ )
                    {
                        string strLeft = otherSideOss.Substring ( cr );
                        if ( strLeft.Length < paras.indexLen*2 )
                            break;

                        string tail3 = strLeft.Substring ( 0, paras.indexLen );

                        int indexCode2 = IntCoding.IndexStringToCode ( true, tail3 );
                        List<int> subfollows2 = dh.GetFollowersRight ( indexCode2, strLeft );
                        if ( subfollows2 == null ) {
                            continue;
                        }

                        string strLeft2;
                        if ( cr >= paras.indexLen*2 )
                            strLeft2 = strLeft.Substring ( paras.indexLen, paras.indexLen );
                        else
                            strLeft2 = strLeft.Substring ( paras.indexLen, paras.indexLen/2 );

                        foreach ( int index2 in subfollows2 ) {
                            string other = GetCachedReadStr ( index2 );
                            if ( other.Length < strLeft.Length )
                                continue;

                            string otherLeft = other.Substring ( paras.indexLen );
                            int error2 = Matching.MatchChildRight ( strLeft2, otherLeft );
                            if ( error2 > 2 )
                                continue;

                            int rdCount2 = dh.GetReadCount ( index2 );

                            otherSideOss.InsertReadToSequenceRight ( other, cr, rdCount2 );
                        }
                    }

                    if ( otherSideOss.Length <= otherSide.Length )
                        return ChimericTraceResult.Not;

                    string otherSideOssLeft = otherSideOss.Substring ( otherSide.Length );
                    // readOnOwn is the k - 1 read bases starting k from the end.
                    string readOnOwn = readStr.Substring ( readStr.Length - k, k-1 );

                    int read21Error = Matching.MatchChildRight ( otherSideOssLeft, readOnOwn );
                    if ( read21Error > 1 )
                    {
                        string otherSideOssRight = otherSideOss.Substring ( 0, otherSide.Length );
                        if ( otherSideOssRight != otherSide )
                        {
                            if (!dh.IsReadChimeric ( index ))
                                dh.SetReadChimeric ( index );
                            return ChimericTraceResult.Not;
                        }

                        if (!dh.IsReadChimeric ( readID ))
                            dh.SetReadChimeric ( readID );
                        return ChimericTraceResult.BiChimeric;
                    }
                    else
                    {
                        return ChimericTraceResult.Not;
                    }
                }
            }

            return ChimericTraceResult.Not;
        }

        /// <summary>
        /// Returns followers for the k-mer at a coordinate and caches them. A hit is decided by the
        /// index code alone; the lookahead string from the DataHouse is only computed on a miss.
        /// Because keys are contig coordinates, different calls reuse lists at the same position
        /// until a different k-mer appears there, which replaces the entry.
        /// </summary>
        private List<int> GetFollowersAndCachedRight ( int pos, int indexCode, string postfix )
        {
            if ( dictPosCodeRight.ContainsKey ( pos ) && dictPosCodeRight[pos] == indexCode )
            {
                return dictFollowListRight[pos];
            }

            if ( dictPosCodeRight.ContainsKey ( pos ) )
            {
                dictPosCodeRight[pos] = indexCode;
                dictFollowListRight.Remove ( pos );
            }
            else
            {
                dictPosCodeRight.Add ( pos, indexCode );
            }

            string look = dh.GetLookAheadStringRight ( postfix );
            int lookCode = 0;
            // No lookahead string means lookahead code 0 is passed to GetRightFollowers.
            if ( look != null )
                lookCode = IntCoding.IndexStringToCode ( true, look );
            List<int> follows = dh.GetRightFollowers ( indexCode, lookCode );
            dictFollowListRight.Add ( pos, follows );

            return follows;
        }

        /// <summary>
        /// Left counterpart of GetFollowersAndCachedRight with its own maps, keyed by the
        /// coordinate where the prefix ends.
        /// </summary>
        private List<int> GetFollowersAndCachedLeft ( int pos, int indexCode, string prefix )
        {
            if ( dictPosCodeLeft.ContainsKey ( pos ) && dictPosCodeLeft[pos] == indexCode )
            {
                return dictFollowListLeft[pos];
            }

            if ( dictPosCodeLeft.ContainsKey ( pos ) )
            {
                dictPosCodeLeft[pos] = indexCode;
                dictFollowListLeft.Remove ( pos );
            }
            else
            {
                dictPosCodeLeft.Add ( pos, indexCode );
            }

            string look = dh.GetLookAheadStringLeft ( prefix );
            int lookCode = 0;
            if ( look != null )
                lookCode = IntCoding.IndexStringToCode ( false, look );
            List<int> follows = dh.GetLeftFollowers ( indexCode, lookCode );
            dictFollowListLeft.Add ( pos, follows );

            return follows;
        }

        /// <summary>
        /// Uncached follower lookup with the same lookahead coding as the cached version.
        /// </summary>
        private List<int> GetFollowersRight( int indexCode, string postfix )
        {
            string look = dh.GetLookAheadStringRight ( postfix );
            int lookCode = 0;
            if ( look != null )
                lookCode = IntCoding.IndexStringToCode ( true, look );
            List<int> follows = dh.GetRightFollowers ( indexCode, lookCode );

            return follows;
        }

        private List<int> GetFollowersLeft( int indexCode, string prefix )
        {
            string look = dh.GetLookAheadStringLeft ( prefix );
            int lookCode = 0;
            if ( look != null )
                lookCode = IntCoding.IndexStringToCode ( false, look );
            List<int> follows = dh.GetLeftFollowers ( indexCode, lookCode );

            return follows;
        }

        /// <summary>
        /// Extends the right end through a repeat using only expected right mates at plausible
        /// spans. It collects their overhangs and, when several distinct ends appear, checks each
        /// with BranchExpandTestRight. It returns Stopped, Crossing (no agreed string, extendLen
        /// set), Enlongated with one string or Branching with several.
        /// </summary>
        public OpResultSet RepeatSensingRight()
        {
            OpResultSet opSet = new OpResultSet();
            string strLocalSeq = sequence.Substring ( shiftPosRight - endPosLeft );

            // How far the sequence already reaches past the end of the rightmost placed read; two
            // windows' worth or more stops the search.
            int rightmostEnd = readAlignedPool[rightmostID] + dh.readSet[rightmostID].Length;
            int shiftCap2 = endPosRight - rightmostEnd;
            if ( shiftCap2 >= strLocalSeq.Length*2 )
            {
                opSet.wayExpand = Ways.Stopped;
                return opSet;
            }
            int endOfTrial = strLocalSeq.Length - paras.indexLen;

            // A window shorter than a k-mer cannot be searched.
            if ( endOfTrial < 0 )
            {
                opSet.wayExpand = Ways.Stopped;
                return opSet;						// ring contig ends．
            }

            string radixStr = strLocalSeq.Substring ( endOfTrial );

            // Same repeat-bounded shift limit as ExtensionRight, but starting from the last
            // k-mer's start without the half-k-mer margin.
            int k = endOfTrial;
            int idx = strLocalSeq.IndexOf ( radixStr );
            while ( idx < endOfTrial ) 
            {
                if ( idx < k )
                    k = idx - 1;
                radixStr = strLocalSeq.Substring ( endOfTrial = endOfTrial - 1 );
                idx = strLocalSeq.IndexOf ( radixStr );
            }
            
            if ( k < 1 )
            {
                opSet.wayExpand = Ways.Stopped;
                return opSet;				// seq repeat itself from the left
            }

            int testCount = 0;
            int lastFoundPos = 0;
            OverlapString ossMore = new OverlapString ();
            int saveCount = 0;
            for ( int i = 1; i <= k; i++ )
            {
                int posE = shiftPosRight + i;
                string posStr = strLocalSeq.Substring ( i );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> followers = GetFollowersAndCachedRight ( posE, indexCode, posStr );
                if ( followers == null )
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );

                // Per-shift error bound: at most 2, tightened to the best match at this shift.
                int error = 2;
                bool bFound = false;

                foreach ( int index in followers ) 
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    // Only expected right mates are considered, and their span must pass
                    // ReasonablePairingRight.
                    if ( !dictForseeRight.ContainsKey ( index ) )
                        continue;
                    if (!ReasonablePairingRight ( index, posE )){
                        if (!setRidRight.Contains(index))
                            setRidRight.Add(index);
                        continue;
                    }
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( paras.indexLen );
                    int er = Matching.MatchChildRight ( strLeftOut, otherSideValid );
                    // Parsed as er > error or (er > 1 and rdCount >= 2): multi-copy reads get at
                    // most one mismatch.
                    if ( er > error || er > 1 && rdCount >= 2 )                        
                    {
                        if (!setRidRight.Contains(index))
                            setRidRight.Add(index);
                        continue;
                    }
                    bool bContinue = false;
                    // The chimera check runs only when no read was found at the previous shift. A
                    // flagged read is no longer expected, but its error still tightens the bound.
                    if ( lastFoundPos <= i - 2 )
                    {
                        ChimericTraceResult  r = ChimeraCheckTraceBackRight(index, otherSide);
                        if ( r != ChimericTraceResult.Not)
                        {
                            dictForseeRight.Remove(index);
                            bContinue = true;
                        }
                    }
                    error = er;

                    if ( bContinue )
                        continue;

                    // Overhang beyond the window end.
                    string otherSideTail = otherSideValid.Substring ( posStr.Length - paras.indexLen );
                    string otherSideString = EbarUtility.TrimEmptyRight ( otherSideTail );
                    if ( otherSideString.Length > 0 )
                    {
                        if ( saveCount == 0 || otherSideString.Length < saveCount )
                            saveCount = otherSideString.Length;
                        // testCount sums copy counts here, not shifts.
                        testCount += rdCount;
                        bFound = true;

                        ossMore.AddExtensionSequenceRightWeighted(otherSideString, rdCount, i, er );
                    }
                }

                // Parsed as (testCount > 5 and i >= indexLen) or i >= lastFoundPos + indexLen. The
                // search also ends after indexLen shifts without a hit, so with no hits it stops
                // at shift indexLen.
                if ( testCount > 5 && i >= paras.indexLen || i >= lastFoundPos + paras.indexLen )
                    break;
                if ( bFound )
                    lastFoundPos = i;
            }

            opSet.wayExpand = Ways.Crossing;
            opSet.extendLen = ossMore.Length;
            // Branches are evaluated once more than 3 copies voted or the collected string is at
            // least 5 bases.
            if ( testCount > 3 || ossMore.Length >= 5 )
            {
                List<string> brances = ossMore.DiscriminantEndsRight();
                opSet.listExtStr = new List<string>();
                if ( brances.Count >= 2 )
                {
                    string keepBranch = null;
                    for ( int rr = 0; rr < brances.Count; rr++ )
                    {
                        // Each branch must grow at least as far as the collected overhang (stamina
                        // = ossMore.Length) to survive.
                        string rt = BranchExpandTestRight ( brances[rr], ossMore.Length );
                        if ( rt != null && rt.Length >= 3 )
                        {
                            if ( keepBranch == null )
                            {
                                keepBranch = rt;
                                opSet.listExtStr.Add ( keepBranch );
                            }
                            else
                            {
                                // A later branch is kept only if it differs from the first kept
                                // one at index 1 or 2. Example: "ACGT" and "AGGT" differ at index
                                // 1, so both are kept.
                                if ( keepBranch[1] != rt[1] || keepBranch[2] != rt[2] )
                                    opSet.listExtStr.Add ( rt );
                            }
                        }
                    }
                }
                else
                {
                    // With fewer than two discriminated ends, they are used as they are, without
                    // the branch test.
                    opSet.listExtStr = brances;
                }

                if ( opSet.listExtStr.Count > 0 )
                {
                    if ( opSet.listExtStr.Count == 1 )
                        opSet.wayExpand = Ways.Enlongated;
                    else
                        opSet.wayExpand = Ways.Branching;
                }
            }


            return opSet;
        }

        /// <summary>
        /// Left mirror of RepeatSensingRight over the left window, using expected left mates and
        /// BranchExpandTestLeft. The shift limit is the window length minus idxLastBst, with no
        /// half-k-mer margin, and nothing runs when that is not positive.
        /// </summary>
        public OpResultSet RepeatSensingLeft()
        {
            OpResultSet opSet = new OpResultSet();
            string strLocalSeq = sequence.Substring ( 0, shiftPosLeft - endPosLeft );

            int leftmostPos = readAlignedPool[leftmostID];
            // How far the sequence already reaches before the start of the leftmost placed read.
            int shiftCap2 = leftmostPos - endPosLeft;

            if ( shiftCap2 >= strLocalSeq.Length*2 )
            {
                opSet.wayExpand = Ways.Stopped;
                return opSet;
            }


            int bstLen = paras.indexLen;
            int idxLastBst = bstLen;
            string strBst = strLocalSeq.Substring ( 0, bstLen );
            int idxBst = strLocalSeq.LastIndexOf ( strBst );
            while ( idxBst > 0 )
            {
                if ( idxBst + bstLen + 1 > idxLastBst )
                {
                    idxLastBst = idxBst + bstLen + 1;
                }
                strBst = strLocalSeq.Substring ( 0, bstLen = bstLen + 1 );
                idxBst = strLocalSeq.LastIndexOf ( strBst );
            }

            int shiftCap = strLocalSeq.Length - idxLastBst;

            int testCount = 0;
            int lastFoundPos = 0;
            OverlapString ossMore = new OverlapString ();
            int saveCount = 0;

            // reftering for repeated region -----------------------
            for ( int i = 1; i <= shiftCap; i++ )
            {
                string posStrE = strLocalSeq.Substring ( 0, strLocalSeq.Length - i );
                if ( posStrE.Length <= paras.indexLen )
                    break;
                string indexStrE = posStrE.Substring ( posStrE.Length - paras.indexLen );

                int indexCodeE = IntCoding.IndexStringToCode ( false, indexStrE );
 
                List<int> followers = GetFollowersAndCachedLeft ( shiftPosLeft - i, indexCodeE, posStrE );
                if ( followers == null )
                    continue;
                string strLeftOut = posStrE.Substring ( 0, posStrE.Length - paras.indexLen );

                int error = 2;
                bool bFound = false;
                foreach ( int index in followers ) 
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    if ( !dictForseeLeft.ContainsKey ( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string otherSide = readCache.GetReadString ( index );
                    int otherPos = shiftPosLeft - i - otherSide.Length;

                    // Here the pairing check runs before the length check, with the start
                    // coordinate of a read ending at shiftPosLeft - i.
                    if (!ReasonablePairingLeft ( index, otherPos )){
                        if (!setRidLeft.Contains(index))
                            setRidLeft.Add(index);
                        continue;
                    }

                    if ( otherSide.Length < posStrE.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );

                    int er = Matching.MatchChildLeft ( strLeftOut, otherSideValid );

                    if ( er > error || er > 1 && rdCount >= 2 )
                    {
                        if (!setRidLeft.Contains(index))
                            setRidLeft.Add(index);
                        continue;
                    }
                    bool bContinue = false;
                    if ( lastFoundPos <= i - 2 )
                    {
                        ChimericTraceResult  r = ChimeraCheckTraceBackLeft(index, otherSide);
                        if ( r != ChimericTraceResult.Not)
                        {
                            dictForseeLeft.Remove(index);
                            bContinue = true;
                        }
                    }

                    error = er;
                    if ( bContinue )
                        continue;

                    // Leading overhang: the read's bases before the window start.
                    string otherSideTail = otherSideValid.Substring ( 0,  otherSideValid.Length - strLeftOut.Length );
                    string otherSideString = EbarUtility.TrimEmptyLeft ( otherSideTail );
                    if ( otherSideString.Length > 0 )
                    {
                        // Here saveCount stores the shift i rather than an overhang length.
                        if ( saveCount == 0 || otherSideString.Length < saveCount )
                            saveCount = i;
                        testCount += rdCount;
                        bFound = true;
                        ossMore.AddExtensionSequenceLeftWeighted ( otherSideString, rdCount, i, er );
                    }
                }

                if ( testCount > 5 && i >= paras.indexLen || i >= lastFoundPos + paras.indexLen)
                    break;
                if ( bFound )
                    lastFoundPos = i;
            }

            opSet.wayExpand = Ways.Crossing;
            opSet.extendLen = ossMore.Length;
            if ( testCount > 3 || ossMore.Length >= 5 )
            {
                List<string> brances = ossMore.DiscriminantEndsLeft ();
                opSet.listExtStr = new List<string> ();
                if ( brances.Count >= 2 )
                {
                    string keepBranch = null;
                    for ( int rr = 0; rr < brances.Count; rr++ )
                    {
                        string rt = BranchExpandTestLeft ( brances[rr], ossMore.Length );
                        if ( rt != null && rt.Length >= 3 )
                        {
                            if ( keepBranch == null )
                            {
                                keepBranch = rt;
                                opSet.listExtStr.Add ( rt );
                            }
                            else
                            {
                                // Distinctness is tested on the second and third characters from
                                // the end, where left branches differ.
                                if ( keepBranch[keepBranch.Length-2] != rt[rt.Length-2] || keepBranch[keepBranch.Length-3] != rt[rt.Length-3] )
                                    opSet.listExtStr.Add ( rt );
                            }
                        }
                    }
                }
                else
                {
                    opSet.listExtStr = brances;
                }

                if ( opSet.listExtStr.Count > 0 )
                {
                    if ( opSet.listExtStr.Count == 1 )
                        opSet.wayExpand = Ways.Enlongated;
                    else
                        opSet.wayExpand = Ways.Branching;
                }
            }
            return opSet;
        }


        /// <summary>
        /// Examines the last extLength bases of readStr (the overhang) by trimming 1 to extLength -
        /// indexLen - 1 bases off its end. It returns false as soon as some read ending at such a
        /// point matches the rest with fewer mismatches than the tolerance, otherwise true. With a
        /// tolerance of 0 it always returns true.
        /// </summary>
        public bool MateSaveRight( int extLength, string readStr )
        {
            int terminal = extLength - paras.indexLen;							
            int saveStart = readStr.Length - extLength;
            for ( int i = 1; i < terminal; i++ )
            {
                string posStr = readStr.Substring ( saveStart, extLength-i );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( posStr.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, indexStr );
                List<int> followers = dh.GetFollowersLeft ( indexCode, posStr );
                if ( followers == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen );
                foreach ( int index in followers )
                {
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                    int errorCount = Matching.ToleranceErrors ( strLeftOut.Length, otherSideValid.Length, paras.errorTol );
                    int error = Matching.MatchChildLeft ( strLeftOut, otherSideValid );
                    if ( error < errorCount )
                        return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Left mirror of MateSaveRight over the first extLength bases of readStr, trimming from
        /// their start and using right followers.
        /// </summary>
        public bool MateSaveLeft( int extLength, string readStr )
        {
            int terminal = extLength - paras.indexLen;							
            for ( int i = 1; i < terminal; i++ )
            {
                string posStr = readStr.Substring ( i, extLength-i );
                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> followers = dh.GetFollowersRight ( indexCode, posStr );
                if ( followers == null ) 
                    continue;
                string strLeftOut = posStr.Substring ( paras.indexLen );
                foreach ( int index in followers )
                {
                    string otherSide = readCache.GetReadString ( index );
                    if ( otherSide.Length < posStr.Length )
                        continue;
                    string otherSideValid = otherSide.Substring ( paras.indexLen );
                    int errorCount = Matching.ToleranceErrors ( strLeftOut.Length, otherSideValid.Length, paras.errorTol );
                    int error = Matching.MatchChildRight ( strLeftOut, otherSideValid );
                    if ( error < errorCount )
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds leftward from mate read mateID until the extending read extID is stacked, or
        /// until the first 90 percent region of childStr (its length minus 10) appears in the head.
        /// The whole growth stays under paras.maxInsertLen, and each outer round must add bases. It
        /// returns the grown string, trimmed to start at childStr's match, or null.
        /// </summary>
        public String MateExtensionRight ( int extID, int extPos,
                                              int mateID, string childStr, int curFollowerCount )
        {
            string otherReal = readCache.GetReadString ( mateID );
            int count = dh.GetReadCount ( mateID );
            int slen = otherReal.Length;
            OverlapString ossOther = new OverlapString ( otherReal, count );

            // frequent progress is better than a single longtime collapse
            int lastLength = 0;
            string otherSide;
            // childOnly drops the last 10 bases of childStr; childStr must be at least 10 long.
            string childOnly = childStr.Substring ( 0, childStr.Length - 10 );
            while ( ossOther.Length > lastLength && ossOther.Length < paras.maxInsertLen )
            {
                lastLength = ossOther.Length;
                // otherSide is the first slen bases (the mate's length) of the growing string.
                otherSide = ossOther.HeadString ( slen );

                if ( ossOther.Length > childStr.Length )
                {
                    int match = otherSide.IndexOf ( childOnly );
                    if ( match >= 0 )
                    {
                        // If the match leaves less than a full child read to its right, the result
                        // is rejected.
                        if ( ossOther.Length - match < childStr.Length )
                            return null;

                        ossOther.RemoveHead ( match );
                        return ossOther.ToString ();
                    }
                }

                // Shifts j trim the head from its end; a read ending there is matched by its last
                // k-mer.
                for ( int i = otherSide.Length - paras.indexLen, j = 1; j <= i; j++ )
                {
                    int posE = ossOther.Length - slen + j;
                    string posStr = otherSide.Substring ( 0, otherSide.Length - j );
                    if ( posStr.Length <= paras.indexLen )
                        break;
                    string indexStr = posStr.Substring ( posStr.Length - paras.indexLen ); 
                    int indexCode = IntCoding.IndexStringToCode ( false, indexStr );
                    List<int> follows = dh.GetFollowersLeft ( indexCode, posStr );
                    if ( follows != null )
                    {
                        string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen );
                        int bstError = Matching.ToleranceErrors ( strLeftOut.Length, slen - paras.indexLen, paras.errorTol );
                        List<CachedRead> inspectList = new List<CachedRead> ();
                        foreach ( int index in follows )
                        {
                            if ( dh.IsReadChimeric ( index ) )
                                continue;
                            if ( readAlignedPool.ContainsKey ( index ) )
                                continue;
                            int rcIndex = dh.ReverseComplement ( index );
                            if ( readAlignedPool.ContainsKey ( rcIndex ) )
                                continue;
                            int rdCount = dh.GetReadCount ( index );
                            // Only reads with at most 5 copies are stacked.
                            if ( rdCount > 5 )
                                continue;
                            string otherSide2Real = readCache.GetReadString ( index );
                            if ( otherSide2Real.Length < posStr.Length )
                                continue;
                            string otherSide2 = otherSide2Real.Substring ( 0, otherSide2Real.Length - paras.indexLen );

                            int error = Matching.MatchChildLeft ( strLeftOut, otherSide2 );
                            // bstError tightens to the best match, and only reads at that best
                            // error are inserted below.
                            if ( error > bstError )
                                continue;
                            else
                                bstError = error;
                            
                            inspectList.Add ( new CachedRead (index, posE, j, rdCount, otherSide2Real, error) );
                        }

                        if ( inspectList.Count > 0 )
                        {
                            foreach ( CachedRead cr in inspectList )
                            {
                                if ( cr.error > bstError )
                                    continue;

                                ossOther.InsertReadToSequenceLeft ( cr.readStr, cr.position, cr.copies );
                                // Reaching the extending read completes the link, and the whole
                                // grown string is returned.
                                if ( cr.readID == extID )
                                {
                                    string result = ossOther.ToString ();
                                    return result;
                                }
                            }
                        }
                        // After the first shift that added bases, the outer loop restarts with the
                        // new head.
                        if ( ossOther.Length > lastLength )
                            break;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Right-growing mirror of MateExtensionRight. childOnly drops the first 10 bases of
        /// childStr, and a match trims the bases after childOnly's end. One difference: a candidate
        /// whose reverse complement is placed ends the whole search with null.
        /// </summary>
        public String MateExtensionLeft ( int extID, int extPos,
                                              int mateID, string childStr, int curFollowerCount )
        {
            string otherReal = readCache.GetReadString ( mateID );
            int count = dh.GetReadCount ( mateID );
            int slen = otherReal.Length;
            OverlapString ossOther = new OverlapString ( otherReal, count );          
            int lastLength = 0;

            string otherSide;
            string childOnly = childStr.Substring ( 10 );
            while ( ossOther.Length > lastLength && ossOther.Length < paras.maxInsertLen )
            {
                lastLength = ossOther.Length;
                otherSide = ossOther.TailString ( slen );

                if ( ossOther.Length > childStr.Length )
                {
                    int match = otherSide.IndexOf ( childOnly );            // important. substrings are not space-shifted
                    if ( match >= 0 )
                    {
                        if ( ossOther.Length - match < childStr.Length )
                            return null;

                        // Bases of the tail after the matched child portion, removed from the end.
                        int trimOther = otherSide.Length - match - childOnly.Length;
                        ossOther.RemoveTail ( trimOther );
                        return ossOther.ToString ();
                    } 
                }

                for ( int i = otherSide.Length - paras.indexLen, j = 1; j <= i; j++ )
                {
                    int posE = ossOther.Length - slen + j;
                    bool bAnySucceess = false;
                    string posStr = otherSide.Substring ( j );
                    if ( posStr.Length <= paras.indexLen )
                        break;
                    string indexStr = posStr.Substring ( 0, paras.indexLen ); 
                    int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                    List<int> follows = dh.GetFollowersRight ( indexCode, posStr );
                    if ( follows != null )
                    {
                        string strLeftOut = posStr.Substring ( paras.indexLen ); 
                        int bstError = Matching.ToleranceErrors ( strLeftOut.Length, slen - paras.indexLen, paras.errorTol );
                        List<CachedRead> inspectList = new List<CachedRead> ();
                        foreach ( int index in follows )
                        {
                            if (dh.IsReadChimeric (index))
                                continue;
                            if ( readAlignedPool.ContainsKey ( index ) )
                                continue;
                            int rcIndex = dh.ReverseComplement ( index );
                            if ( readAlignedPool.ContainsKey ( rcIndex ) )
                                return null;
                            int rdCount = dh.GetReadCount ( index );
                            if ( rdCount > 5 )
                                continue;
                            string otherSide2 = readCache.GetReadString ( index );
                            if ( otherSide2.Length < posStr.Length )
                                continue;
                            string strLeftIn = otherSide2.Substring ( paras.indexLen );
                            int error = Matching.MatchChildRight ( strLeftOut, strLeftIn );
                            if ( error > bstError )
                                continue;
                            else
                                bstError = error;

                            inspectList.Add ( new CachedRead (index, posE, j, rdCount, otherSide2, error ) );
                        }

                        if ( inspectList.Count > 0 )
                        {
                            foreach ( CachedRead cr in inspectList )
                            {
                                if ( cr.error > bstError )
                                    continue;

                                ossOther.InsertReadToSequenceRight ( cr.readStr, cr.position, cr.copies );
                                // bAnySucceess records whether this shift lengthened the string,
                                // so the outer loop restarts once it did.
                                if ( !bAnySucceess && ossOther.Length > lastLength )
                                    bAnySucceess = true;
                                if ( cr.readID == extID )
                                {
                                    string result = ossOther.ToString ();
                                    return result;
                                }
                            }
                        }
                        if ( bAnySucceess )
                            break;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Records a chimeric junction between readID1 and readID2 (0 means absent). If either read
        /// is already listed in dh.dictSeemChimeric, those reads are only marked chimeric.
        /// Otherwise a ChimericInfo is appended, both reads map to its index, and a joined segment
        /// is grown rightward then leftward from the first present read. Growth stops at any read
        /// already placed or found in this contig, and every stacked read is registered under the
        /// same index.
        /// </summary>
        private void BuildChimera ( int readID1, int readCount1, string readStr1, int readID2, int readCount2, string readStr2, int chimeraType ) {
            bool bSeemChimeric = false;
            if ( readID1 != 0 
                    && dh.dictSeemChimeric.ContainsKey(readID1))
            {
                bSeemChimeric = true;
                if ( !dh.IsReadChimeric ( readID1 ) )
                    dh.SetReadChimeric ( readID1 );
            }
            if ( readID2 != 0 
                    && dh.dictSeemChimeric.ContainsKey ( readID2 ) )
            {
                bSeemChimeric = true;
                if ( !dh.IsReadChimeric ( readID2 ) )
                    dh.SetReadChimeric ( readID2 );
            }
            if ( bSeemChimeric )
                return;

            ChimericInfo info = new ChimericInfo ( chimeraType );
            // The new info's index is its position in the list, taken before the Add.
            int chimericInfoIndex = dh.listChimericInfo.Count;
            dh.listChimericInfo.Add ( info );
            info.idLeftmost = readID1;
            info.idRightmost = readID2;
            if ( readID1 != 0
                    && !dh.dictSeemChimeric.ContainsKey ( readID1 ) )
            {
                dh.dictSeemChimeric.Add ( readID1, chimericInfoIndex );
            }
            if ( readID2 != 0 
                    && !dh.dictSeemChimeric.ContainsKey ( readID2 ) )
            {
                dh.dictSeemChimeric.Add ( readID2, chimericInfoIndex );
            }
            // The joined string starts from readStr1, or from readStr2 when readID1 is 0, and
            // minLen is that read's length.
            int minLen = 0;
            OverlapString ossJoined = null;
            if ( readID1 != 0 )
            {
                if ( !dh.IsReadChimeric ( readID1 ) )
                    dh.SetReadChimeric ( readID1 );
                minLen = readStr1.Length;
                ossJoined = new OverlapString ( readStr1, readCount1 );
            }
            else
            {
                info.idLeftmost = readID2;
            }
            if ( readID2 != 0 )
            {
                if ( !dh.IsReadChimeric ( readID2 ) )
                    dh.SetReadChimeric ( readID2 );
                if ( minLen == 0 )
                {
                    minLen = readStr2.Length;
                    ossJoined = new OverlapString ( readStr2, readCount2 );
                }
            }
            else
            {
                info.idRightmost = readID1;
            }

            bool bTerminate = false;
            int end = ossJoined.Length;
            string rightFront = ossJoined.TailString ( minLen );

            // Rightward growth tries shifts over the last minLen bases, up to minLen - 2 *
            // indexLen.
            int k = rightFront.Length - paras.indexLen * 2;
            for ( int i = 1; i <= k; i++ )
            {
                int pos = i;
                string posStr = rightFront.Substring ( i );

                if ( posStr.Length <= paras.indexLen )
                    break;
                string indexStr = posStr.Substring ( 0, paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( true, indexStr );
                List<int> follows = dh.GetFollowersRight ( indexCode, posStr );

                if ( follows != null )
                {
                    string strLeftOut = posStr.Substring ( paras.indexLen );
                    int error2 = Matching.ToleranceErrors ( strLeftOut.Length, minLen - paras.indexLen, paras.errorTol );
                    List<CachedRead> crList = new List<CachedRead> ();
                    foreach ( int index in follows )
                    {
                        string otherSide = readCache.GetReadString ( index );
                        int rdCount = dh.GetReadCount ( index );
                        if ( otherSide.Length < posStr.Length )
                            continue;
                        // readID2 is always listed with error 0; other followers must match within
                        // the tightening tolerance.
                        if ( index != readID2 )
                        {
                            string otherSide2 = otherSide.Substring ( paras.indexLen );
                            int error = Matching.MatchChildRight ( strLeftOut, otherSide2 );
                            if ( error > error2 )
                                continue;
                            else
                                error2 = error;
                            crList.Add ( new CachedRead (index, pos, i, rdCount, otherSide, error) );
                        }
                        else
                        {
                            crList.Add ( new CachedRead (index, pos, i, rdCount, otherSide, 0) );
                        }
                    }
                    if ( crList.Count > 0 )
                    {
                        foreach ( CachedRead cr in crList )
                        {
                            if ( cr.error > error2 )
                                continue;
                            // Reaching a read of this contig ends the rightward growth altogether.
                            if ( readAlignedPool.ContainsKey(cr.readID)
                                    || readFoundPool.ContainsKey(cr.readID))
                            {
                                bTerminate = true;
                                break;
                            }
                            if ( !dh.dictSeemChimeric.ContainsKey ( cr.readID ) )
                            {
                                dh.dictSeemChimeric.Add ( cr.readID, chimericInfoIndex );
                            }

                            ossJoined.InsertReadToSequenceRight ( cr.readStr, cr.position, cr.copies );

                            // idRightmost follows the read that last lengthened the joined string.
                            if ( ossJoined.Length > end )
                            {
                                end = ossJoined.Length;
                                info.idRightmost = cr.readID;
                            }
                        }
                    }
                    if ( bTerminate )
                        break;
                }
            }

            bTerminate = false;
            end = ossJoined.Length;
            string leftBack = ossJoined.HeadString ( minLen );
            k = leftBack.Length - paras.indexLen;
            // Leftward growth works over the first minLen bases; pos adds the length already
            // grown, count.
            int count = ossJoined.Length - minLen;
            for ( int i = 1; i <= k; i++ )
            {
                int pos = count + i;
                string posStr = leftBack.Substring ( 0, leftBack.Length - i );
                if ( posStr.Length <= paras.indexLen )
                    break;

                string indexStr = posStr.Substring ( posStr.Length - paras.indexLen );
                int indexCode = IntCoding.IndexStringToCode ( false, indexStr );
                List<int> follows = dh.GetFollowersLeft ( indexCode, posStr );

                if ( follows != null )
                {
                    string strLeftOut = posStr.Substring ( 0, posStr.Length - paras.indexLen );
                    int error2 = Matching.ToleranceErrors ( strLeftOut.Length, minLen - paras.indexLen, paras.errorTol );
                    List<CachedRead> crList = new List<CachedRead> ();
                    foreach ( int index in follows )
                    {
                        string otherSide = readCache.GetReadString ( index );
                        int rdCount = dh.GetReadCount ( index );
                        if ( otherSide.Length < posStr.Length )
                            continue;
                        if ( index != readID1 )
                        {
                            string otherSide2 = otherSide.Substring ( 0, otherSide.Length - paras.indexLen );
                            int error = Matching.MatchChildLeft ( strLeftOut, otherSide2 );
                            if ( error > error2 )
                                continue;
                            else
                                error2 = error;
                            crList.Add ( new CachedRead (index, pos, i, rdCount, otherSide, error) );
                        }
                        else
                        {
                            crList.Add ( new CachedRead (index, pos, i, rdCount, otherSide, 0) );
                        }
                    }
                    if ( crList.Count > 0 )
                    {
                        foreach ( CachedRead cr in crList )
                        {
                            if ( cr.error > error2 )
                                continue;
                            if ( readAlignedPool.ContainsKey ( cr.readID )
                                    || readFoundPool.ContainsKey ( cr.readID ))
                            {
                                bTerminate = true;
                                break;
                            }
                            if ( !dh.dictSeemChimeric.ContainsKey ( cr.readID ) )
                            {
                                dh.dictSeemChimeric.Add ( cr.readID, chimericInfoIndex );
                            }

                            ossJoined.InsertReadToSequenceLeft ( cr.readStr,  cr.position ,  cr.copies );
                            if ( ossJoined.Length > end )
                            {
                                end = ossJoined.Length;
                                info.idLeftmost = cr.readID;
                            }
                        }
                    }
                    if ( bTerminate )
                        break;
                }
            }

            // The finished joined string is stored on the info as its segment.
            info.strSegment = ossJoined.ToString();
        }

        /// <summary>
        /// Collects overhangs of expected, non-rejected, non-chimeric right mates across shifts 1
        /// to shiftEnd of testStrE and returns their consensus string. Each overhang includes the
        /// last matched base, so it overlaps the sequence by one base.
        /// </summary>
        private string EnsureExpansionRight( string testStrE, int shiftEnd )
        {

            OverlapString ossTest = new OverlapString ();
            for ( int i = 1; i <= shiftEnd; i++ )
            {
                string localSeqSegE = testStrE.Substring ( i );
                if ( localSeqSegE.Length <= paras.indexLen )
                    break;
                string indexStrE = localSeqSegE.Substring ( 0, paras.indexLen );
                int indexCodeE = IntCoding.IndexStringToCode ( true, indexStrE );
                List<int> folloE = dh.GetFollowersRight ( indexCodeE, localSeqSegE );
                if ( folloE == null ) 
                    continue;
                string leftOutE = localSeqSegE.Substring ( paras.indexLen );
                int errorCount = 2;
                foreach ( int index in folloE )
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    if ( !dictForseeRight.ContainsKey ( index ) )
                        continue;
                    if ( setRidRight.Contains ( index ) )
                        continue;
                    string shadowRealE = readCache.GetReadString ( index );
                    if ( shadowRealE.Length < localSeqSegE.Length )
                        continue;
                    // Quick filter: the read must carry the same base as the segment's last base
                    // at that index.
                    if ( localSeqSegE[localSeqSegE.Length - 1] != shadowRealE[localSeqSegE.Length - 1] )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string shadowE = shadowRealE.Substring ( paras.indexLen );
                    int error = Matching.MatchChildRight ( leftOutE, shadowE );

                    if ( error > errorCount )
                        continue;

                    // Multi-copy reads are limited to one mismatch, and every read must be no
                    // worse than the best so far (starting at 2).
                    if ( error > 1 && rdCount >= 2 )
                        continue;

                    errorCount = error;
                    string shadowOut = shadowRealE.Substring ( localSeqSegE.Length - 1 );       // just one for realignment
                    string shadowTrimmed = EbarUtility.TrimEmptyRight ( shadowOut );
                    if ( shadowTrimmed.Length > 0 )
                        ossTest.AddExtensionSequenceRight ( shadowTrimmed, rdCount );
                }
            }
            
            return ossTest.ToString ();
        }

        /// <summary>
        /// Left mirror of EnsureExpansionRight. Reads must end at the trimmed segment end, and
        /// their leading overhang plus one overlapping base is voted.
        /// </summary>
        private string EnsureExpansionLeft ( string testStrE, int shiftEnd )
        {

            OverlapString ossTest = new OverlapString ();
            for ( int i = 1; i <= shiftEnd; i++ )
            {
                string localSeqSegE = testStrE.Substring ( 0, testStrE.Length - i );
                if ( localSeqSegE.Length <= paras.indexLen )
                    break;
                string indexStrE = localSeqSegE.Substring ( localSeqSegE.Length - paras.indexLen );
                int indexCodeE = IntCoding.IndexStringToCode ( false, indexStrE );
                List<int> folloE = dh.GetFollowersLeft ( indexCodeE, localSeqSegE );
                if ( folloE == null ) 
                    continue;
                string leftOutE = localSeqSegE.Substring (  0, localSeqSegE.Length - paras.indexLen );
                int errorCount = 2;
                foreach ( int index in folloE )
                {
                    if ( dh.IsReadChimeric ( index ) )
                        continue;
                    if ( !dictForseeLeft.ContainsKey ( index ) )
                        continue;
                    if ( setRidLeft.Contains ( index ) )
                        continue;
                    int rdCount = dh.GetReadCount ( index );
                    string shadowRealE = readCache.GetReadString ( index );
                    if ( shadowRealE.Length < localSeqSegE.Length  )
                        continue;
                    // Quick filter: the segment's first base must match the read base at the same
                    // aligned position.
                    if ( localSeqSegE[0] != shadowRealE[shadowRealE.Length - localSeqSegE.Length] )
                        continue;
                    string shadowE = shadowRealE.Substring (  0, shadowRealE.Length - paras.indexLen );
                    int error = Matching.MatchChildLeft ( leftOutE, shadowE );

                    if ( error > errorCount )
                        continue;

                    if ( error > 1 && rdCount >= 2 )
                        continue;

                    errorCount = error;
                    string shadowOut = shadowE.Substring (  0, shadowE.Length - leftOutE.Length + 1 );       // just one for realignment
                    string shadowTrimmed = EbarUtility.TrimEmptyLeft ( shadowOut );
                    if ( shadowTrimmed.Length > 0 )
                        ossTest.AddExtensionSequenceLeft ( shadowTrimmed, rdCount );
                }
            }
            
            return ossTest.ToString ();
        }

        /// <summary>
        /// Copies growth state into a new contig that shares dh, paras, writer, the seed pair and
        /// the read cache. Dictionaries, sets and the found-pair list are new collections holding
        /// the same elements, and sizeCounter is cloned. The rejected and voted sets and the
        /// follower caches are not copied, so the clone starts with them empty; sequence and
        /// caption-like strings are shared values.
        /// </summary>
        public EbarContig Clone ()
        {
            EbarContig clone = new EbarContig ( dh, paras, writer, pairInfoSeed );
            clone.startID = startID;
            clone.groupID = groupID ;

            clone.sequence = sequence;
            clone.readFoundPool = new Dictionary<int,int>( readFoundPool );
            clone.readAlignedPool = new Dictionary<int,int>( readAlignedPool );
            clone.dictForseeRight = new Dictionary<int,int> ( dictForseeRight );
            clone.dictForseeLeft = new Dictionary<int,int> ( dictForseeLeft );

            clone.listFoundPairs = new List<ReadPairPosition>(listFoundPairs);
            clone.setFoundPairs = new HashSet<string> ( setFoundPairs );
            clone.sizeCounter = sizeCounter.Clone ();
            clone.setIndexString = new HashSet<string> ( setIndexString );
            clone.setIndexStringRC = new HashSet<string> ( setIndexStringRC );

            clone.readCache = this.readCache;
            clone.shiftPosLeft = this.shiftPosLeft;
            clone.shiftPosRight = this.shiftPosRight;
            clone.endPosLeft = this.endPosLeft;
            clone.endPosRight = this.endPosRight;
            clone.leftmostID = this.leftmostID;
            clone.rightmostID = this.rightmostID;
            clone.minInsertOrg = this.minInsertOrg;
            clone.seedCount = this.seedCount;
            clone.chimericPosLeft = this.chimericPosLeft;
            clone.chimericPosRight = this.chimericPosRight;

            return clone;
        }

        /// <summary>
        /// Trims the sequence to the span of the leftmost and rightmost reads, then strips leading
        /// and trailing k-mers whose reverse complement was recorded in this contig. If either cut
        /// removes part of a seed read, that seed read is marked chimeric and false returned; true
        /// means both seeds still fit.
        /// </summary>
        public bool SafeTrim ()
        {
            int left = readAlignedPool[leftmostID];
            int right = readAlignedPool[rightmostID] + dh.readSet[rightmostID].Length;
            int center = right - left;
            // Cut to [leftmost start, rightmost end) only when that span is shorter than the
            // sequence.
            if ( center < sequence.Length )
            {
                sequence = sequence.Substring ( left - endPosLeft, center );
                endPosLeft = left;
                endPosRight = endPosLeft + sequence.Length;
            }

            int edge =0;
            // Counts leading k-mers whose reverse complement was recorded. Example: k-mers at 0, 1
            // and 2 match and 3 does not, so edge = 3 and 3 + indexLen bases are dropped, which
            // removes those k-mers entirely.
            for ( int i=0; i< sequence.Length - paras.indexLen; i++)
            {
                string headElemnent = sequence.Substring(i, paras.indexLen);
                if (!setIndexStringRC.Contains(headElemnent))
                    break;
                edge = i+1;
            }
            if ( edge > 0)
            {
                int offset = edge + paras.indexLen;
                sequence = sequence.Substring ( offset);
                endPosLeft += offset;
            }
            // A seed read that now starts before the sequence start means the trim cut into it.
            if ( endPosLeft > readAlignedPool[pairInfoSeed.readID2] ) 
            {
                if ( !dh.IsReadChimeric ( pairInfoSeed.readID2 ) )
                    dh.SetReadChimeric ( pairInfoSeed.readID2 );
                return false;
            }
            if ( endPosLeft > readAlignedPool[pairInfoSeed.readID1] ) 
            {
                if ( !dh.IsReadChimeric ( pairInfoSeed.readID1 ) )
                    dh.SetReadChimeric ( pairInfoSeed.readID1 );
                return false;
            }

            int edge2 = sequence.Length - paras.indexLen;
            // Walks k-mers back from the end while they match. Example with a 100-base sequence
            // and indexLen 20: matches at 80 and 79 give edge2 = 78, so only the first 78 bases
            // are kept.
            for (int i=sequence.Length - paras.indexLen; i>=0; i--)
            {
                string trailElemnent = sequence.Substring(i, paras.indexLen);
                if (!setIndexStringRC.Contains(trailElemnent))
                    break;
                edge2 = i-1;
            }

            if ( edge2 < sequence.Length - paras.indexLen)
            {
                sequence = sequence.Substring ( 0, edge2 );
                endPosRight = endPosLeft + sequence.Length;
            }


            // A seed read whose end lies past the new right end was cut, so it is marked chimeric.
            if ( endPosRight < readAlignedPool[pairInfoSeed.readID1]+ dh.readSet[pairInfoSeed.readID1].Length ) 
            {
                if ( !dh.IsReadChimeric ( pairInfoSeed.readID1 ) )
                    dh.SetReadChimeric ( pairInfoSeed.readID1 );
                return false;
            }
            if ( endPosRight < readAlignedPool[pairInfoSeed.readID2]+ dh.readSet[pairInfoSeed.readID2].Length ) 
            {
                if ( !dh.IsReadChimeric ( pairInfoSeed.readID2 ) )
                    dh.SetReadChimeric ( pairInfoSeed.readID2 );
                return false;
            }
            return true;
        }
        /// <summary>
        /// Cuts the sequence to the leftmost-to-rightmost read span, narrowed further by
        /// chimericPosLeft/Right when they are non-zero and inside that span. Coordinates follow
        /// the cut.
        /// </summary>
        public void SafeTrimOb ()
        {
            int left = readAlignedPool[leftmostID];
            int right = readAlignedPool[rightmostID] + readCache.GetReadString(rightmostID).Length;
            if ( chimericPosLeft != 0 && chimericPosLeft > left)
            {
                left = chimericPosLeft;
            }
            if ( chimericPosRight != 0 && chimericPosRight < right)
            {
                right = chimericPosRight;
            }
            if ( left > endPosLeft ) 
            {
                int del = left - endPosLeft;
                sequence = sequence.Substring ( del );
                endPosLeft = left;
            }
            if ( right < endPosRight )
            {
                int del2 = endPosRight - right;
                sequence = sequence.Substring ( 0, sequence.Length - del2 );
                endPosRight = right;
            }
        }

        /// <summary>
        /// Finalizes the contig. Pairs lying wholly inside the sequence are marked used, the
        /// sequence is cut to the outermost such pair, and leftover expected mates are marked used
        /// unless the hanging chimera check finds them BiChimeric. Returns false, with no trimming
        /// or mate marking, when no pair sets both bounds.
        /// </summary>
        public bool FinallyAlignPairs ()
        {
            // Both IDs reset to 0 and are refilled from qualifying pairs.
            rightmostID = leftmostID = 0;
            int left = 0;
            int right = 0;
            foreach ( ReadPairPosition r in listFoundPairs )
            {
                string strRead1 = readCache.GetReadString(r.readID1 );
                if (r.position1 >= endPosLeft && r.position1+strRead1.Length <= endPosRight )
                {
                    string strRead2 = readCache.GetReadString(r.readID2);
                    if ( r.position2 >= endPosLeft && r.position2+strRead2.Length <= endPosRight ) 
                    {
                        dh.UsePair ( r.readID1, r.readID2 );
                        // left and right start at 0, so only pairs starting at a negative
                        // coordinate can set left and only pairs ending past 0 can set right.
                        if ( r.position1 < left ) 
                        {
                            left = r.position1;
                            leftmostID = r.readID1;
                        } 
                        if ( r.position2 + strRead2.Length > right ) 
                        {
                            right = r.position2 + strRead2.Length;
                            rightmostID = r.readID2;
                        }
                    }
                }
            }

            if ( left == 0 || right == 0 )
            {
                return false;
            }

            // Cut to [left, right), keeping coordinates consistent.
            if ( endPosLeft < left ) 
            {
                int del = left - endPosLeft;
                sequence = sequence.Substring ( del );
                endPosLeft = left;
            }
            if ( endPosRight > right )
            {
                int del2 = endPosRight - right;
                sequence = sequence.Substring ( 0, sequence.Length - del2 );
                endPosRight = right;
            }

            #region unused pairs to the right
            // Expected right mates that were never placed or found: reads not flagged seemingly
            // chimeric get the hanging check and are marked used unless it returns BiChimeric;
            // flagged reads are marked used directly.
            foreach ( KeyValuePair<int, int> pair in dictForseeRight )
            {
                int forsee = pair.Key;
                if ( readAlignedPool.ContainsKey ( forsee ) )
                    continue;
                if ( readFoundPool.ContainsKey ( forsee ) )
                    continue;
                {
                    if ( !dh.IsReadUsed ( forsee ) )
                    {
                        if ( !dh.IsReadSeemChimeric ( forsee ) )
                        {
                            ChimericTraceResult chi = ChimeraCheckHangingRight ( forsee );
                            if ( chi != ChimericTraceResult.BiChimeric )
                            {
                                dh.SetReadUsed ( forsee );
                            }
                        }
                        else
                        {
                            dh.SetReadUsed ( forsee );
                        }
                    }

                }
            }
            #endregion

            #region unused pairs to the left
            // Same handling for expected left mates, with the left hanging check.
            foreach ( KeyValuePair<int, int> pair in dictForseeLeft )
            {
                int forsee = pair.Key;
                if ( readAlignedPool.ContainsKey ( forsee ) )     
                    continue;
                if ( readFoundPool.ContainsKey ( forsee ) )  
                    continue;
                if ( dh.IsReadUsed ( forsee ) )
                    continue;
                if ( !dh.IsReadSeemChimeric ( forsee ) )
                {
                    ChimericTraceResult chi =ChimeraCheckHangingLeft ( forsee );
                    if (  chi != ChimericTraceResult.BiChimeric )
                    {
                        dh.SetReadUsed ( forsee );
                    }
                }
                else
                {
                    dh.SetReadUsed ( forsee );
                }
            }

            #endregion

            return true;
        }

        /// <summary>
        /// Sum of copy counts over found pairs (the seed pair included).
        /// </summary>
        public int CountReads()
        {
            int result = 0;
            foreach ( ReadPairPosition r in listFoundPairs )
            {
                result += r.copies;
            }

            return result;
        }

        public int Length
        {
            get
            {
                return sequence.Length;
            }
        }

        public override string ToString()
        {

            return sequence;
        }

        public string OutputString ()
        {
            return sequence;
        }

        public string ToContigString ()
        {
            return sequence;
        }

        /// <summary>
        /// Same sum as CountReads.
        /// </summary>
        public int CountFoundPairs ()
        {
            int result = 0;
            foreach ( ReadPairPosition r in listFoundPairs )
            {
                result += r.copies;
            }

            return result;
        }

        /// <summary>
        /// Records a k-mer and its reverse complement once; a repeat call with a known k-mer does
        /// nothing.
        /// </summary>
        private void SetIndexStr ( string indexStr )
        {
            if ( setIndexString.Contains ( indexStr ) ) {
                return;
            }

            string rc = EbarUtility.ReverseComplement ( indexStr );
            setIndexString.Add ( indexStr );
            setIndexStringRC.Add ( rc );
        }

        /// <summary>
        /// True when the right end lies more than two read lengths past the rightmost read's start.
        /// Example: end 500, rightmost read at 250 with length 100 gives 250 &gt; 200, so true.
        /// </summary>
        public bool FictionalExtendRight()
        {
            if ( endPosRight - readAlignedPool[rightmostID] > dh.GetReadLength ( rightmostID ) * 2 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the leftmost read starts more than two of its lengths after the left end.
        /// </summary>
        public bool FictionalExtendLeft()
        {
            if ( readAlignedPool[leftmostID] - endPosLeft > dh.GetReadLength ( leftmostID ) * 2 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds an ordered pair key: positive IDs get "P", others "M" with the magnitude, so (5,
        /// -7) gives "P5M7" and (-7, 5) gives "M7P5". Callers pass the left read first so each
        /// placed pair has one tag.
        /// </summary>
        public string ReadPairToTag(int readID1, int readID2)
        {
            string str1;
            string str2;
            if ( readID1 > 0 )
            {
                str1 = String.Format ( "P{0}", readID1 );
            } 
            else
            {
                str1 = String.Format ( "M{0}", -readID1 );
            }

            if ( readID2 > 0 )
            {
                str2 = String.Format ( "P{0}", readID2 );
            } 
            else
            {
                str2 = String.Format ( "M{0}", -readID2 );
            }

            return str1 + str2;
        }
    }
}
