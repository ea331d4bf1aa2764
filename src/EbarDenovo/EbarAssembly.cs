/*
 * Assembles contigs and detects chimeric reads against one DataHouse, reading and changing its
 * seed queue, read-usage and chimeric flags and contig-string set. SequentialRun takes a usable
 * seed pair (GetFirstPair) and joins its two reads through a follower read found from both sides
 * (WithinInsert). AcrossInsert then extends the result past the insert, clones it at branches and
 * queues finished contigs for OutputContig to filter and write. Seeds are checked against the
 * usage flags only when dequeued, so flags set while earlier contigs are built or output decide
 * which later seeds run. The chimera checks grow a read's neighbourhood one way, trace back the
 * other way and flag the reads that span the disagreement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardaNix.GSLib;

namespace GardaNix.EbarDenovo
{
    #region EbarAssembly Class
    class EbarAssembly
    {
        #region Fields
        private DataHouse dh;
        private EbarParas paras;
        private EbarWriter writer;
        private EbarStatistics statistics;
        /// <summary>
        /// Progress bookkeeping. nextMileStone starts one divider below the seed count and is
        /// lowered by progressDivider in OutputContig. curRemainCount is the seed-queue size just
        /// before the latest dequeue.
        /// </summary>
        private int nextMileStone;
        private int curRemainCount;
        /// <summary>
        /// Overwritten by the constructor from the seed count; the 10000 defaults apply only until
        /// then.
        /// </summary>
        private int progressRange = 10000;
        private int progressDivider = 10000;
        /// <summary>
        /// Copied from paras.indexLen by PassParameters. The assembly and chimera methods in this
        /// class read paras.indexLen directly, so changing this field alone changes nothing they
        /// compute.
        /// </summary>
        private int indexLen = 12;
        /// <summary>
        /// Replaced with an empty queue by PassParameters. SequentialRun keeps looping while it
        /// holds anything, even after the seed queue is empty.
        /// </summary>
        private Queue<EbarContig> queueInitContig = new Queue<EbarContig>();
        /// <summary>
        /// Filled by AcrossInsertOne with finished, still-valid contigs and drained by
        /// SequentialRun right after each AcrossInsert call. Contigs from one seed are therefore
        /// output before the next seed is taken.
        /// </summary>
        private Queue<EbarContig> queueOutContig = new Queue<EbarContig>();
        /// <summary>
        /// rlc orders read alignments and rpc orders pair positions before the ACE and coverage
        /// output in OutputAlignment.
        /// </summary>
        private ReadLocationComparer rlc = new ReadLocationComparer();
        private PairedAceReadComparer parComparer = new PairedAceReadComparer();
        private ReadPairCenterComparer rpc = new ReadPairCenterComparer();
        private OverlapStringComparer osComparer = new OverlapStringComparer();
        /// <summary>
        /// Seed-contig strings already produced by WithinInsert. A seed whose joined string is
        /// already here yields null, so an identical inner sequence is extended only once per run.
        /// </summary>
        private HashSet<string> setInitSeg = new HashSet<string>();
        #endregion

        #region Constructors
        /// <summary>
        /// Parameters are passed first; then progress is scaled to the seed count at this moment.
        /// With 5000 seeds, progressDivider = 5000/100 + 1 = 51 and nextMileStone = 4949. Seeds
        /// queued later do not change these values.
        /// </summary>
        public EbarAssembly(DataHouse dh, EbarParas paras,
            EbarWriter writer,EbarStatistics statistics)
        {
            this.dh = dh;
            this.paras = paras;
            this.writer = writer;
            this.statistics = statistics;
            PassParameters();
            progressRange = dh.seedQueue.Count;
            progressDivider = progressRange / 100 + 1;
            nextMileStone = progressRange - progressDivider;
        }

        /// <summary>
        /// Each call resets queueInitContig to empty, dropping anything already queued in it.
        /// </summary>
        public void PassParameters()
        {
            indexLen = paras.indexLen;
            queueInitContig = new Queue<EbarContig>();
        }
        #endregion


        #region Run EBAR Methods
        /// <summary>
        /// Runs the whole seed loop on the calling thread. The chimera checks and usage counts are
        /// separate public calls.
        /// </summary>
        public void RunAssembly()
        {
            this.SequentialRun();
        }
        
        /// <summary>
        /// Magnitude of a read ID. int.MinValue has no positive counterpart and comes back
        /// unchanged in unchecked arithmetic.
        /// </summary>
        private int abs(int id)
        {
            return id > 0 ? id : -id;
        }


        /// <summary>
        /// Each pass consumes seeds until one passes GetFirstPair's filter, runs both assembly
        /// phases for it, and outputs whatever contigs result before taking the next seed. A seed
        /// for which WithinInsert returns null just moves the loop on. When GetFirstPair exhausts
        /// the queue it returns null, and the loop ends once queueInitContig is empty too.
        /// </summary>
        public void SequentialRun()
        {
            do
            {
                PairInfo firstPair = this.GetFirstPair();
                if (firstPair != null)
                {
                    EbarContig contig = this.WithinInsert(firstPair);
                    if (contig != null)
                    {
                        this.AcrossInsert(contig);
                        // Drained here, so every contig built from this seed is filtered and
                        // written before GetFirstPair checks the next seed's usage flags.
                        while (queueOutContig.Count > 0)
                        {
                            EbarContig outContig = queueOutContig.Dequeue();
                            OutputContig(outContig);
                        }
                    }
                }
            }
            while ((dh.seedQueue.Count > 0) || (queueInitContig.Count > 0));
        }

        /// <summary>
        /// Dequeues until it finds a pair where neither read is flagged by IsReadSeemChimeric,
        /// IsIncomplete or IsReadUsed. Every rejected pair, and every null entry, is dropped from
        /// the queue for good. curRemainCount is taken before each dequeue, so it counts the
        /// returned pair too. Returns null when the queue runs out.
        /// </summary>
        private PairInfo GetFirstPair()
        {
            PairInfo firstPair = null;
            while (dh.seedQueue.Count > 0)
            {
                curRemainCount = dh.seedQueue.Count;
                PairInfo pair = dh.seedQueue.Dequeue();
                if ((pair != null) &&
                    (!dh.IsReadSeemChimeric(pair.readID1)) &&
                    (!dh.IsReadSeemChimeric(pair.readID2)) &&
                    (!dh.IsIncomplete(pair.readID1)) &&
                    (!dh.IsIncomplete(pair.readID2)) &&
                    (!dh.IsReadUsed(pair.readID1)) &&
                    (!dh.IsReadUsed(pair.readID2)))
                {
                    firstPair = pair;
                    break;
                }
            }
            return firstPair;
        }


        /// <summary>
        /// Joins the seed's two reads. strHeadContig starts as read1 and grows rightward;
        /// strTailContig starts as read2 and grows leftward. Each round does one right step and
        /// then one left step. A step scans positions along its end, looks up follower reads
        /// sharing the index k-mer there, and either extends by the followers' consensus overhang
        /// or finds a connector read already placed by the other walk. A connector yields a new
        /// EbarContig. Null comes back when both sides stall, when an accepted follower is chimeric
        /// or used, or when the joined string was produced before.
        /// </summary>
        private EbarContig WithinInsert(PairInfo pairInfo)
        {
            ReadCache cache = new ReadCache(dh.readSet);

            Dictionary<int, int> dictPairsRight = new Dictionary<int, int>();
            Dictionary<int, int> dictPairsLeft = new Dictionary<int, int>();

            // Last scanned position on each side. The next round resumes one past it instead of
            // rescanning, and because the string has grown, the scan limit grows with it.
            int rightShift = 0;
            int leftShift = 0;

            // Read ID placed by both the right and the left walk; 0 means none yet. The loop runs
            // until one is found or a return ends it.
            int connectID = 0;

            string strHeadContig = cache.GetReadString(pairInfo.readID1);
            string strTailContig = cache.GetReadString(pairInfo.readID2);

            // Starting Assembly ...
            bool bAssemblyRight = true;
            // A side's flag is cleared at the start of its step and set again only if that step
            // extended the string or found a connector. A side whose step finds nothing is never
            // run again in this call.
            bool bAssemblyLeft = true;

            while(connectID==0)
            {
                // Stop Condition
                if (!bAssemblyRight && !bAssemblyLeft)
                {
                    // The pair is reported as unconnected only when neither walk accepted a single
                    // follower. Walks that found followers but never met return null without a
                    // report.
                    if (dictPairsRight.Count == 0 && dictPairsLeft.Count == 0)
                    {
                        writer.WriteUnconnected(
                            pairInfo.readID1, pairInfo.readID2,
                            strHeadContig, strTailContig);
                    }
                    return null;
                }

                // Run right side
                if (bAssemblyRight)
                {
                    bAssemblyRight = false;
                    // The scan stops before fewer than indexLen + 1 bases remain past shift. For a
                    // 100-base head and indexLen 12, shift runs up to 87, which leaves a 13-base
                    // suffix.
                    int lenright = strHeadContig.Length - paras.indexLen;
                    int shift = rightShift + 1;
                    for (; shift < lenright; shift++)
                    {
                        string strContig = strHeadContig.Substring(shift);
                        if (strContig.Length <= paras.indexLen)
                        {
                            break;
                        }

                        // The first indexLen bases of the suffix form the index k-mer. The
                        // look-ahead bases from GetLookAheadStringRight, coded the same way (or -1
                        // when there are none), narrow the follower lookup.
                        string indexStr = strContig.Substring(0, paras.indexLen);
                        int indexCode = IntCoding.IndexStringToCode(true, indexStr);

                        string nucleotideNext = dh.GetLookAheadStringRight(strContig);

                        int nucleotideNextCode = -1;
                        if (nucleotideNext != null)
                        {
                            nucleotideNextCode = IntCoding.IndexStringToCode(true, nucleotideNext);
                        }

                        List<int> readIDs = dh.GetRightFollowers(indexCode, nucleotideNextCode);
                        if (readIDs != null)
                        {
                            // remove the prefix indexLen nucleotides
                            string strSubContig = strContig.Substring(paras.indexLen);

                            // Tolerance for this position. It starts at 3 mismatches and tightens
                            // to each accepted read's count, so once a read matches with 1
                            // mismatch, later reads with 2 or 3 are skipped. Reads accepted
                            // earlier with more mismatches stay in dictChildAlign but are filtered
                            // out again when the consensus is built.
                            int bestMatchError = 3;
                            Dictionary<int, CachedRead> dictChildAlign = new Dictionary<int, CachedRead>();

                            foreach (int readID in readIDs)
                            {
                                // Skips reads already placed on this walk. This check also keeps
                                // the dictPairsRight.Add below from meeting a key that is already
                                // present, even if readIDs repeats an ID.
                                if (dictPairsRight.ContainsKey(readID)) continue;
                                string readStr = cache.GetReadString(readID);
                                // Only reads at least as long as the remaining suffix qualify. The
                                // part of the read past the suffix is the candidate extension, and
                                // a read whose overhang fails EbarUtility.NoUnknownNucleotide is
                                // skipped.
                                if (readStr.Length >= strContig.Length)
                                {
                                    bool bNoAmbg = EbarUtility.NoUnknownNucleotide(readStr, strContig.Length, readStr.Length); ;
                                    if (!bNoAmbg)
                                    {
                                        continue;
                                    }
                                    // The read without its index k-mer is compared against the
                                    // suffix without the same k-mer; Matching.MatchChildRight
                                    // returns the mismatch count.
                                    string strSubRead = readStr.Substring(paras.indexLen);

                                    int readCount = dh.GetReadCount(readID);

                                    int mismatchCnt = Matching.MatchChildRight(strSubContig, strSubRead);
                                    if (mismatchCnt > bestMatchError)
                                    {
                                        continue;
                                    }

                                    // Acceptance rule: a multi-copy read is taken only on an exact
                                    // match, a single-copy read up to the current tolerance. An
                                    // accepted chimeric read aborts the whole seed. So does an
                                    // accepted read with at most 1 mismatch that is already a
                                    // contig-group seed or already used. Single-copy reads with 2
                                    // or 3 mismatches skip that used check.
                                    if ((readCount <= 1) || (mismatchCnt <= 0))//single copy read or exact match
                                    {
                                        if ((dh.IsReadChimeric(readID)))
                                        {
                                            return null;
                                        }

                                        if (mismatchCnt <= 1)
                                        {
                                            if ((dh.dictSeedToContigGroup.ContainsKey(readID)) ||
                                                (dh.IsReadUsed(readID)))
                                            {
                                                return null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                    // Records where this read was found. The shift is used later
                                    // to cut strHeadContig when the joined string is built.
                                    dictPairsRight.Add(readID, shift);
                                    // A read seen from both walks connects head and tail. If
                                    // several connect, the one with the larger read count is kept:
                                    // a connector with count 4 is replaced by one with count 9,
                                    // but not by another with count 4.
                                    if (dictPairsLeft.ContainsKey(readID))
                                    {
                                        if (connectID != 0)
                                        {
                                            if (dh.GetReadCount(connectID) < dh.GetReadCount(readID))
                                            {
                                                connectID = readID;
                                            }
                                        }
                                        else
                                        {
                                            connectID = readID;
                                        }
                                    }
                                    
                                    bestMatchError = mismatchCnt;
                                    dictChildAlign.Add(readID, new CachedRead(readID,shift,shift,readCount,readStr,mismatchCnt));

                                } // endif (readStr.Length >= strContig.Length)
                        
                            }

                            // A connector ends the right scan. The flag is set so the break below
                            // fires, and the join is built after the for loop.
                            if (connectID != 0)// stop right extension
                            {
                                bAssemblyRight = true;
                            }
                            else // extend right branch
                            {
                                // Without a connector, the overhangs of the best-matching reads
                                // past the suffix are merged by OverlapString into a copy-weighted
                                // consensus, which is appended to the head.
                                OverlapString aliHead = null;
                                if (dictChildAlign.Count > 0)
                                {
                                    aliHead = new OverlapString();
                                    foreach (CachedRead cHead in dictChildAlign.Values)
                                    {
                                        if (cHead.error <= bestMatchError && cHead.readStr.Length >= strContig.Length )
                                        {
                                            string strAdd = cHead.readStr.Substring(strContig.Length);
                                            aliHead.AddExtensionSequenceRight(strAdd, cHead.copies);
                                        }
                                    }
                                    // An extension ends this step so the left side gets its turn;
                                    // the next right step resumes after rightShift. If no position
                                    // yields an extension, the right flag stays false.
                                    if (aliHead.Length > 0)
                                    {
                                        bAssemblyRight = true;
                                        strHeadContig = strHeadContig + aliHead.ToString();
                                    }
                                }
                            }
                            if (bAssemblyRight) { break; } // do run into left
                        } // endif (readIDs != null)
                    }//for (; shift < lenright; shift++)

                    // Saved so the next right step resumes one position later.
                    rightShift = shift;

                    if (connectID != 0)
                    {
                        //if connected contig exists, then return
                        string strContig1 = cache.GetReadString(connectID);
                        // Joined string: the head up to 2 bases past the connector's start, then
                        // the connector without 2 bases at each end, then the tail from 2 bases
                        // before the connector's end. For example, a 100-base connector at right
                        // shift 50 and left shift 40 gives head[0..52) + connector[2..98) + the
                        // last 42 tail bases.
                        string strHead = strHeadContig.Substring(0, dictPairsRight[connectID] + 2)+strContig1.Substring(2,strContig1.Length-4)
                                       + strTailContig.Substring(strTailContig.Length-dictPairsLeft[connectID]-2);
                        if (setInitSeg.Contains(strHead))
                        {
                            return null;
                        }
                        setInitSeg.Add(strHead);
                        // statistics.insertSizeCounterGlobal is passed as null until OutputContig
                        // writes the first contig.
                        return new EbarContig(dh, paras, writer, 
                            pairInfo, strHead, cache, statistics.insertSizeCounterGlobal);
                    }

                }// if bAssemblyRight = true end

                // run to left
                if (bAssemblyLeft)
                {
                    bAssemblyLeft = false;
                    // Mirror of the right step on strTailContig. shift bases are cut from its end,
                    // the index k-mer is the last indexLen bases of what remains, and followers
                    // come from GetLeftFollowers with the look-behind code.
                    int lenleft = strTailContig.Length - paras.indexLen;
                    int shift = leftShift + 1;
                    for (; shift < lenleft; shift++)
                    {
                        string strContig = strTailContig.Substring(0, strTailContig.Length - shift);

                        if (strContig.Length <= paras.indexLen)
                        {
                            break;
                        }

                        string indexStr = strContig.Substring(strContig.Length - paras.indexLen);
                        int indexCode = IntCoding.IndexStringToCode(false, indexStr);

                        string nucleotidePrev = dh.GetLookAheadStringLeft(strContig);

                        int nucleotidePrevCode = -1;
                        if (nucleotidePrev != null)
                        {
                            nucleotidePrevCode = IntCoding.IndexStringToCode(false, nucleotidePrev);
                        }

                        List<int> readIDs = dh.GetLeftFollowers(indexCode, nucleotidePrevCode);

                        if (readIDs != null)
                        {
                            // remove the postfix indexLen nucleotides
                            string strSubContig = strContig.Substring(0, strContig.Length - paras.indexLen);

                            int bestMatchError = 3;
                            Dictionary<int, CachedRead> dictChildAlign = new Dictionary<int, CachedRead>();

                            foreach (int readID in readIDs)
                            {
                                if (dictPairsLeft.ContainsKey(readID)) continue;
                                string readStr = cache.GetReadString(readID);
                                if (readStr.Length >= strContig.Length )
                                {
                                    // Checks the part of the read before the prefix it shares with
                                    // the tail, which is what would be prepended.
                                    bool bNoAmbg = EbarUtility.NoUnknownNucleotide(readStr,0,readStr.Length - strContig.Length); ;
                                    if(!bNoAmbg)
                                    {
                                        continue;
                                    }
                                    string strSubRead = readStr.Substring(0, readStr.Length - paras.indexLen);

                                    int readCount = dh.GetReadCount(readID);

                                    int mismatchCnt = Matching.MatchChildLeft(strSubContig, strSubRead);
                                    if (mismatchCnt > bestMatchError)
                                    {
                                        continue;
                                    }
                                    
                                    // Same acceptance rule and abort conditions as the right walk.
                                    if ((readCount <= 1) || (mismatchCnt <= 0))//single copy read or exact match
                                    {
                                        if ((dh.IsReadChimeric(readID)))
                                        {
                                            return null;
                                        }

                                        if (mismatchCnt <= 1)
                                        {
                                            if ((dh.dictSeedToContigGroup.ContainsKey(readID)) ||
                                                (dh.IsReadUsed(readID)))
                                            {
                                                return null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        continue;
                                    }

                                    dictPairsLeft.Add(readID, shift);

                                    // Same connector choice as on the right. Since connectID is
                                    // set only for reads present in both dictionaries, the join
                                    // below can index both.
                                    if (dictPairsRight.ContainsKey(readID))
                                    {
                                        if (connectID != 0)
                                        {
                                            if (dh.GetReadCount(connectID) < dh.GetReadCount(readID))
                                            {
                                                connectID = readID;
                                            }
                                        }
                                        else
                                        {
                                            connectID = readID;
                                        }
                                    }

                                    bestMatchError = mismatchCnt;
                                    dictChildAlign.Add(readID, new CachedRead(readID, shift, shift, readCount, readStr, mismatchCnt));
                                } //end if (readStr.Length >= strContig.Length )
                            }
                            if (connectID != 0) // stop left extension
                            {
                                bAssemblyLeft = true;
                            }
                            else //extend left branch
                            {
                                // Overhangs before the shared prefix are merged by
                                // AddExtensionSequenceLeft into a copy-weighted consensus and
                                // prepended to the tail.
                                OverlapString aliTail = null;
                                if (dictChildAlign.Count>0)
                                {
                                    aliTail = new OverlapString();
                                    foreach(CachedRead cTail in dictChildAlign.Values)
                                    {
                                        if (cTail.error <= bestMatchError)
                                        {
                                            string sadd = cTail.readStr.Substring(0, cTail.readStr.Length - strContig.Length);
                                            aliTail.AddExtensionSequenceLeft(sadd, cTail.copies);
                                        }
                                    }

                                    if (aliTail.Length > 0)
                                    {
                                        bAssemblyLeft = true;
                                        strTailContig = aliTail.ToString() + strTailContig;
                                    }

                                }

                            }

                            if (bAssemblyLeft) 
                            { break; }
                        }
                    }// for

                    leftShift = shift;

                    if (connectID != 0)
                    {
                        //if connected contig exists, then return
                        string strContig1 = cache.GetReadString(connectID);
                        // Same join as after the right step. dictPairsRight[connectID] exists
                        // because the connector was found in dictPairsRight before being chosen.
                        string strHead = strHeadContig.Substring(0, dictPairsRight[connectID] + 2)+strContig1.Substring(2,strContig1.Length-4)
                                       + strTailContig.Substring(strTailContig.Length-dictPairsLeft[connectID]-2);
                        if (setInitSeg.Contains(strHead))
                        {
                            return null;
                        }
                        setInitSeg.Add(strHead);
                        return new EbarContig(dh, paras, writer, 
                            pairInfo, strHead, cache, statistics.insertSizeCounterGlobal);
                    }


                }//if bAssemblyLeft
            }

            if (dictPairsRight.Count == 0 && dictPairsLeft.Count == 0)
            {
                writer.WriteUnconnected(
                    pairInfo.readID1, pairInfo.readID2,
                    strHeadContig, strTailContig);
            }
            return null; // failure
        }

        /// <summary>
        /// Runs AcrossInsertOne over a work queue seeded with the joined contig. Branch clones are
        /// enqueued back into it and processed first-in first-out until it empties. Each finished
        /// valid contig lands in queueOutContig.
        /// </summary>
        private void AcrossInsert(EbarContig contigNew)
        {
            // queueIsoContig is buffering queue
            Queue<EbarContig> queueIsoContig = new Queue<EbarContig>();
            queueIsoContig.Enqueue(contigNew);
            while (queueIsoContig.Count > 0)
            {
                AcrossInsertOne(queueIsoContig);
            }
        }

        /// <summary>
        /// Extends one contig past the insert, alternating right and left, until it finishes,
        /// exceeds the size cap or splits. A contig with groupID 0 must pass PrepareContig first,
        /// or it is dropped. Per side, one pass chains up to three steps by result: Enlongated
        /// leads to RepeatSensing, Crossing to Extension, Broken to Bridging. The final result is
        /// then applied.
        /// </summary>
        private void AcrossInsertOne(Queue<EbarContig> queueIsoContig)
        {
            EbarContig contig = queueIsoContig.Dequeue();
            if (contig.groupID == 0)
            {
                if (contig.PrepareContig() == false)
                {
                    return;
                }
            }

            // bRunRight and bRunLeft pause a side after Branching until a single candidate is
            // applied. The contig's bWayToRight and bWayToLeft close a side when its result is
            // Stopped or trailing fails.
            bool bRunRight = true;
            bool bRunLeft = true;
            OpResultSet resultR = new OpResultSet();
            OpResultSet resultL = new OpResultSet();
            int shift = 0;
            while (true)
            {
                if (contig.bWayToRight == true)
                {
                    if (bRunRight)
                    {
                        // The rid set is cleared before every right step. The crossing set is kept
                        // only while the result is Crossing and cleared otherwise.
                        contig.setRidRight.Clear();
                        if (resultR.wayExpand == Ways.Enlongated)
                        {
                            resultR = contig.RepeatSensingRight();
                        }

                        // A Crossing result, whether left over from the previous pass or just
                        // returned by RepeatSensingRight, goes on to ExtensionRight.
                        if (resultR.wayExpand == Ways.Crossing)
                        {
                            resultR = contig.ExtensionRight();
                        }
                        else
                        {
                            contig.setCrxRight.Clear();
                        }
                        if (resultR.wayExpand == Ways.Broken)
                        {
                            resultR = contig.BridgingRight();
                        }
                        switch (resultR.wayExpand)
                        {
                            case Ways.Enlongated:
                                // Enlongated applies the first extension string at the current
                                // shift. If TrailingRight fails, the right side is closed.
                                if (contig.TrailingRight(shift, resultR.listExtStr[0]) == false)
                                {
                                    contig.bWayToRight = false;
                                }
                                // shift becomes the length of the latest right extension. It is
                                // passed to the next TrailingRight and also to TrailingLeft; the
                                // left branch never changes it.
                                shift = resultR.listExtStr[0].Length;
                                break;
                            case Ways.Branching:
                                bRunRight = false;
                                break;
                            case Ways.Stopped:
                                contig.bWayToRight = false; break;
                        }
                    }
                }

                // If FictionalExtendRight accepts an elongated right end, the whole loop ends, and
                // the contig is then queued for output if it is still valid.
                if (resultR.wayExpand == Ways.Enlongated)
                {
                    if (contig.FictionalExtendRight())
                    {
                        break;
                    }
                }

                if (contig.bWayToLeft == true)
                {
                    if (bRunLeft)
                    {
                        contig.setRidLeft.Clear();
                        if (resultL.wayExpand == Ways.Enlongated)
                        {
                            resultL = contig.RepeatSensingLeft();
                        }
                        if (resultL.wayExpand == Ways.Crossing)
                        {
                            resultL = contig.ExtensionLeft();
                        }
                        else
                        {
                            contig.setCrxLeft.Clear();
                        }
                        if (resultL.wayExpand == Ways.Broken)
                        {
                            resultL = contig.BridgingLeft();
                        }
                        switch (resultL.wayExpand)
                        {
                            case Ways.Enlongated:
                                if (contig.TrailingLeft(shift, resultL.listExtStr[0]) == false)
                                {
                                    contig.bWayToLeft = false;
                                }
                                break;
                            case Ways.Branching:
                                bRunLeft = false;
                                break;
                            case Ways.Stopped:
                                contig.bWayToLeft = false; break;
                        }
                    }
                }

                if (resultL.wayExpand == Ways.Enlongated)
                {
                    if (contig.FictionalExtendLeft())
                    {
                        break;
                    }
                }
                // Size cap: a contig longer than 100000 bases, or with more than 100000 index
                // strings, is abandoned without being queued.
                if (contig.Length > 100000 || contig.setIndexString.Count > 100000) // possibility of random build up unpuzzling contigs
                {
                    return; // failure
                }

                // While either side is open, unpaused and has a nonzero result, only the insert
                // estimate is updated and the loop continues. Otherwise the pending extension
                // candidates decide what happens next.
                if (((contig.bWayToRight == true) && (bRunRight != false) && (resultR.wayExpand != 0)) ||
                    ((contig.bWayToLeft == true) && (bRunLeft != false) && (resultL.wayExpand != 0)))
                {
                    contig.UpdateInsertEstimation();
                } 
                else
                {
                    // Candidates are counted only for sides still open; a closed side contributes
                    // 0 even if its result holds strings.
                    int resultRightCount = 0;
                    int resultLeftCount = 0;
                    if ((contig.bWayToRight == true) && (resultR.listExtStr != null))
                    {
                        resultRightCount = resultR.listExtStr.Count;
                    }
                    if ((contig.bWayToLeft == true) && (resultL.listExtStr != null))
                    {
                        resultLeftCount = resultL.listExtStr.Count;
                    }

                    // With nothing left to try on either side, the contig is finished and queued
                    // as it is.
                    if (resultRightCount == 0 && resultLeftCount == 0)
                    {
                        break;
                    }
                    // Before any split, the contig gets a group serial if it has none. An existing
                    // group is kept.
                    if (resultRightCount >= 2 || resultLeftCount >= 2)
                    {
                        if (contig.groupID == 0)
                        {
                            contig.groupID = statistics.GetNewGroupSerial();
                        }
                    }
                    // More than 2 right candidates: one clone per candidate, each enqueued only if
                    // TrailingRight with that candidate succeeds; the original is invalidated. For
                    // example, 3 candidates give up to 3 clones. Left candidates are ignored in
                    // this case.
                    if (resultRightCount > 2)
                    {
                        for (int i = 0; i < resultR.listExtStr.Count; i++)
                        {
                            EbarContig newContig = contig.Clone();
                            if (newContig.TrailingRight(0, resultR.listExtStr[i]))
                            {
                                queueIsoContig.Enqueue(newContig);
                            }
                        }
                        contig.bValid = false;
                        break;
                    }

                    // Same for more than 2 left candidates. This branch is reached only when the
                    // right side had at most 2.
                    if (resultLeftCount > 2)
                    {
                        for (int i = 0; i < resultL.listExtStr.Count; i++)
                        {
                            EbarContig newContig = contig.Clone();
                            if (newContig.TrailingLeft(0, resultL.listExtStr[i]))
                            {
                                queueIsoContig.Enqueue(newContig);
                            }
                        }
                        contig.bValid = false;
                        break;
                    }
                    // Two candidates on each side: right candidate i is paired with left candidate
                    // i, giving 2 clones instead of all 4 combinations. A clone is enqueued only
                    // if both trails succeed.
                    if (resultRightCount == 2 && resultLeftCount == 2)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            EbarContig newContig = contig.Clone();
                            if (newContig.TrailingRight(0, resultR.listExtStr[i]) && newContig.TrailingLeft(0, resultL.listExtStr[i]))
                            {
                                queueIsoContig.Enqueue(newContig);
                            }
                        }
                        contig.bValid = false;
                        break;
                    }
                    // Exactly 2 candidates on one side only: 2 clones, each trailed on that side.
                    if (resultRightCount == 2)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            EbarContig newContig = contig.Clone();
                            if (newContig.TrailingRight(0, resultR.listExtStr[i]))
                            {
                                queueIsoContig.Enqueue(newContig);
                            }
                        }
                        contig.bValid = false;
                        break;
                    }
                    if (resultLeftCount == 2)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            EbarContig newContig = contig.Clone();
                            if (newContig.TrailingLeft(0, resultL.listExtStr[i]))
                            {
                                queueIsoContig.Enqueue(newContig);
                            }
                        }
                        contig.bValid = false;
                        break;
                    }
                    // A single candidate is applied to the contig itself and the side resumes. If
                    // trailing fails, the flags are left as they were.
                    if (resultRightCount == 1)
                    {
                        if (contig.TrailingRight(0, resultR.listExtStr[0]))
                        {
                            contig.bWayToLeft = true;
                            bRunRight = true;
                        }
                    }
                    if (resultLeftCount == 1)
                    {
                        if (contig.TrailingLeft(0, resultL.listExtStr[0]))
                        {
                            contig.bWayToLeft = true;
                            bRunLeft = true;
                        }
                    }
                }
            }
            // Contigs invalidated by a split are dropped here; their clones carry on in the work
            // queue.
            if (contig.bValid == false)
            {
                return;
            }

           
            queueOutContig.Enqueue(contig);
        }

        /// <summary>
        /// Filters and writes one contig. SetFoundPoolUsage is called before any check, so it runs
        /// even for contigs rejected below. Rejections, in order: fewer than 2 found pairs;
        /// FinallyAlignPairs or SafeTrim failing; length under paras.contigSize; leftmost and
        /// rightmost reads exactly equal to the seed pair; an output string under contigSize; or a
        /// string already written.
        /// </summary>
        private void OutputContig(EbarContig contig)
        {
            contig.SetFoundPoolUsage();
            if (contig.listFoundPairs.Count < 2) { return; }
            if (contig.FinallyAlignPairs() == false) { return; };
            if (contig.SafeTrim() == false) { return; }
            if (contig.Length < paras.contigSize) { return; }
            if (contig.pairInfoSeed.readID1 == contig.leftmostID &&
                contig.pairInfoSeed.readID2 == contig.rightmostID) 
            {
                return;
            }

            string outString = contig.OutputString();
            if (outString.Length < paras.contigSize) { return; }
            // dh.setContigStr outlives each seed, so an exact string is written once per run,
            // whichever seed produces it.
            if (dh.setContigStr.Contains(outString)) { return; }
            dh.setContigStr.Add(outString);

            // A serial is taken only for contigs that passed every filter.
            int contigSerial = statistics.GetNewContigSerial();
            int foundCount = contig.CountFoundPairs();
            // Conflicts are not counted here; the statistics always receive 0.
            int conflictCount = 0;
            // Remark fields: start, leftmost and rightmost read IDs in 10-wide fields, a month/day
            // hour-minute-second time stamp, and the share of seeds already dequeued. With
            // progressRange 10000 and curRemainCount 2500, the last field is 75.00%.
            string remark = 
                String.Format("{0,10:########}:{1,10:########}:{2,10:########}:{3}:{4,6:#0.00%}",
                contig.startID, contig.leftmostID,contig.rightmostID,
                DateTime.Now.ToString("MM/dd HH-mm-ss"),
                1-(double)this.curRemainCount/this.progressRange);
            statistics.AddContig(foundCount, conflictCount, outString.Length);
            writer.WriteContig(contigSerial, outString, remark);
            writer.WriteContigCsv(contigSerial, contig.groupID,
                outString.Length, contig.startID, contig.CountReads());
            OutputAlignment(contig, contigSerial, outString);

            // In non-verbose mode the milestone drops by one divider when the remaining count
            // falls below it, at most once per contig. With divider 51 and milestone 4949, a
            // remaining count of 4900 lowers it to 4898.
            if (paras.bVerbose == false)
            {
                if (curRemainCount < this.nextMileStone)
                {
                    this.nextMileStone -= this.progressDivider;
                }
            }

            // The first written contig's size counter becomes the global counter that WithinInsert
            // passes to later EbarContig instances.
            if (statistics.insertSizeCounterGlobal == null)
            {
                statistics.insertSizeCounterGlobal = contig.sizeCounter;
            }
        }

        /// <summary>
        /// Half-open overlap test of [pos, pos+len) with the contig span [endPosLeft,
        /// endPosLeft+Length); partial overlaps count. With endPosLeft 100 and Length 500, a read
        /// at 590 of length 20 is inside, but one at 600 is not.
        /// </summary>
        private bool WithinContig(EbarContig contig, int pos, int len)
        {
            return pos < contig.endPosLeft + contig.Length && pos + len > contig.endPosLeft;
        }

        /// <summary>
        /// Writes one ACE file: header, contig record, base-quality record, one placement per read,
        /// a blank line, then the read records in the same order. listAF and listRD are read by the
        /// same index, so listRD must hold at least listAF.Count entries.
        /// </summary>
        private void WriteAce(string fileName, int contigSerial, string outString,
            List<KeyValuePair<string, int>> listAF, List<string> listRD)
        {
            SimpleAceWriter ace = new SimpleAceWriter(fileName);
            ace.WriteRecordAS(1, listAF.Count);
            ace.WriteRecordCO(contigSerial, outString, listAF.Count);
            ace.WriteRecordBQ(outString.Length);
            foreach (KeyValuePair<string, int> af in listAF)
            {
                ace.WriteRecordAF(af.Key, af.Value);
            }
            ace.WriteLine();
            for (int i = 0; i < listAF.Count; i++)
            {
                ace.WriteRecordRD(listAF[i].Key, listRD[i]);
            }
            ace.Close();
        }

        // ACE alignments of the contig's reads and pairs, and its per-base coverage (-A)
        private void OutputAlignment(EbarContig contig, int contigSerial, string outString)
        {
            if (!paras.bOutputACE && !paras.bOutputCoverage)
            {
                return;
            }
            // readAlignedPool maps read IDs to absolute positions. Only reads overlapping the
            // contig span are kept, and they are then sorted with rlc.
            List<KeyValuePair<int, int>> listRead = new List<KeyValuePair<int, int>>();
            foreach (KeyValuePair<int, int> pair in contig.readAlignedPool)
            {
                if (WithinContig(contig, pair.Value, dh.GetReadLength(pair.Key)))
                {
                    listRead.Add(pair);
                }
            }
            listRead.Sort(rlc);

            if (paras.bOutputACE)
            {
                List<KeyValuePair<string, int>> listAF = new List<KeyValuePair<string, int>>();
                List<string> listRD = new List<string>();
                foreach (KeyValuePair<int, int> pair in listRead)
                {
                    // ACE placements are 1-based relative to the contig's left end: a read at 120
                    // with endPosLeft 100 is placed at 21.
                    listAF.Add(new KeyValuePair<string, int>(string.Format("R{0}", pair.Key), pair.Value - contig.endPosLeft + 1));
                    listRD.Add(dh.GetRead(pair.Key).ToString());
                }
                WriteAce(paras.GetAceReadFilePath(contigSerial), contigSerial, outString, listAF, listRD);

                // The second file lists pairs from a copy of listFoundPairs sorted by rpc. A pair
                // is written only if both mates overlap the contig, as two entries tagged /1 and
                // /2.
                List<ReadPairPosition> listPair = new List<ReadPairPosition>(contig.listFoundPairs);
                listPair.Sort(rpc);
                listAF.Clear();
                listRD.Clear();
                foreach (ReadPairPosition rpp in listPair)
                {
                    if (WithinContig(contig, rpp.position1, rpp.length1) && WithinContig(contig, rpp.position2, rpp.length2))
                    {
                        string tag = contig.ReadPairToTag(rpp.readID1, rpp.readID2);
                        listAF.Add(new KeyValuePair<string, int>(tag + "/1", rpp.position1 - contig.endPosLeft + 1));
                        listRD.Add(dh.GetRead(rpp.readID1).ToString());
                        listAF.Add(new KeyValuePair<string, int>(tag + "/2", rpp.position2 - contig.endPosLeft + 1));
                        listRD.Add(dh.GetRead(rpp.readID2).ToString());
                    }
                }
                WriteAce(paras.GetAcePairFilePath(contigSerial), contigSerial, outString, listAF, listRD);
            }

            if (paras.bOutputCoverage)
            {
                int[] arrCoverage = new int[outString.Length];
                foreach (KeyValuePair<int, int> pair in listRead)
                {
                    // Each read's span is clipped to the output string. A read at 95 of length 20
                    // with endPosLeft 100 adds coverage to indexes 0 through 14.
                    int start = Math.Max(pair.Value - contig.endPosLeft, 0);
                    int end = Math.Min(pair.Value - contig.endPosLeft + dh.GetReadLength(pair.Key), outString.Length);
                    for (int i = start; i < end; i++)
                    {
                        arrCoverage[i]++;
                    }
                }
                SimpleCoverageWriter coverageWriter = new SimpleCoverageWriter(paras.GetCoverageFilePath(contigSerial));
                coverageWriter.WriteCoverage(arrCoverage);
                coverageWriter.Close();
            }
        }

        /// <summary>
        /// Each extra output runs only when its parameter flag is set.
        /// </summary>
        public void OutputExtraInfo()
        {
            if (paras.bOutputGroupContig)
            {
                OutputContigGroups();
            }

            if (paras.bOutputChimera)
            {
                OutputChimericInfo();
            }
        }

        private void OutputChimericInfo()
        {

            return;
        }

        private void OutputContigGroups()
        {

            return;
        }

        /// <summary>
        /// For a read already used, returns Existed or Not at once, depending on its chimeric flag.
        /// Otherwise an OverlapString grows rightward from the read using only exact-matching
        /// followers, with each placed read's shift recorded in dictAlignRead. The part past the
        /// read is then grown leftward with up to 2 mismatches allowed, and BuildChimeraRight
        /// compares the two walls. BiChimeric is returned only when it finds a breakpoint.
        /// </summary>
        public ChimericTraceResult 
            ChimeraCheckTraceBackRight(ReadCache readCache,int readID,string readStr)
        {
            if (dh.IsReadUsed(readID))
            {
                if (dh.IsReadChimeric(readID))
                {
                    return ChimericTraceResult.Existed;
                }
                else
                {
                    return ChimericTraceResult.Not;
                }
            }

            int readCount = dh.GetReadCount(readID);
            OverlapString overlapWallRight = new OverlapString(readStr, readCount);
            Dictionary<int, int> dictAlignRead = new Dictionary<int, int>();
            dictAlignRead.Add(readID, 0);

            int shift = 0;
            // Bounded at twice the read length: a 100-base read stops once the wall reaches 200
            // bases. The loop also stops earlier when no more than indexLen bases remain past
            // shift.
            while (overlapWallRight.Length < readStr.Length*2)
            {
                ++shift;
                string subContig = overlapWallRight.Substring(shift);
                if (subContig.Length <= paras.indexLen)
                {
                    break;
                }

                string indexStr = subContig.Substring(0, paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(true, indexStr);
                List<int> readIDs = dh.GetFollowersRight(indexCode, subContig);
                if (readIDs != null)
                {
                    // remove the prefix indexLen nucleotides
                    string subContigEnd = subContig.Substring(paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        // Each read is placed at most once per trace, so the dictAlignRead.Add
                        // below never meets a duplicate key.
                        if (dictAlignRead.ContainsKey(readIDInc)) continue;
                        int readCountInc = dh.GetReadCount(readIDInc);
                        string readStrInc = readCache.GetReadString(readIDInc);
                        if (readStrInc.Length >= subContig.Length)
                        {
                            string readSubContig = readStrInc.Substring(paras.indexLen);

                            int alowError = Matching.ToleranceErrors(subContigEnd.Length, readSubContig.Length, paras.errorTol);
                            int mismatchCnt = Matching.MatchChildRight(subContigEnd, readSubContig);
                            // Only exact matches extend the forward wall; mismatches are tolerated
                            // only in the backtrace.
                            if (mismatchCnt > 0)
                            {
                                continue;
                            }

                            overlapWallRight.InsertReadToSequenceRight(readStrInc, shift, readCountInc);
                            dictAlignRead.Add(readIDInc, shift);
                        }
                    } // endfor foreach (int readIDInc in readIDs)
                }
            }

            // The forward wall must exceed the read by at least two k-mers, e.g. 124 bases for a
            // 100-base read with indexLen 12; otherwise Not is returned without a backtrace.
            if (overlapWallRight.Length < readStr.Length + paras.indexLen * 2)
            {
                return ChimericTraceResult.Not;
            }
            //backtrace
            string strAlignExt = overlapWallRight.Substring(readStr.Length);
            OverlapString overlapWallLeft = new OverlapString(strAlignExt);
            // Backtrace: step kk trims kk bases from the wall's end and looks up left followers of
            // the last indexLen bases. Each follower within 2 mismatches is inserted at kk, which
            // can lengthen the wall on its left.
            for (int kk = 1; kk <= strAlignExt.Length; kk++)
            {
                string subContig = overlapWallLeft.Substring(0, overlapWallLeft.Length - kk);
                if (subContig.Length < paras.indexLen)
                {
                    break;
                }

                string indexStr = subContig.Substring(subContig.Length - paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(false, indexStr);
                List<int> readIDs = dh.GetFollowersLeft(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigInc = subContig.Substring(0, subContig.Length - paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        string readStrInc = readCache.GetReadString(readIDInc);
                        if (readStrInc.Length >= subContig.Length)
                        {
                            string readSubContig = readStrInc.Substring(0, readStrInc.Length - paras.indexLen);

                            int mismatchCnt = Matching.MatchChildLeft(subContigInc, readSubContig);
                            if (mismatchCnt > 2)
                            {
                                continue;
                            }

                            int countInc = dh.GetReadCount(readIDInc);
                            overlapWallLeft.InsertReadToSequenceLeft(readStrInc, kk, countInc);
                        }
                    }
                }

            }

            // An unchanged length means nothing could be added, so there is no second path to
            // compare.
            if (overlapWallLeft.Length == strAlignExt.Length) 
            {
                return ChimericTraceResult.Not;
            }

            if (BuildChimeraRight(readCache, dictAlignRead, readStr, overlapWallRight.ToString(),overlapWallLeft.ToString()))
            {
                return ChimericTraceResult.BiChimeric;
            }

            return ChimericTraceResult.Not;

        }

        /// <summary>
        /// Mirror of ChimeraCheckTraceBackRight. The forward wall grows leftward and skips
        /// followers that IsIncomplete reports for their string. The backtrace grows rightward and
        /// stops once fewer than two k-mers remain, rather than one.
        /// </summary>
        public ChimericTraceResult
            ChimeraCheckTraceBackLeft(ReadCache readCache, int readID, string readStr)
        {
            if (dh.IsReadUsed(readID))
            {
                if (dh.IsReadChimeric(readID))
                {
                    return ChimericTraceResult.Existed;
                }
                else
                {
                    return ChimericTraceResult.Not;
                }
            }

            int readCount = dh.GetReadCount(readID);
            OverlapString overlapWallLeft = new OverlapString(readStr, readCount);
            Dictionary<int, int> dictAlignRead = new Dictionary<int, int>();
            dictAlignRead.Add(readID, 0);

            int shift = 0;
            while (overlapWallLeft.Length < readStr.Length * 2)
            {
                ++shift;
                string subContig = overlapWallLeft.Substring(0, overlapWallLeft.Length - shift);
                if (subContig.Length <= paras.indexLen)
                {
                    break;
                }

                string indexStr = subContig.Substring(subContig.Length - paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(false, indexStr);
                List<int> readIDs = dh.GetFollowersLeft(indexCode, subContig);
                if (readIDs != null)
                {
                    // remove the postfix indexLen nucleotides
                    string subContigEnd = subContig.Substring(0, subContig.Length - paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        if (dictAlignRead.ContainsKey(readIDInc)) 
                            continue;

                        int readCountInc = dh.GetReadCount(readIDInc);
                        string readStrInc = readCache.GetReadString(readIDInc);
                        if (readStrInc.Length >= subContig.Length)
                        {
                            if (dh.IsIncomplete(readStrInc))
                            {
                                continue;
                            }

                            string readSubContig = readStrInc.Substring(0, readStrInc.Length - paras.indexLen);

                            int alowError = Matching.ToleranceErrors(subContigEnd.Length, readSubContig.Length, paras.errorTol);
                            int mismatchCnt = Matching.MatchChildLeft(subContigEnd, readSubContig);
                            if (mismatchCnt > 0)
                            {
                                continue;
                            }

                            overlapWallLeft.InsertReadToSequenceLeft(readStrInc, shift, readCountInc);
                            dictAlignRead.Add(readIDInc, shift);
                        }
                    } // endfor foreach (int readIDInc in readIDs)
                }
            }

            if (overlapWallLeft.Length < readStr.Length + paras.indexLen * 2)
            {
                return ChimericTraceResult.Not;
            }
            //backtrace
            string strAlignExt = overlapWallLeft.Substring(0,overlapWallLeft.Length - readStr.Length);
            OverlapString overlapWallRight = new OverlapString(strAlignExt);
            for (int kk = 1; kk <= strAlignExt.Length; kk++)
            {
                string subContig = overlapWallRight.Substring(kk);
                if (subContig.Length < paras.indexLen*2)
                {
                    break;
                }

                string indexStr = subContig.Substring(0, paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(true, indexStr);
                List<int> readIDs = dh.GetFollowersRight(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigInc = subContig.Substring(paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        string readStrInc = readCache.GetReadString(readIDInc);
                       
                        if (readStrInc.Length >= subContig.Length)
                        {
                            string readSubContig = readStrInc.Substring(paras.indexLen);

                            int mismatchCnt = Matching.MatchChildRight(subContigInc, readSubContig);
                            if (mismatchCnt > 2)
                            {
                                continue;
                            }

                            int countInc = dh.GetReadCount(readIDInc);
                            overlapWallRight.InsertReadToSequenceRight(readStrInc, kk, countInc);
                        }
                    }
                }

            }
            // Nothing added in the backtrace means there is no second path to compare.
            if (overlapWallRight.Length == strAlignExt.Length)
            {
                return ChimericTraceResult.Not;
            }

            if (BuildChimeraLeft(readCache, dictAlignRead, readStr, overlapWallLeft.ToString(),overlapWallRight.ToString()))
            {
                return ChimericTraceResult.BiChimeric;
            }

            return ChimericTraceResult.Not;

        }

        /// <summary>
        /// Variant that starts from a child read found at shift from readID. The child is grown
        /// leftward for at most shift steps, matching followers only on a short window before the
        /// index k-mer. The string overload of BuildChimeraRight then compares the grown child with
        /// the parent-then-child path.
        /// </summary>
        public ChimericTraceResult ChimeraCheckTraceBackRight_20150119(ReadCache readCache, int readID, int childID,int shift)
        {
            string read1 = readCache.GetReadString(readID);
            string read2 = readCache.GetReadString(childID);
            int countReadR = dh.GetReadCount(childID);
            OverlapString overlapWallRight = new OverlapString(read2,countReadR);

            for (int kk = 1; kk <= shift; kk++)
            {
                string subContig = overlapWallRight.Substring(0, overlapWallRight.Length - kk);
                if (subContig.Length < paras.indexLen * 2)
                {
                    break;
                }

                string indexStr = subContig.Substring(subContig.Length-paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(false, indexStr);
                List<int> readIDs = dh.GetFollowersLeft(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigInc;
                    // The window size depends on depth. With indexLen 12, steps below 24 compare
                    // the 6 bases just before the k-mer and later steps the 12 bases before it; up
                    // to 2 mismatches pass.
                    if (kk >= paras.indexLen * 2) 
                    { 
                        subContigInc = subContig.Substring(subContig.Length - paras.indexLen * 2,paras.indexLen); 
                    }
                    else
                    {
                        subContigInc = subContig.Substring(subContig.Length - paras.indexLen - paras.indexLen / 2, paras.indexLen / 2);
                    }

                    foreach (int readIDInc in readIDs)
                    {
                        string readStrInc = readCache.GetReadString(readIDInc);
                        if (readStrInc.Length >= subContig.Length)
                        {
                            string readSubContig = readStrInc.Substring(0, readStrInc.Length - paras.indexLen);
                            int mismatchCnt = Matching.MatchChildLeft(subContigInc, readSubContig);
                            if (mismatchCnt > 2)
                            {
                                continue;
                            }
                            
                            int countInc = dh.GetReadCount(readIDInc);
                            overlapWallRight.InsertReadToSequenceLeft(readStrInc, kk,countInc);
                        }
                    }
                }
                
            }

            // If no base was added to the child, there is no second path to compare.
            if (overlapWallRight.Length <= read2.Length) return ChimericTraceResult.Not;

            if (BuildChimeraRight(readCache,readID, read1, shift, childID, read2, overlapWallRight.ToString()))
            {
                return ChimericTraceResult.BiChimeric;
            }

            return ChimericTraceResult.Not;
        }


        /// <summary>
        /// Mirror for a child on the left: it is grown rightward for at most shift steps, with the
        /// window taken right after the index k-mer (indexLen bases from step 2*indexLen on, half
        /// that before).
        /// </summary>
        public ChimericTraceResult ChimeraCheckTraceBackLeft_20150119(ReadCache readCache, int readID, int childID, int shift)
        {
            string read1 = readCache.GetReadString(readID);
            string read2 = readCache.GetReadString(childID);
            int countReadL = dh.GetReadCount(childID);
            OverlapString overlapWallLeft = new OverlapString(read2,countReadL);

            for (int kk = 1; kk <= shift; kk++)
            {
                string subContig = overlapWallLeft.Substring(kk);
                if (subContig.Length < paras.indexLen * 2)
                {
                    break;
                }

                string indexStr = subContig.Substring(0, paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(true, indexStr);
                List<int> readIDs = dh.GetFollowersRight(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigInc;
                    if(kk >= paras.indexLen*2)
                    {
                        subContigInc = subContig.Substring(paras.indexLen, paras.indexLen); 
                    }
                    else
                    {
                        subContigInc = subContig.Substring(paras.indexLen, paras.indexLen / 2);
                    }
                    foreach (int readIDInc in readIDs)
                    {
                        string readStrInc = readCache.GetReadString(readIDInc);
                        if (readStrInc.Length >= subContig.Length)
                        {
                            string readSubContig = readStrInc.Substring(paras.indexLen);
                            int mismatchCnt = Matching.MatchChildRight(subContigInc, readSubContig);
                            if (mismatchCnt > 2)
                            {
                                continue;
                            }
                            
                            int countInc = dh.GetReadCount(readIDInc);
                            overlapWallLeft.InsertReadToSequenceRight(readStrInc, kk,countInc);
                        }
                    }
                }
                
            }

            if (overlapWallLeft.Length <= read2.Length) return ChimericTraceResult.Not;

            if (BuildChimeraLeft(readCache,readID, read1, shift, childID, read2, overlapWallLeft.ToString()))
            {
                return ChimericTraceResult.BiChimeric;
            }

            return ChimericTraceResult.Not;
        }

        /// <summary>
        /// Compares the two walls from their right ends backward, starting one base in from the
        /// end, and stops at the third mismatch. A first mismatch closer to the end than
        /// strAlignExt.Length - readStr.Length returns false, as do 2 or fewer mismatches.
        /// Otherwise pos = strAlignExt.Length - firstMismatch is the breakpoint. Every aligned read
        /// whose span [shift, shift+length) strictly contains pos is flagged chimeric, and the
        /// breakpoint, count and wall are written.
        /// </summary>
        private bool BuildChimeraRight(
            ReadCache readCache,
            Dictionary<int, int> dictAlignRead,
            string readStr, string strAlignExt, string strAlignRet)
        {
            int firstMismatch = 0;
            int countErrorMers = 0;

            for (int kk = 1; kk < strAlignExt.Length && kk < strAlignRet.Length; kk++)
            {
                if (strAlignExt[strAlignExt.Length - 1 - kk] != strAlignRet[strAlignRet.Length - 1 - kk])
                {
                    ++countErrorMers;
                    if (firstMismatch == 0)
                    {
                        firstMismatch = kk;
                        if (firstMismatch < strAlignExt.Length - readStr.Length)
                        {
                            return false;
                        }
                    }
                    if (countErrorMers >= 3) break;
                }
            }
            if (countErrorMers <= 2) // maybe chimeric or incomplete
            {
                return false;
            }
            else
            {
                // Example: a 200-base wall, a 100-base read and a first mismatch at kk 120 pass
                // the check, giving pos 80. A read placed at shift 50 with length 100 is flagged;
                // one at shift 80 is not.
                int pos = strAlignExt.Length - firstMismatch;
                int countDict = 0;
                foreach (KeyValuePair<int, int> pair in dictAlignRead)
                {
                    int readID = pair.Key;
                    int shift = pair.Value;
                    int readLen = readCache.GetRead(readID).Length;
                    if (shift < pos && shift + readLen > pos)
                    {
                        if (!dh.IsReadChimeric(readID))
                        {
                            dh.SetReadChimeric(readID);
                        }
                        ++countDict;
                    }
                }
                writer.WriteChimera(pos, countDict, strAlignExt);
                return true;
            }
        }

        /// <summary>
        /// Same test as the dictAlignRead form of BuildChimeraRight, but comparing from the left
        /// ends forward. pos is computed the same way, while the record written carries
        /// firstMismatch as its position.
        /// </summary>
        private bool BuildChimeraLeft(ReadCache readCache,
            Dictionary<int, int> dictAlignRead,
            string readStr, string strAlignExt, string strAlignRet)
        {
            int firstMismatch = 0;
            int countErrorMers = 0;

            for (int kk = 1; kk < strAlignExt.Length && kk < strAlignRet.Length; kk++)
            {
                if (strAlignExt[kk] != strAlignRet[kk])
                {
                    ++countErrorMers;
                    if (firstMismatch == 0)
                    {
                        firstMismatch = kk;
                        if (firstMismatch < strAlignExt.Length - readStr.Length)
                        {
                            return false;
                        }
                    }
                    if (countErrorMers >= 3) break;
                }
            }
            if (countErrorMers <= 2) // maybe chimeric or incomplete
            {
                return false;
            }
            else
            {
                int pos = strAlignExt.Length - firstMismatch;
                int countDict = 0;
                foreach (KeyValuePair<int, int> pair in dictAlignRead)
                {
                    int readID = pair.Key;
                    int shift = pair.Value;
                    int readLen = readCache.GetRead(readID).Length;
                    if (shift < pos && shift + readLen > pos)
                    {
                        if (!dh.IsReadChimeric(readID))
                        {
                            dh.SetReadChimeric(readID);
                        }
                        ++countDict;
                    }
                }
                writer.WriteChimera(firstMismatch,countDict, strAlignExt);
                return true;
            }
        }
        
        /// <summary>
        /// Rebuilds the parent-then-child path from the first shiftOrg bases of readStr plus the
        /// child and compares it with strAlign from the right ends. It rejects a first mismatch
        /// inside the child's span, or 2 or fewer mismatches in total (here every mismatch is
        /// counted). On a hit it extends both sides of the breakpoint with exact-matching reads,
        /// flags every read that contributed, and writes the extended sequence with its breakpoint.
        /// </summary>
        private bool BuildChimeraRight(ReadCache readCache,
            int readID,
            string readStr, 
            int shiftOrg, int matchID, string strMatch, string strAlign)
        {
            string strAlignRet = readStr.Substring(0,shiftOrg) + strMatch;
            int firstMismatch = 0;
            int countErrorMers = 0;

            // back trace to check initial interconnect point
            for (int kk = 1; kk < strAlign.Length && kk < strAlignRet.Length; kk++)
            {
                if (strAlign[strAlign.Length - 1 - kk] != strAlignRet[strAlignRet.Length - 1 - kk])
                {
                    ++countErrorMers;
                    if (firstMismatch == 0) // start chimera point
                    {
                        firstMismatch = kk;
                        if (firstMismatch < strMatch.Length) // false alarm
                        {
                            return false;
                        }
                    }
                }
            }
            if (countErrorMers <= 2) // maybe chimeric or incomplete
            {
                return false;
            }

            //else, chimera exist
            HashSet<int> hashIncluderead = new HashSet<int>();
            // escapeLen bases lie before the breakpoint and postLen after it: a 150-base path with
            // its first mismatch 60 from the end gives 90 and 60.
            int escapeLen = strAlignRet.Length - firstMismatch;
            int postLen = firstMismatch;
            string htrim = "";
            OverlapString overlapExt = new OverlapString();

            // Enlongation far end of chimera
            int shift;
            // Scans start positions up to escapeLen. Only exact followers whose end reaches past
            // escapeLen count, and their overhang past the path, trimmed by TrimEmptyRight, feeds
            // a right consensus kept as htrim.
            for (shift = 0; shift < escapeLen; shift++)
            {
                string subContig = strAlignRet.Substring(shift);
                if (subContig.Length <= paras.indexLen)
                    break;

                string indexStr = subContig.Substring(0, paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(true, indexStr);
                List<int> readIDs = dh.GetFollowersRight(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigEnd = subContig.Substring(paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        int lenRead = readCache.GetRead(readIDInc).Length;
                        if (shift + lenRead > escapeLen)
                        {
                            string readStrInc = readCache.GetReadString(readIDInc);
                            string readSubContig = readStrInc.Substring(paras.indexLen);

                            int mismatchCnt = Matching.MatchChildRight(subContigEnd, readSubContig);
                            if (mismatchCnt <= 0)
                            {
                                if (!hashIncluderead.Contains(readIDInc)) hashIncluderead.Add(readIDInc);
                                if (readStrInc.Length > subContig.Length)
                                {
                                    string strExcess = readStrInc.Substring(subContig.Length);
                                    string strAdd = EbarUtility.TrimEmptyRight(strExcess);
                                    if (strAdd.Length > 0)
                                    {
                                        int copies = dh.GetReadCount(readIDInc);
                                        overlapExt.AddExtensionSequenceRight(strAdd,copies);
                                    }
                                }
                            }
                        }

                    }

                }
            }

            if (overlapExt.Length > 0)
            {
                htrim = overlapExt.ToString();
            }

            // Enlongation near end of chimera
            string strChiRet = "";
            overlapExt = new OverlapString();
            // Near side, mirrored: the scan starts at the path's end, followers must reach past
            // postLen from there, and their leading overhang feeds a left consensus that is
            // prepended as strChiRet.
            for (shift = 0; shift < postLen; shift++)
            {
                string subContig = strAlignRet.Substring(0, strAlignRet.Length - shift);
                if (subContig.Length <= paras.indexLen)
                    break;

                string indexStr = subContig.Substring(subContig.Length - paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(false, indexStr);
                List<int> readIDs = dh.GetFollowersLeft(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigEnd = subContig.Substring(0, subContig.Length - paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        int lenRead = readCache.GetRead(readIDInc).Length;
                        if (shift + lenRead > postLen)
                        {
                            string readStrInc = readCache.GetReadString(readIDInc);
                            if (readStrInc.Length >= subContig.Length)
                            {
                                string readSubContig = readStrInc.Substring(0, readStrInc.Length - paras.indexLen);

                                int mismatchCnt = Matching.MatchChildLeft(subContigEnd, readSubContig);
                                if (mismatchCnt <= 0)
                                {
                                    if (!hashIncluderead.Contains(readIDInc)) hashIncluderead.Add(readIDInc);
                                    if (readStrInc.Length > subContig.Length)
                                    {
                                        string strExcess = readStrInc.Substring(0, readStrInc.Length - subContig.Length);
                                        string strAdd = EbarUtility.TrimEmptyLeft(strExcess);
                                        if (strAdd.Length > 0)
                                        {
                                            int copies = dh.GetReadCount(readIDInc);
                                            overlapExt.AddExtensionSequenceLeft(strAdd, copies);
                                        }
                                    }
                                }
                            }
                        }

                    }

                }
            }

            if (overlapExt.Length > 0)
            {
                strChiRet = overlapExt.ToString();
            }

            foreach (int readIDInc in hashIncluderead)
            {
                if (!dh.IsReadChimeric(readIDInc))
                {
                    dh.SetReadChimeric(readIDInc);
                }
            }
            // The breakpoint in the written sequence is shifted by the prepended consensus: 30
            // prepended bases and escapeLen 90 give 120.
            writer.WriteChimera(strChiRet.Length + escapeLen, hashIncluderead.Count, strChiRet + strAlignRet + htrim);
            return true;
        }

        /// <summary>
        /// Mirror for a child on the left: the path is the child followed by the last shiftOrg
        /// bases of readStr, compared from the left ends. escapeLen is the breakpoint offset from
        /// the left and tailLen is the rest.
        /// </summary>
        private bool BuildChimeraLeft(ReadCache readCache, 
            int readID, string readStr, int shiftOrg, 
            int matchID, string strMatch,string strAlign)
        {
            string strAlignRet = strMatch + readStr.Substring(readStr.Length - shiftOrg);
            int firstMismatch = 0;
            int countErrorMers = 0;

            for (int kk = 1; kk < strAlign.Length && kk < strAlignRet.Length; kk++)
            {
                if (strAlign[kk] != strAlignRet[kk])
                {
                    ++countErrorMers;
                    if (firstMismatch == 0)
                    {
                        firstMismatch = kk;
                        if (firstMismatch < strMatch.Length)
                        {
                            return false;
                        }
                    }
                }
            } 
            if (countErrorMers <= 2) // maybe chimeric or incomplete
            {
                return false;
            }

            HashSet<int> hashIncluderead = new HashSet<int>();
            int escapeLen = firstMismatch;
            int tailLen = strAlignRet.Length - firstMismatch;
            string htrim = "";
            OverlapString overlapExt = new OverlapString();

            // Enlongation far end of chimera
            int shift;
            for (shift = 0; shift < escapeLen; shift++)
            {
                string subContig = strAlignRet.Substring(shift);
                if (subContig.Length <= paras.indexLen)
                    break;

                string indexStr = subContig.Substring(0, paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(true, indexStr);
                List<int> readIDs = dh.GetFollowersRight(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigEnd = subContig.Substring(paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        int lenRead = readCache.GetRead(readIDInc).Length;
                        if (shift + lenRead > escapeLen)
                        {
                            string readStrInc = readCache.GetReadString(readIDInc);
                            string readSubContig = readStrInc.Substring(paras.indexLen);

                            int mismatchCnt = Matching.MatchChildRight(subContigEnd, readSubContig);
                            if (mismatchCnt <= 0)
                            {
                                if (!hashIncluderead.Contains(readIDInc)) hashIncluderead.Add(readIDInc);
                                if (readStrInc.Length > subContig.Length)
                                {
                                    string strExcess = readStrInc.Substring(subContig.Length);
                                    string strAdd = EbarUtility.TrimEmptyRight(strExcess);
                                    if (strAdd.Length > 0)
                                    {
                                        int copies = dh.GetReadCount(readIDInc);
                                        overlapExt.AddExtensionSequenceRight(strAdd, copies);
                                    }
                                }
                            }
                        }

                    }

                }
            }

            if (overlapExt.Length > 0)
            {
                htrim = overlapExt.ToString();
            }

            // Enlongation near end of chimera
            string strChiRet = "";
            overlapExt = new OverlapString();
            for (shift = 0; shift < tailLen; shift++)
            {
                string subContig = strAlignRet.Substring(0, strAlignRet.Length - shift);
                if (subContig.Length <= paras.indexLen)
                    break;

                string indexStr = subContig.Substring(subContig.Length - paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(false, indexStr);
                List<int> readIDs = dh.GetFollowersLeft(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigEnd = subContig.Substring(0, subContig.Length - paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        int lenRead = readCache.GetRead(readIDInc).Length;
                        if (shift + lenRead > tailLen)
                        {
                            string readStrInc = readCache.GetReadString(readIDInc);
                            if (readStrInc.Length >= subContig.Length)
                            {
                                string readSubContig = readStrInc.Substring(0, readStrInc.Length - paras.indexLen);

                                int mismatchCnt = Matching.MatchChildLeft(subContigEnd, readSubContig);
                                if (mismatchCnt <= 0)
                                {
                                    if (!hashIncluderead.Contains(readIDInc)) hashIncluderead.Add(readIDInc);
                                    if (readStrInc.Length > subContig.Length)
                                    {
                                        string strExcess = readStrInc.Substring(0, readStrInc.Length - subContig.Length);
                                        string strAdd = EbarUtility.TrimEmptyLeft(strExcess);
                                        if (strAdd.Length > 0)
                                        {
                                            int copies = dh.GetReadCount(readIDInc);
                                            overlapExt.AddExtensionSequenceLeft(strAdd, copies);
                                        }
                                    }
                                }
                            }
                        }

                    }

                }
            }

            if (overlapExt.Length > 0)
            {
                strChiRet = overlapExt.ToString();
            }

            foreach (int readIDInc in hashIncluderead)
            {
                if (!dh.IsReadChimeric(readIDInc))
                {
                    dh.SetReadChimeric(readIDInc);
                }
            }
            writer.WriteChimera(strChiRet.Length + escapeLen, hashIncluderead.Count, strChiRet + strAlignRet + htrim);
            return true;
        }

        /// <summary>
        /// Extends strSeg rightward for at most max(strSeg.Length, nChimericSegLen) steps, using
        /// followers within Matching.ToleranceErrors for paras.errorTol, and stops once
        /// nChimericSegLen bases have been gained. Every accepted follower is marked used as a side
        /// effect. A 100-base read with nChimericSegLen 150 scans up to 150 steps and stops at 250
        /// bases.
        /// </summary>
        private string EnlongateSeqRight(string strSeg,int copies)
        {
            OverlapString ovlapSeg = new OverlapString(strSeg, copies);
            int testExtlen = strSeg.Length > paras.nChimericSegLen ? strSeg.Length : paras.nChimericSegLen;
            for (int kk = 0; kk < testExtlen; kk++)
            {
                string subContig = ovlapSeg.Substring(kk);
                if (subContig.Length <= paras.indexLen)
                    break;

                string indexStr = subContig.Substring(0, paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(true, indexStr);
                List<int> readIDs = dh.GetFollowersRight(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigEnd = subContig.Substring(paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        string readStrInc = dh.GetRead(readIDInc).ToString();
                        if (readStrInc.Length >= subContig.Length)
                        {
                            string readSubContigEnd = readStrInc.Substring(paras.indexLen);
                            int alowError = Matching.ToleranceErrors(subContigEnd.Length, readSubContigEnd.Length, paras.errorTol);
                            int mismatchCnt = Matching.MatchChildRight(subContigEnd, readSubContigEnd);
                            if (mismatchCnt <= alowError)
                            {
                                dh.SetReadUsed(readIDInc);
                                int countInc = dh.GetReadCount(readIDInc);
                                ovlapSeg.InsertReadToSequenceRight(readStrInc, kk,countInc);
                            }
                        }
                    }
                    // The length stop is checked only at steps that had followers.
                    if(ovlapSeg.Length >= strSeg.Length + paras.nChimericSegLen)
                    {
                        break;
                    }
                }
            }
            return ovlapSeg.ToString();
        }

        /// <summary>
        /// Leftward mirror of EnlongateSeqRight, with the same side effect of marking accepted
        /// reads used.
        /// </summary>
        private string EnlongateSeqLeft(string strSeg,int copies)
        {
            OverlapString ovlapSeg = new OverlapString(strSeg,copies);
            int testExtlen = strSeg.Length > paras.nChimericSegLen ? strSeg.Length : paras.nChimericSegLen;
            for (int kk = 0; kk < testExtlen; kk++)
            {
                string subContig = ovlapSeg.Substring(0,ovlapSeg.Length-kk);
                if (subContig.Length <= paras.indexLen)
                    break;

                string indexStr = subContig.Substring(subContig.Length - paras.indexLen);
                int indexCode = IntCoding.IndexStringToCode(false, indexStr);
                List<int> readIDs = dh.GetFollowersLeft(indexCode, subContig);
                if (readIDs != null)
                {
                    string subContigEnd = subContig.Substring(0, subContig.Length - paras.indexLen);

                    foreach (int readIDInc in readIDs)
                    {
                        string readStrInc = dh.GetRead(readIDInc).ToString();
                        if (readStrInc.Length >= subContig.Length)
                        {
                            string readSubContigEnd = readStrInc.Substring(0, readStrInc.Length - paras.indexLen);
                            int alowError = Matching.ToleranceErrors(subContigEnd.Length, readSubContigEnd.Length, paras.errorTol);
                            int mismatchCnt = Matching.MatchChildLeft(subContigEnd, readSubContigEnd);

                            if (mismatchCnt <= alowError)
                            {
                                dh.SetReadUsed(readIDInc);
                                int countInc = dh.GetReadCount(readIDInc);
                                ovlapSeg.InsertReadToSequenceLeft(readStrInc, kk, countInc);
                            }
                        }
                    }
                    if(ovlapSeg.Length >= strSeg.Length + paras.nChimericSegLen)
                    {
                        break;
                    }
                }
            }
            return ovlapSeg.ToString();
        }

        /// <summary>
        /// For each recorded chimeric position whose read is neither used nor flagged, extends the
        /// read both ways and writes the joined sequence. The splice position is moved by the left
        /// extension: a 100-base read grown to 180 on the left with splicePos 40 gives 120. The
        /// extensions mark reads used, so a later entry whose read was pulled in is skipped.
        /// </summary>
        public void FinalChimeraCheck()
        {
            foreach (ChimericPos chiPos in dh.listChimericPos)
            {
                if (dh.readUsage[chiPos.readID] == false && !dh.IsReadChimeric(chiPos.readID))
                {
                    int copies = dh.GetReadCount(chiPos.readID);
                    string strRead = dh.GetRead(chiPos.readID).ToString();
                    string strLeft = EnlongateSeqLeft(strRead, copies);
                    string strRight = EnlongateSeqRight(strRead, copies);
                    int pos = strLeft.Length - strRead.Length + chiPos.splicePos;
                    string readChiRet = strLeft + strRight.Substring(strRead.Length);
                    writer.WriteChimera(pos, readChiRet);
                }
            }
        }

        /// <summary>
        /// For each read ID from 1 to SerialCount that selfRCControl.IsSelfRCID rejects, a used
        /// read adds its copy count to spot usage, and each used mate from GetMatesLeft on the ID
        /// and on its negation adds its pair count. Pair usage is halved by integer division when
        /// paras.bDirectional is false, so 7 becomes 3.
        /// </summary>
        public void FinalCountUsage()
        {
            long usageSpot = 0, usagePair = 0;
            for (int readIDAbs = 1; readIDAbs <= dh.readSet.SerialCount; readIDAbs++)
            {
                if ((dh.selfRCControl.IsSelfRCID(readIDAbs) == false))
                {
                    if (dh.IsReadUsed(readIDAbs))
                    {
                        usageSpot += dh.GetReadCount(readIDAbs);
                        List<Mates> curMates = dh.GetMatesLeft(readIDAbs);
                        foreach (Mates mate in curMates)
                        {
                            if (dh.IsReadUsed(mate.pairID))
                            {
                                usagePair += mate.pairCount;
                            }
                        }
                        curMates = dh.GetMatesLeft(-readIDAbs);
                        foreach (Mates mate in curMates)
                        {
                            if (dh.IsReadUsed(mate.pairID))
                            {
                                usagePair += mate.pairCount;
                            }
                        }
                    }
                }
            }
            if (paras.bDirectional == false) { usagePair = usagePair / 2; }
            statistics.SetSpotUsage(usageSpot, usagePair);
        }

        /// <summary>
        /// Checks every unused, unflagged, complete read that selfRCControl does not mark. It grows
        /// a right and a left wall in lockstep, one shift per pass, from followers with at most 1
        /// mismatch (single-copy reads, or exact matches). A side freezes once it meets an
        /// already-used read. If both sides meet used reads within 1000 shifts and at least
        /// indexLen steps, every gathered read is marked used and the walls are written joined.
        /// </summary>
        public void FinalChimeraCheckOld()
        {
            ReadCache cache = new ReadCache(dh.readSet);
            for (int readID = 1; readID <= dh.readSet.SerialCount; readID++)
            {
                if (!dh.IsReadUsed(readID) &&
                    !dh.IsReadChimeric(readID) &&
                    !dh.IsIncomplete(readID) &&
                    !dh.selfRCControl.IsSelfRCID(readID))
                {
                    int shift = 0;
                    int readCount = dh.GetReadCount(readID);
                    string readStr = cache.GetReadString(readID);
                    OverlapString overlapWallRight = new OverlapString(readStr,readCount);
                    OverlapString overlapWallLeft = new OverlapString(readStr,readCount);
                    string matchRight = null;
                    string matchLeft = null;
                    List<int> dictAlignRead = new List<int>();
                    dictAlignRead.Add(readID);

                    // Totals copies: 1 for the starting read plus the count of each gathered read.
                    int countDict = 1;

                    while (matchRight == null || matchLeft == null)
                    {
                        ++shift;

                        if (matchRight == null)
                        {
                            string subContig = overlapWallRight.Substring(shift);
                            if (subContig.Length < paras.indexLen + 1)
                            {
                                // Running out of k-mer on either side ends the trace for both
                                // sides.
                                break;
                            }

                            string indexStr = subContig.Substring(0, paras.indexLen);
                            int indexCode = IntCoding.IndexStringToCode(true, indexStr);
                            string nucleotideNext = dh.GetLookAheadStringRight(subContig);

                            int nucleotideNextCode = -1;
                            if (nucleotideNext != null)
                            {
                                nucleotideNextCode = IntCoding.IndexStringToCode(true, nucleotideNext);
                            }

                            List<int> readIDs = dh.GetRightFollowers(indexCode, nucleotideNextCode);

                            if (readIDs != null)
                            {
                                // remove the prefix indexLen nucleotides
                                string subContigEnd = subContig.Substring(paras.indexLen);

                                foreach (int readIDInc in readIDs)
                                {
                                    string readStrInc = cache.GetReadString(readIDInc);

                                    if (readStrInc.Length >= subContig.Length)
                                    {
                                        string readSubContig = readStrInc.Substring(paras.indexLen);
                                        int countInc = dh.GetReadCount(readIDInc);

                                        int mismatchCnt = Matching.MatchChildRight(subContigEnd, readSubContig);
                                        if (mismatchCnt > 1)
                                        {
                                            continue;
                                        }

                                        // Multi-copy reads with exactly 1 mismatch are ignored. A
                                        // used read still extends the wall as well as freezing
                                        // this side.
                                        if ((countInc <= 1) || (mismatchCnt <= 0))//single copy read or exact match
                                        {
                                            if (dh.IsReadUsed(readIDInc))
                                            {
                                                matchRight = readStrInc;
                                            }

                                            overlapWallRight.AddBasesFromHead(shift, readStrInc, countInc);
                                            dictAlignRead.Add(readIDInc);
                                            countDict += countInc;
                                        }

                                    } // endif (readStr.Length >= strContig.Length)

                                }

                            } // endif (readIDs != null)

                        }

                        if (matchLeft == null)
                        {
                            string subContig = overlapWallLeft.Substring(0, overlapWallLeft.Length - shift);
                            if (subContig.Length < paras.indexLen + 1)
                            {
                                break;
                            }

                            string indexStr = subContig.Substring(subContig.Length - paras.indexLen);
                            int indexCode = IntCoding.IndexStringToCode(false, indexStr);
                            string nucleotidePrev = dh.GetLookAheadStringLeft(subContig);

                            int nucleotidePrevCode = -1;
                            if (nucleotidePrev != null)
                            {
                                nucleotidePrevCode = IntCoding.IndexStringToCode(false, nucleotidePrev);
                            }

                            List<int> readIDs = dh.GetLeftFollowers(indexCode, nucleotidePrevCode);

                            if (readIDs != null)
                            {
                                // remove the postfix indexLen nucleotides
                                string subContigEnd = subContig.Substring(0, subContig.Length - paras.indexLen);
                                foreach (int readIDInc in readIDs)
                                {
                                    string readStrInc = cache.GetReadString(readIDInc);
                                    if (readStrInc.Length >= subContig.Length)
                                    {
                                        string readSubContig = readStrInc.Substring(0, readStrInc.Length - paras.indexLen);
                                        int countInc = dh.GetReadCount(readIDInc);

                                        int mismatchCnt = Matching.MatchChildLeft(subContigEnd, readSubContig);
                                        if (mismatchCnt > 1)
                                        {
                                            continue;
                                        }

                                        if ((countInc <= 1) || (mismatchCnt <= 0))//single copy read or exact match
                                        {
                                            if (dh.IsReadUsed(readIDInc))
                                            {
                                                matchLeft = readStrInc;
                                            }

                                            overlapWallLeft.AddBasesFromTail(shift, readStrInc, countInc);
                                            dictAlignRead.Add(readIDInc);
                                            countDict += countInc;
                                        }

                                    } // endif (readStr.Length >= strContig.Length)
                                }
                            }
                        }

                        if (shift > 1000)
                        {
                            break;
                        }

                    }
                    if (matchRight != null && matchLeft != null && shift >= paras.indexLen)
                    {
                        foreach (int readIDInc in dictAlignRead)
                        {
                            dh.readUsage[readIDInc] = true;
                        }

                        // The reported position is the left wall length minus half the read: a
                        // 300-base left wall and a 100-base read give 250.
                        int pos = overlapWallLeft.Length - readStr.Length / 2;
                        string readChiRet = overlapWallRight.ToString() + overlapWallLeft.Substring(readStr.Length);
                        writer.WriteChimera(pos, countDict, readChiRet);
                    }
                }

            }
        }
        #endregion

    }
    #endregion
}
