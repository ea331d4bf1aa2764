/*
 * Turns paired sequencing reads into the lookup tables that later assembly code reads from dh.
 * Build either reloads a stored zip index or scans each pair of read files. The scan trims every
 * read to start at its first N-free window of indexLen bases, maps each read to an ID through
 * readMap, tallies read pairs in a PairMap, and counts the indexLen-long end keys in
 * MultiDictionary counters. Those counts then decide which end keys are indexed per read and which
 * are marked as short repeat strings. When assembling, they also decide which pairs enter the seed
 * queue. The counters and the pair map used are set to null once indexing ends, and Close releases
 * whichever zip stream SaveIndex or LoadIndex opened.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Ionic.Zip;

using GardaNix.GSLib;

namespace GardaNix.EbarDenovo
{
    /// <summary>
    /// Holds the temporary tallies (pair maps and key counters) between the scan and the index
    /// build. Its public entry points are Build, FinishIndexingAndMapping and Close.
    /// </summary>
    class EbarIndexing
    {
        /// <summary>
        /// Run parameters. This class also writes back into them: bUpdateIndex in Build, and
        /// maxReadLen and minReadLen in the index builders.
        /// </summary>
        EbarParas paras;
        DataHouse dh;
        EbarWriter writer;
        EbarStatistics statistics;

        /// <summary>
        /// SaveIndex or LoadIndex opens these, and they stay open until Close. A DotNetZip
        /// ZipOutputStream only completes the archive when it is closed, so Close must run after
        /// SaveIndex.
        /// </summary>
        private ZipInputStream zipInputStream = null;
        private ZipOutputStream zipOutputStream = null;

        /// <summary>
        /// Only one map is filled per run: the directional map when paras.bDirectional is set, the
        /// mutual map otherwise.
        /// </summary>
        PairMap mapPairDirectional = new PairMap(true);
        PairMap mapPairMutual = new PairMap(false);

        /// <summary>
        /// Counts of each end-key code. The right counter is only created for directional scans or
        /// directional loads, so otherwise it stays null.
        /// </summary>
        MultiDictionary mdictKeyCounterLeft;
        MultiDictionary mdictKeyCounterRight;

        /// <summary>
        /// Changed only by ConnectReads. normal counts accepted joins; anomaly counts cases where
        /// readRight's tail turns up in readLeft instead.
        /// </summary>
        int normal, anomaly;

        int indexLen;

        /// <summary>
        /// Field separators for the pair and key lines that SaveIndex writes space-separated and
        /// LoadIndex splits.
        /// </summary>
        char[] delimiter = {' ', ','};

        /// <summary>
        /// Only stores references and caches indexLen; nothing is read until Build.
        /// </summary>
        public EbarIndexing(EbarParas paras, DataHouse dh, EbarWriter writer, EbarStatistics statistics)
        {
            this.paras = paras;
            this.dh = dh;
            this.writer = writer;
            this.indexLen = paras.indexLen;

            this.statistics = statistics;

        }

        /// <summary>
        /// Runs the steps in a fixed order: fill readMap, the key counters and one pair map;
        /// convert readMap into readSet; optionally save; then build indices. It returns false
        /// before saving or indexing when neither pair map received a pair. For example, this
        /// happens when no spot had an N-free key window in both of its reads.
        /// </summary>
        public bool Build()
        {
            dh.listReadSource = paras.listReadSource;
            // bUpdateIndex ends up true exactly when the maps below are rebuilt from the read
            // files rather than loaded from the stored zip.
            paras.bUpdateIndex = !paras.bValidStoredZipFile;

            string msg = "Scan reads (Bulks of 100000 spots) ...";
            writer.WriteLine(msg);
            // Exactly one of these three fills the maps. LoadIndex picks the pair map by
            // bDirectional the same way the scans do, so everything after this point reads the
            // same fields either way.
            if (paras.bValidStoredZipFile)
            {
                LoadIndex();
            }
            else if (paras.bDirectional)
            {
                BuildReadMapDirectional();
            }
            else
            {
                BuildReadMap();
            }
            writer.WriteLine(" Fin");

            // convert to multi table
            if (mapPairDirectional.Count > 0)
            {
                // readSet must exist before SaveIndex and the index builders, which take serial
                // counts, lengths and compact strings from it.
                dh.readSet = dh.readMap.ToReadSet();
            }
            else
            {
                dh.readSet = dh.readMap.ToReadSet();
            }

            // Both maps are checked because a run fills only one of them.
            if (mapPairDirectional.Count == 0 && mapPairMutual.Count == 0)
            {
                msg = "No valid reads";
                writer.Write(msg);
                return false;
            }

            // Saving has to happen before the index builders, since they set the key counters and
            // the pair map to null when they finish.
            if (paras.bSave || paras.NeedSaveIndex())
            {
                SaveIndex();
            }

            msg = "Build indices        ...";
            writer.Write(msg);
            // The builder must match the scan that filled the maps. The directional one uses
            // mapPairDirectional and both key counters.
            if (paras.bDirectional)
            {
                BuildIndicesAndPairsDirectional();
            }
            else
            {
                BuildIndicesAndPairs();
            }
            writer.WriteLine(" Fin");

            return true;
        }
        #region Reads comparer

        /// <summary>
        /// Compares a read with its own reverse complement: bytes from the front (i) against
        /// complemented bytes from the back (j). It returns -1 if the read is smaller, 1 if larger,
        /// and 0 if the read equals its reverse complement. For example, 'AAC' gives complement of
        /// C = 'G' &gt; 'A', so -1. 'ACGT' matches at every step up to i = Length/2, so 0. The
        /// result steers readMap.MapTo, and 0 also triggers PutSelfRC.
        /// </summary>
        int CompareToRC(byte[] rawRead)
        {
            int i = 0;
            int j = rawRead.Length - 1;
            while (i <= rawRead.Length / 2)
            {
                byte n1 = RCNucleotide(rawRead[j]);
                if (n1 > rawRead[i])
                {
                    return -1;
                }
                if (n1 < rawRead[i])
                {
                    return 1;
                }
                i++;
                j--;
            }
            return 0;
        }

        /// <summary>
        /// Complements one ASCII base, keeping its case. N stays N, and any other byte becomes 'A'.
        /// </summary>
        byte RCNucleotide(byte N)
        {
            switch ((char)N)
            {
                case 'A': return (byte)'T';
                case 'C': return (byte)'G';
                case 'G': return (byte)'C';
                case 'T': return (byte)'A';
                case 'a': return (byte)'t';
                case 'c': return (byte)'g';
                case 'g': return (byte)'c';
                case 't': return (byte)'a';
                case 'N': return (byte)'N';
                case 'n': return (byte)'n';
                default: return (byte)'A';
            }
        }

        #endregion



        int abs(int a)
        {
            return (a<0) ? -a : a;
        }

        #region File/file or File/container



        /// <summary>
        /// Strips the directory part at the last backslash, otherwise at the last slash. A
        /// separator at index 0 does not count, so "/reads.fq" comes back unchanged.
        /// </summary>
        String ShortFileName(String filename)
        {
            int index = filename.LastIndexOf('\\');
            if (index > 0)
            {
                return filename.Substring(index + 1);
            }
            index = filename.LastIndexOf('/');
            if (index > 0)
            {
                return filename.Substring(index + 1);
            }
            return filename;
        }

        #endregion

        /// <summary>
        /// Adds one occurrence of a key code. Negative codes are skipped, matching the codeKey
        /// &gt;= 0 checks used when indexing.
        /// </summary>
        void AddKeyOccurrenceLeft(int keyCode)
        {
            if (keyCode < 0)
            {
                return;
            }
            mdictKeyCounterLeft.Add(keyCode, 1);
        }

        void AddKeyOccurrenceRight(int keyCode)
        {
            if (keyCode < 0)
            {
                return;
            }
            mdictKeyCounterRight.Add(keyCode, 1);
        }
        #region Preparation of reads by reading datasets, removing unreliable part and leaving reliable subpart
        // (In cases where bidirectional reads are not enabled)
        void BuildReadMap()
        {
            // Non-directional scan. A spot is line n of file 1 together with line n of file 2, and
            // each source stops when either file runs out, so extra lines in the longer file are
            // never read.
            dh.readMap = new ReadMapMulti();
            mdictKeyCounterLeft = new MultiDictionary();

            INgsReader rawReaderL, rawReaderR;


            // A progress number is printed every 100000 spots of the current source. The number
            // shown is the running total over all sources divided by 100000.
            int outputUnit = 100000;
            long totalSpot = 0;
            long validSpot = 0;

            for (int i0 = 0; i0 < paras.listReadSource.Count; i0++)
            {
                ReadSource readSource = paras.listReadSource[i0];
                // Without bCheckFilenameExt, the format string from paras is passed to the factory
                // for both files.
                if (paras.bCheckFilenameExt)
                {
                    rawReaderL = NgsReaderFactory.OpenFile(readSource.fileName1);
                    rawReaderR = NgsReaderFactory.OpenFile(readSource.fileName2);
                }
                else
                {
                    rawReaderL = NgsReaderFactory.OpenFile(readSource.fileName1, paras.strDataFormat);
                    rawReaderR = NgsReaderFactory.OpenFile(readSource.fileName2, paras.strDataFormat);
                }

                byte[] lineIn0 = rawReaderL.ReadSeqLine();
                byte[] lineIn1 = rawReaderR.ReadSeqLine();

                writer.WriteLine("Loading from: {0} {1}", ShortFileName(readSource.fileName1), ShortFileName(readSource.fileName2));
                // nSpots counts every spot of this source, kept or not.
                readSource.nSpots = 0;
                while (lineIn0 != null && lineIn1 != null)
                {
                    readSource.nSpots++;
                    totalSpot++;
                    int L = 0, R = 0;

                    if (readSource.nSpots % outputUnit == 0)
                    {
                        writer.Write("{0} ", totalSpot / outputUnit);
                    }


                    int codeL, codeR;
                    // A spot is kept only if both reads have a window of indexLen non-'N' bases
                    // that FindKeyPosition can reach. Each read is then cut so that window starts
                    // at position 0.
                    int kpL = FindKeyPosition(paras.indexLen, lineIn0);
                    int kpR = FindKeyPosition(paras.indexLen, lineIn1);
                    if (kpL>=0 && kpR>=0)
                    {
                        if(kpL>0) lineIn0=KeyShift(kpL,lineIn0);
                        if(kpR>0) lineIn1=KeyShift(kpR,lineIn1);
                        
                        readSource.nValidSpots++;
                        validSpot++;

                        // Each read is mapped to an ID using its comparison with its reverse
                        // complement. Reads equal to their own reverse complement are registered
                        // with PutSelfRC, so dh.IsSelfRCID can later keep pairs touching them out
                        // of the seed queue.
                        int cmpResult = CompareToRC(lineIn0);
                        L = dh.readMap.MapTo(lineIn0, cmpResult);
                        if (cmpResult == 0)
                        {
                            dh.PutSelfRC(L);
                        }
                        cmpResult = CompareToRC(lineIn1);
                        R  = dh.readMap.MapTo(lineIn1, cmpResult);
                        if (cmpResult == 0)
                        {
                            dh.PutSelfRC(R);
                        }
                        int L1, R1;
                        // The pair is normalised: the smaller ID comes first and the other ID is
                        // replaced by dh.ReverseComplement of itself. The same spot with its files
                        // swapped therefore lands on the same key; for example, L=7, R=3 and L=3,
                        // R=7 both give (3, dh.ReverseComplement(7)).
                        if (L < R)
                        {
                            L1 = L;
                            R1 = dh.ReverseComplement(R);
                        }
                        else
                        {
                            L1 = R;
                            R1 = dh.ReverseComplement(L);
                        }
                        // A pair seen again only raises its Count, so Count is the number of spots
                        // behind the pair.
                        PairInfo pi = mapPairMutual.GetPairInfo(L1, R1);
                        if (pi == null)
                        {
                            mapPairMutual.AddPair(L1, R1);
                        }
                        else
                        {
                            pi.Count++;
                        }
                        
                        // store index read left
                        codeL = IntCoding.GetLeftIndexCode(lineIn0, paras.indexLen);
                        // In this mode both end keys of both reads go into the left counter, which
                        // is the only counter BuildIndicesAndPairs consults.
                        AddKeyOccurrenceLeft(codeL);
                        codeL = IntCoding.GetRightIndexCode(lineIn0, paras.indexLen);
                        AddKeyOccurrenceLeft(codeL);

                        // store index read right
                        codeR = IntCoding.GetLeftIndexCode(lineIn1, paras.indexLen);
                        AddKeyOccurrenceLeft(codeR);
                        codeR = IntCoding.GetRightIndexCode(lineIn1, paras.indexLen);
                        AddKeyOccurrenceLeft(codeR);
                    }
                    lineIn0 = rawReaderL.ReadSeqLine();
                    lineIn1 = rawReaderR.ReadSeqLine();
                }
                rawReaderL.Finish();
                rawReaderR.Finish();
                // These totals are overwritten after each source with running values, so after the
                // last source they cover all sources. pairCount is twice the number of distinct
                // pairs.
                dh.spotCount = totalSpot;
                dh.pairCount = mapPairMutual.MapCount * 2;
                writer.WriteLine(" EOF");
            }
        }

        /// <summary>
        /// Directional scan. It uses the same spot loop and trimming as BuildReadMap, but always
        /// opens files through the one-argument OpenFile. It does not normalise pairs, and it
        /// splits end keys between the left and right counters according to paras.StrainSpecType.
        /// </summary>
        void BuildReadMapDirectional()
        {
            dh.readMap = new ReadMapMulti();
            mdictKeyCounterLeft = new MultiDictionary();
            mdictKeyCounterRight = new MultiDictionary();

            INgsReader rawReaderL, rawReaderR;


            int outputUnit = 100000;
            int totalSpot = 0;
            int validSpot = 0;

            for (int i0 = 0; i0 < paras.listReadSource.Count; i0++)
            {
                ReadSource readSource = paras.listReadSource[i0];
                rawReaderL = NgsReaderFactory.OpenFile(readSource.fileName1);
                rawReaderR = NgsReaderFactory.OpenFile(readSource.fileName2);

                byte[] lineIn0 = rawReaderL.ReadSeqLine();
                byte[] lineIn1 = rawReaderR.ReadSeqLine();

                writer.WriteLine("Loading from: {0} {1}", ShortFileName(readSource.fileName1), ShortFileName(readSource.fileName2));
                readSource.nSpots = 0;
                while (lineIn0 != null && lineIn1 != null)
                {
                    readSource.nSpots++;
                    totalSpot++;
                    int L = 0, R = 0;

                    if (readSource.nSpots % outputUnit == 0)
                    {
                        writer.Write("{0} ", totalSpot / outputUnit);
                    }

                    int codeL,codeR;
                    int kpL = FindKeyPosition(paras.indexLen, lineIn0);
                    int kpR = FindKeyPosition(paras.indexLen, lineIn1);
                    if (kpL >= 0 && kpR >= 0)
                    {
                        if (kpL > 0) lineIn0 = KeyShift(kpL, lineIn0);
                        if (kpR > 0) lineIn1 = KeyShift(kpR, lineIn1);

                        readSource.nValidSpots++;
                        validSpot++;

                        int cmpResult = CompareToRC(lineIn0);
                        L = dh.readMap.MapTo(lineIn0, cmpResult);
                        if (cmpResult == 0)
                        {
                            dh.PutSelfRC(L);
                        }
                        cmpResult = CompareToRC(lineIn1);
                        R = dh.readMap.MapTo(lineIn1, cmpResult);
                        if (cmpResult == 0)
                        {
                            dh.PutSelfRC(R);
                        }
                        int L1, R1;

                        // StrainSpecType 1 stores the pair as (R, dh.ReverseComplement(L)), and 2
                        // stores it as (L, dh.ReverseComplement(R)). Each type sends the opposite
                        // ends of the two reads to the left counter. Any other value still counts
                        // the spot as valid but records no pair and no keys.
                        switch (paras.StrainSpecType)
                        {
                            case 1:
                                L1  = R;
                                R1 = dh.ReverseComplement(L);
                                mapPairDirectional.AddPair(L1, R1);
                                
                                // store index read left
                                codeL = IntCoding.GetRightIndexCode(lineIn0, paras.indexLen);
                                AddKeyOccurrenceLeft(codeL);
                                codeL = IntCoding.GetLeftIndexCode(lineIn0, paras.indexLen);
                                AddKeyOccurrenceRight(codeL);

                                // store index read right
                                codeR = IntCoding.GetLeftIndexCode(lineIn1, paras.indexLen);
                                AddKeyOccurrenceLeft(codeR);
                                codeR = IntCoding.GetRightIndexCode(lineIn1, paras.indexLen);
                                AddKeyOccurrenceRight(codeR);
                                break;
                            case 2:
                                L1 = L;
                                R1 = dh.ReverseComplement(R);
                                mapPairDirectional.AddPair(L1, R1);

                                // store index read left
                                {
                                    codeL = IntCoding.GetLeftIndexCode(lineIn0, paras.indexLen);
                                    AddKeyOccurrenceLeft(codeL);
                                    codeL = IntCoding.GetRightIndexCode(lineIn0, paras.indexLen);
                                    AddKeyOccurrenceRight(codeL);

                                    // store index read right
                                    codeR = IntCoding.GetRightIndexCode(lineIn1, paras.indexLen);
                                    AddKeyOccurrenceLeft(codeR);
                                    codeR = IntCoding.GetLeftIndexCode(lineIn1, paras.indexLen);
                                    AddKeyOccurrenceRight(codeR);
                                }
                                break;
                            default:
                                break;
                        }
                    }


                    lineIn0 = rawReaderL.ReadSeqLine();
                    lineIn1 = rawReaderR.ReadSeqLine();
                }

                rawReaderL.Finish();
                rawReaderR.Finish();
                dh.spotCount = totalSpot;
                // Here pairCount is MapCount itself, not doubled as in the non-directional scan.
                dh.pairCount = mapPairDirectional.MapCount;
                writer.WriteLine(" EOF");
            }
        }

        #endregion

        #region Secondary Assistant Function

        /// <summary>
        /// String form used for repeat keys. It fills the output from the back, so 'AACG' becomes
        /// 'CGTT'. Anything other than uppercase A, C, G or T, including lowercase letters, becomes
        /// 'N'.
        /// </summary>
        private string ReverseComplement(string seqStr)
        {
            char[] seqChar = new char[seqStr.Length];
            int i = 0;
            int j = seqChar.Length - 1;
            for (; i < seqStr.Length; i++,j--)
            {
                switch (seqStr[i])
                {
                    case 'A' :
                        seqChar[j] = 'T';
                        break;
                    case 'C':
                        seqChar[j] = 'G';
                        break;
                    case 'G':
                        seqChar[j] = 'C';
                        break;
                    case 'T':
                        seqChar[j] = 'A';
                        break;
                    default :
                        seqChar[j] = 'N';
                        break;
                }
            }
            return new string(seqChar);
        }
        /// <summary>
        /// Homopolymer probe: 'A' repeated nLen times, for example 'AAAA' for 4.
        /// </summary>
        private string RepeatSeqeunceAA(int nLen)
        {
            char[] seqChar = new char[nLen];
            for (int i = 0; i < nLen; i++)
            {
                seqChar[i] = 'A';
            }
            return new string(seqChar);
        }
        /// <summary>
        /// Alternating probe starting with 'A'; for example, nLen 5 gives 'ATATA'.
        /// </summary>
        private string RepeatSeqeunceAT(int nLen)
        {
            char[] seqChar = new char[nLen];
            for (int i = 0; i < nLen; i++)
            {
                if ((i % 2) == 0)
                {
                    seqChar[i] = 'A';
                }
                else
                {
                    seqChar[i] = 'T';
                }
            }
            return new string(seqChar);
        }
        #endregion

        #region Index & Mapping

        /// <summary>
        /// Non-directional index build; it must run after readSet exists. It records every pair in
        /// readMateLeft, classifies end keys by count, and indexes each read's tail under serialID
        /// and its head under -serialID in readIndexLeft, skipping keys that are too frequent. It
        /// then nulls the key counter and mapPairMutual, so a second call returns at the first
        /// check.
        /// </summary>
        void BuildIndicesAndPairs()
        {
            // Nothing is indexed when no key was counted. readMateLeft and readIndexLeft are then
            // left unset.
            if (mdictKeyCounterLeft == null || mdictKeyCounterLeft.KeyCount()==0)
            {
                return;
            }

            // Each pair is stored twice below, once more with its IDs swapped and negated, so both
            // sizes passed to ReadMate are doubled.
            int totalReadNum = dh.readSet.SerialCount*2;
            int totalPairNum = mapPairMutual.MapCount*2;
            dh.readMateLeft = new ReadMate(totalReadNum, totalPairNum);

            PairInfo[] pairInfo = mapPairMutual.GetAllPairInfo();
            int ID1, ID2;
            foreach (PairInfo pi in pairInfo)
            {
                ID1 = pi.readID1;
                ID2 = pi.readID2;
                // The second Store records the pair swapped with both IDs negated. Both reads'
                // counts are raised by the pair's Count, so a read that is in several pairs
                // accumulates all of their counts.
                dh.readMateLeft.Store(ID2, ID1, pi.Count);
                dh.readMateLeft.Store(-ID1, -ID2, pi.Count);
                dh.readSet.AddCount(ID1, pi.Count);
                dh.readSet.AddCount(ID2, pi.Count);
            }
            dh.serialCount = dh.readSet.SerialCount;


            // The repeat threshold is the larger count of the all-A key and the alternating A/T
            // key, raised to at least nIndexLevelRepeat. For example, counts 500 and 800 with
            // nIndexLevelRepeat 1000 give 1000, while counts 5000 and 800 give 5000.
            string stringHighRepeat = RepeatSeqeunceAA(paras.indexLen);
            string stringMultipleRepeat = RepeatSeqeunceAT(paras.indexLen);
            int highRepeatKey = IntCoding.IndexStringToCode(true, stringHighRepeat);
            int multipleRepeatKey = IntCoding.IndexStringToCode(true, stringMultipleRepeat);

            int keyThreshold = 0;
            if (mdictKeyCounterLeft.ContainsKey(highRepeatKey))
            {
                keyThreshold = mdictKeyCounterLeft.GetCount(highRepeatKey);
            }
            if (mdictKeyCounterLeft.ContainsKey(multipleRepeatKey) &&
                mdictKeyCounterLeft.GetCount(multipleRepeatKey) > keyThreshold)
            {
                keyThreshold = mdictKeyCounterLeft.GetCount(multipleRepeatKey);
            }

            if (keyThreshold == 0)
            {
                keyThreshold = paras.nIndexLevelRepeat;
            }
            else if (keyThreshold < paras.nIndexLevelRepeat)
            {
                keyThreshold = paras.nIndexLevelRepeat;
            }

            // Keys at or above the threshold are added once to setShortRepeatStrF, and their
            // reverse complements to setShortRepeatStrR. The local tallies only count keys from
            // nIndexLevelUp up to the threshold, and keys below nIndexLevelUp.
            int nHighRepeat = 0;
            int nMultipleRepeat = 0;
            int nHighRepeatCount = 0;
            int nMultipleRepeatCount = 0;
            dh.setShortRepeatStrF = new HashSet<string>();
            dh.setShortRepeatStrR = new HashSet<string>();
            for (int t = 0; t < mdictKeyCounterLeft.ClusterNum; t++)
            {
                foreach (KeyValuePair<int, int> kvp in mdictKeyCounterLeft.dictKeyCounter[t])
                {
                    int keyCode = kvp.Key;
                    int keyCount = kvp.Value;
                    if (keyCount >= keyThreshold)
                    {
                        string seq = IntCoding.CovertCodeToString(keyCode, paras.indexLen);
                        if (!dh.setShortRepeatStrF.Contains(seq))
                        {
                            dh.setShortRepeatStrF.Add(seq);
                            dh.setShortRepeatStrR.Add(ReverseComplement(seq));
                        }
                    }
                    else if (keyCount >= paras.nIndexLevelUp)
                    {
                        nHighRepeat++;
                        nHighRepeatCount += keyCount;
                    }
                    else
                    {
                        nMultipleRepeat++;
                        nMultipleRepeatCount += keyCount;
                    }
                }
            }
            // Each read adds up to two entries. A key seen fewer than nIndexLevelUp times is
            // indexed as is. A key seen less than nIndexLevelRepeat times is indexed only combined
            // with an extension code taken at dh.nLookAheadPos. More frequent keys are not indexed
            // for that read end.
            dh.readIndexLeft = new CodeIndexMulti(dh.readSet.SerialCount);
            int serialID, codeKey;

            for (serialID = 1; serialID <= dh.readSet.SerialCount; serialID++)
            {
                codeKey = dh.readSet.GetCompactString(serialID).TailCode(paras.indexLen);
                if (codeKey >= 0)
                {
                    if (mdictKeyCounterLeft.GetCount(codeKey) < paras.nIndexLevelUp)
                    {
                        dh.readIndexLeft.AddRead(codeKey, serialID);
                    }
                    else if (mdictKeyCounterLeft.GetCount(codeKey) < paras.nIndexLevelRepeat)
                    {
                        int codeExt = 0;
                        if (dh.GetReadLength(serialID) >= dh.nLookAheadLength)
                        {
                            codeExt = dh.readSet.GetCompactString(serialID).ToIntCodeFromTail(dh.nLookAheadPos, paras.indexLen);
                        }
                        // codeExt stays 0 for reads shorter than dh.nLookAheadLength, so such
                        // reads get no entry under a moderately frequent key.
                        if (codeExt > 0)
                        {
                            // The key is shifted above bit 31 and the extension is added. Since
                            // codeExt is a positive int, it fits in the low 31 bits without
                            // touching the key bits. For example, key 5 with extension 9 gives
                            // 5*2^31 + 9 = 10737418249, and any key above 0 yields a value of at
                            // least 2^31.
                            long combCode = ((long)codeKey << 31) + codeExt;
                            dh.readIndexLeft.AddRead(combCode, serialID);
                        }
                    }
                }

                codeKey = dh.readSet.GetCompactString(serialID).HeadCode(paras.indexLen);
                if (codeKey >= 0)
                {
                    if (mdictKeyCounterLeft.GetCount(codeKey) < paras.nIndexLevelUp)
                    {
                        dh.readIndexLeft.AddRead(codeKey, -serialID);
                    }
                    else if (mdictKeyCounterLeft.GetCount(codeKey) < paras.nIndexLevelRepeat)
                    {
                        int codeExt = 0;
                        if (dh.GetReadLength(serialID) >= dh.nLookAheadLength)
                        {
                            codeExt = dh.readSet.GetCompactString(serialID).ToIntCodeFromHead(dh.nLookAheadPos, paras.indexLen);
                            if (codeExt > 0)
                            {
                                long combCode = ((long)codeKey << 31) + codeExt;
                                dh.readIndexLeft.AddRead(combCode, -serialID);
                            }
                        }
                    }
                }
                // The scan also widens the existing paras.maxReadLen and minReadLen bounds to
                // cover every read in readSet.
                int readLen = dh.GetReadLength(serialID);
                if (readLen > paras.maxReadLen)
                {
                    paras.maxReadLen = readLen;
                }
                if (readLen < paras.minReadLen)
                {
                    paras.minReadLen = readLen;
                }
                
            }
            // Once keys are indexed the counter is no longer needed. Nulling it before GC.Collect
            // frees its memory ahead of the seed step.
            mdictKeyCounterLeft = null;
            GC.Collect();

            // Seeds are the pairs in PairInfoDescComparer order, skipping pairs of a read with
            // itself and pairs that touch a self-reverse-complement read. readUsage becomes a
            // fresh ReadAccess sized to the serial count, and pairCount is reset to the number of
            // distinct pairs.
            if (paras.DoAssembly())
            {
                // Creating Seed
                dh.seedQueue = new Queue<PairInfo>();
                ReadAccess readFlags = new ReadAccess(dh.readSet.SerialCount);
                Array.Sort(pairInfo, new PairInfoDescComparer());
                int pairNum = 0;

                foreach(PairInfo info in pairInfo)
                {
                    if (info.readID1 != info.readID2 &&
                        !dh.IsSelfRCID(info.readID1) && !dh.IsSelfRCID(info.readID2))
                    {
                        pairNum += info.Count;
                        dh.seedQueue.Enqueue(info);
                    }
                }

                dh.readUsage = readFlags;
                dh.pairCount = pairInfo.Length;
                pairInfo = null;
            }
            mapPairMutual = null;
            GC.Collect();
        }

        /// <summary>
        /// Directional counterpart of BuildIndicesAndPairs. Pairs go into separate left and right
        /// mate tables, and both key counters feed the repeat sets. A read is indexed only in the
        /// orientations that occur in some pair, and a pair becomes a seed only if neither of its
        /// read IDs was already taken by an earlier pair.
        /// </summary>
        void BuildIndicesAndPairsDirectional()
        {
            if (mdictKeyCounterLeft==null || mdictKeyCounterLeft.KeyCount()==0)
            {
                return;
            }

            int totalReadNum = dh.readSet.SerialCount*2;
            // Each pair is stored once per table here, so the pair count is not doubled.
            int totalPairNum = mapPairDirectional.MapCount;

            dh.readMateLeft = new ReadMate(totalReadNum, totalPairNum);
            dh.readMateRight = new ReadMate(totalReadNum, totalPairNum);

            PairInfo[] pairInfo = mapPairDirectional.GetAllPairInfo();
            int ID1, ID2;
            foreach(PairInfo pi in pairInfo)
            {
                ID1 = pi.readID1;
                ID2 = pi.readID2;
                // Each pair is stored as (ID1, ID2) in readMateRight and as (ID2, ID1) in
                // readMateLeft, so it can be looked up from either read.
                dh.readMateRight.Store(ID1, ID2);
                dh.readMateLeft.Store(ID2, ID1);
                dh.readSet.AddCount(ID1, pi.Count);
                dh.readSet.AddCount(ID2, pi.Count);
            }
            dh.serialCount = dh.readSet.SerialCount;

            // As in BuildIndicesAndPairs, the threshold comes from the left counter only. The same
            // threshold then classifies keys from both counters.
            string stringHighRepeat = RepeatSeqeunceAA(paras.indexLen);
            string stringMultipleRepeat = RepeatSeqeunceAT(paras.indexLen);
            int highRepeatKey      = IntCoding.IndexStringToCode(true, stringHighRepeat);
            int multipleRepeatKey  = IntCoding.IndexStringToCode(true, stringMultipleRepeat);

            int  keyThreshold = 0;
            if (mdictKeyCounterLeft.ContainsKey(highRepeatKey))
            {
                keyThreshold = mdictKeyCounterLeft.GetCount(highRepeatKey);
            }
            if (mdictKeyCounterLeft.ContainsKey(multipleRepeatKey) &&
                mdictKeyCounterLeft.GetCount(multipleRepeatKey) > keyThreshold)
            {
                keyThreshold = mdictKeyCounterLeft.GetCount(multipleRepeatKey);
            }

            if (keyThreshold == 0)
            {
                keyThreshold = paras.nIndexLevelRepeat;
            }
            else if (keyThreshold < paras.nIndexLevelRepeat)
            {
                keyThreshold = paras.nIndexLevelRepeat;
            }

            int nHighRepeat = 0;
            int nMultipleRepeat = 0;
            int nHighRepeatCount = 0;
            int nMultipleRepeatCount = 0;
            dh.setShortRepeatStrF = new HashSet<string>();
            dh.setShortRepeatStrR = new HashSet<string>();

            // Add Repeat Strings 
            for (int t = 0; t < mdictKeyCounterLeft.ClusterNum; t++)
            {
                foreach (KeyValuePair<int, int> kvp in mdictKeyCounterLeft.dictKeyCounter[t])
                {
                    int  keyCode = kvp.Key;
                    int keyCount = kvp.Value;
                    if (keyCount >= keyThreshold)
                    {
                        string seq = IntCoding.CovertCodeToString(keyCode, paras.indexLen);
                        if (!dh.setShortRepeatStrF.Contains(seq))
                        {
                            dh.setShortRepeatStrF.Add(seq);
                            dh.setShortRepeatStrR.Add(ReverseComplement(seq));
                        }
                    }
                    else if (keyCount >= paras.nIndexLevelUp)
                    {
                        nHighRepeat++;
                        nHighRepeatCount += keyCount;
                    }
                    else
                    {
                        nMultipleRepeat++;
                        nMultipleRepeatCount += keyCount;
                    }
                }
            }
            // Right-side keys feed the same sets, so a key that is frequent on either side is
            // marked only once.
            for (int t = 0; t < mdictKeyCounterRight.ClusterNum; t++)
            {
                foreach (KeyValuePair<int, int> kvp in mdictKeyCounterRight.dictKeyCounter[t])
                {
                    int keyCode = kvp.Key;
                    int keyCount = kvp.Value;
                    if (keyCount >= keyThreshold)
                    {
                        string seq = IntCoding.CovertCodeToString(keyCode, paras.indexLen);
                        if (!dh.setShortRepeatStrF.Contains(seq))
                        {
                            dh.setShortRepeatStrF.Add(seq);
                            dh.setShortRepeatStrR.Add(ReverseComplement(seq));
                        }
                    }
                    else if (keyCount >= paras.nIndexLevelUp)
                    {
                        nHighRepeat++;
                        nHighRepeatCount += keyCount;
                    }
                    else
                    {
                        nMultipleRepeat++;
                        nMultipleRepeatCount += keyCount;
                    }
                }
            }




            dh.readIndexLeft = new CodeIndexMulti(dh.readSet.SerialCount);
            dh.readIndexRight = new CodeIndexMulti(dh.readSet.SerialCount);

            int serialID, codeKey;
            for (serialID = 1; serialID <= dh.readSet.SerialCount; serialID++)
            {
                // The forward orientation is indexed only if serialID appears in either mate
                // table, and the reverse orientation only if -serialID does. Forward puts the tail
                // key in the left index and the head key in the right index. Reverse puts the head
                // key in the left index and the tail key in the right index, both under -serialID.
                if (dh.readMateLeft.Exist(serialID) || dh.readMateRight.Exist(serialID))
                {
                    codeKey = dh.readSet.GetCompactString(serialID).TailCode(paras.indexLen);
                    if (codeKey >= 0)
                    {
                        // Left-index entries are filtered by the left counter and right-index
                        // entries by the right counter, using the same nIndexLevelUp and
                        // nIndexLevelRepeat bands as the non-directional build.
                        if (mdictKeyCounterLeft.GetCount(codeKey) < paras.nIndexLevelUp)
                        {
                            dh.readIndexLeft.AddRead(codeKey, serialID);
                        }
                        else if (mdictKeyCounterLeft.GetCount(codeKey) < paras.nIndexLevelRepeat)
                        {
                            int codeExt = 0;
                            if (dh.GetReadLength(serialID) >= dh.nLookAheadLength)
                            {
                                codeExt = dh.readSet.GetCompactString(serialID).ToIntCodeFromTail(dh.nLookAheadPos, paras.indexLen);
                            }
                            if (codeExt > 0)
                            {
                                long combCode = ((long)codeKey << 31) + codeExt;
                                dh.readIndexLeft.AddRead(combCode, serialID);
                            }
                        }
                    }

                    codeKey = dh.readSet.GetCompactString(serialID).HeadCode(paras.indexLen);
                    if (codeKey >= 0)
                    {
                        if (mdictKeyCounterRight.GetCount(codeKey) < paras.nIndexLevelUp)
                        {
                            dh.readIndexRight.AddRead(codeKey, serialID);
                        }
                        else if (mdictKeyCounterRight.GetCount(codeKey) < paras.nIndexLevelRepeat)
                        {
                            int codeExt = 0;
                            if (dh.GetReadLength(serialID) >= dh.nLookAheadLength)
                            {
                                codeExt = dh.readSet.GetCompactString(serialID).ToIntCodeFromHead(dh.nLookAheadPos, paras.indexLen);
                            }
                            if (codeExt > 0)
                            {
                                long combCode = ((long)codeKey << 31) + codeExt;
                                dh.readIndexRight.AddRead(combCode, serialID);
                            }
                        }
                    }
                }

                if (dh.readMateLeft.Exist(-serialID) || dh.readMateRight.Exist(-serialID))
                {
                    codeKey = dh.readSet.GetCompactString(serialID).HeadCode(paras.indexLen);
                    if (codeKey >= 0)
                    {
                        if (mdictKeyCounterLeft.GetCount(codeKey) < paras.nIndexLevelUp)
                        {
                            dh.readIndexLeft.AddRead(codeKey, -serialID);
                        }
                        else if (mdictKeyCounterLeft.GetCount(codeKey) < paras.nIndexLevelRepeat)
                        {
                            int codeExt = 0;
                            if (dh.GetReadLength(serialID) >= dh.nLookAheadLength)
                            {
                                codeExt = dh.readSet.GetCompactString(serialID).ToIntCodeFromHead(dh.nLookAheadPos, paras.indexLen);
                                if (codeExt > 0)
                                {
                                    long combCode = ((long)codeKey << 31) + codeExt;
                                    dh.readIndexLeft.AddRead(combCode, -serialID);
                                }
                            }
                        }
                    }
                    codeKey = dh.readSet.GetCompactString(serialID).TailCode(paras.indexLen);
                    if (codeKey >= 0)
                    {
                        if (mdictKeyCounterRight.GetCount(codeKey) < paras.nIndexLevelUp)
                        {
                            dh.readIndexRight.AddRead(codeKey, -serialID);
                        }
                        else if (mdictKeyCounterRight.GetCount(codeKey) < paras.nIndexLevelRepeat)
                        {
                            int codeExt = 0;
                            if (dh.readSet[-serialID].Length >= dh.nLookAheadLength)
                            {
                                codeExt = dh.readSet[-serialID].ToIntCodeFromTail(dh.nLookAheadPos, paras.indexLen);
                                if (codeExt > 0)
                                {
                                    long combCode = ((long)codeKey << 31) + codeExt;
                                    dh.readIndexRight.AddRead(combCode, -serialID);
                                }
                            }
                        }
                    }
                }


                int readLen = dh.GetReadLength(serialID);
                if (readLen > paras.maxReadLen)
                {
                    paras.maxReadLen = readLen;
                }
                if (readLen < paras.minReadLen)
                {
                    paras.minReadLen = readLen;
                }
            }
            // Both counters are released before the seed step, which needs only the pairs and
            // readSet.
            mdictKeyCounterLeft = null;
            mdictKeyCounterRight = null;
            GC.Collect();

            if (paras.DoAssembly())
            {
                // Creating Seed
                dh.seedQueue = new Queue<PairInfo>();
                ReadAccess readFlags = new ReadAccess(dh.readSet.SerialCount);
                //do duplicated pair removal
                Array.Sort(pairInfo, new PairInfoDescComparer());
                // Pairs are visited in PairInfoDescComparer order, so when two pairs share a read
                // the earlier one wins. For example, if (3,8) comes before (8,12), then (3,8) is
                // queued and flags 3 and 8. Next, (8,12) finds 8 flagged and is counted as
                // filtered, yet it still flags 12.
                int pairsKeptCount = 0, pairsFilteredCount=0, pairNum =0;
                foreach (PairInfo pi in pairInfo)
                {
                    if (pi.readID1 != pi.readID2 &&
                        !dh.IsSelfRCID(pi.readID1) && !dh.IsSelfRCID(pi.readID2))
                    {


                        bool bDuplicated = false;
                        if (readFlags[pi.readID1] == false)
                        {
                            readFlags[pi.readID1] = true;
                        }
                        else
                        {
                            bDuplicated = true;
                        }
                        if (readFlags[pi.readID2] == false)
                        {
                            readFlags[pi.readID2] = true;
                        }
                        else
                        {
                            bDuplicated = true;
                        }
                        if (bDuplicated)
                        {
                            pairsFilteredCount++;
                        }
                        else
                        {
                            pairsKeptCount++;
                            pairNum += pi.Count;
                            dh.seedQueue.Enqueue(pi);
                        }
                    }
                }
                // The flags used for filtering are reset before the same object becomes
                // dh.readUsage.
                readFlags.Reset();
                dh.readUsage = readFlags;
                dh.pairCount = pairInfo.Length;
                pairInfo = null;
            }
            mapPairDirectional = null;
                GC.Collect();
        }

        /// <summary>
        /// Releases readMap after callers are done with it. readSet, which Build created from it,
        /// stays in place.
        /// </summary>
        public void FinishIndexingAndMapping()
        {
            dh.readMap = null;
            GC.Collect();
        }
        #endregion

        /// <summary>
        /// Returns the start of the first run of keyLen consecutive non-'N' bytes that ends before
        /// Length/2 + keyLen and inside the read, or -1 if there is none. For example, keyLen 3
        /// with 'ANNACGT': each N resets the run, and 'ACG' ends at index 5, so the result is 3.
        /// Only uppercase 'N' breaks a run.
        /// </summary>
        int FindKeyPosition(int keyLen, byte[] rawRead)
        {
            int nAs = 0;
            for (int i = 0; i < rawRead.Length / 2 + keyLen && i < rawRead.Length; i++)
            {
                if (rawRead[i] != 'N')
                {
                    nAs++;
                    if (nAs >= keyLen)
                    {
                        return i - keyLen + 1;
                    }
                }
                else
                {
                    nAs = 0;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns a new array without the first shift bytes. Callers pass the start found by
        /// FindKeyPosition, which lies inside the read.
        /// </summary>
        byte[] KeyShift(int shift, byte[] rawRead)
        {
            byte[] newRawRead = new byte[rawRead.Length - shift];
            Array.Copy(rawRead, shift, newRawRead, 0, rawRead.Length - shift);
            return newRawRead;
        }

        #region Stored index: read.txt (ordered reads), pair.txt (pair info), indx-k.txt (key file)

        /// <summary>
        /// Writes three text entries into the zip at strDataFile. The read entry holds one read per
        /// line in serial ID order 1..SerialCount, the pair entry holds 'ID1 ID2 Count' lines, and
        /// the key entry holds 'L|R code count' lines. The stored pair IDs stay valid after
        /// LoadIndex only if remapping the read lines in file order hands out the same IDs.
        /// </summary>
        void SaveIndex()
        {
            writer.WriteLine("Save indices to: {0}", ShortFileName(paras.strDataFile));
            PairMap mapPair = paras.bDirectional ? mapPairDirectional : mapPairMutual;
            zipOutputStream = new ZipOutputStream(paras.strDataFile);
            // The writer is opened with leaveOpen true and flushed after each entry, so all of an
            // entry's text reaches the zip stream before PutNextEntry starts the next entry.
            StreamWriter sw = new StreamWriter(zipOutputStream, System.Text.Encoding.ASCII, 65536, true);

            zipOutputStream.PutNextEntry(paras.strReadFile);
            for (int serialID = 1; serialID <= dh.readSet.SerialCount; serialID++)
            {
                sw.WriteLine(dh.readSet.GetCompactString(serialID).ToString());
            }
            sw.Flush();

            zipOutputStream.PutNextEntry(paras.strPairFile);
            foreach (PairInfo pi in mapPair.GetAllPairInfo())
            {
                sw.WriteLine("{0} {1} {2}", pi.readID1, pi.readID2, pi.Count);
            }
            sw.Flush();

            zipOutputStream.PutNextEntry(paras.strIndxFile);
            SaveKeyCounter(sw, "L", mdictKeyCounterLeft);
            SaveKeyCounter(sw, "R", mdictKeyCounterRight);
            sw.Flush();
        }

        /// <summary>
        /// Writes one 'side code count' line per key. A null counter, such as the right counter in
        /// non-directional runs, writes nothing.
        /// </summary>
        void SaveKeyCounter(StreamWriter sw, string side, MultiDictionary mdictKeyCounter)
        {
            if (mdictKeyCounter == null)
            {
                return;
            }
            for (int t = 0; t < mdictKeyCounter.ClusterNum; t++)
            {
                foreach (KeyValuePair<int, int> kvp in mdictKeyCounter.dictKeyCounter[t])
                {
                    sw.WriteLine("{0} {1} {2}", side, kvp.Key, kvp.Value);
                }
            }
        }

        /// <summary>
        /// Rebuilds the scan's outputs from the zip at strDataFile. Read lines are remapped through
        /// readMap with the same self-reverse-complement check as the scan, pair lines restore
        /// pairs with their stored counts, and key lines refill the L or R counter. Lines are
        /// routed by entry name, so the order of the pair and key entries in the archive does not
        /// matter.
        /// </summary>
        void LoadIndex()
        {
            writer.WriteLine("Loading from: {0}", ShortFileName(paras.strDataFile));
            dh.readMap = new ReadMapMulti();
            mdictKeyCounterLeft = new MultiDictionary();
            mdictKeyCounterRight = paras.bDirectional ? new MultiDictionary() : null;
            PairMap mapPair = paras.bDirectional ? mapPairDirectional : mapPairMutual;

            zipInputStream = new ZipInputStream(paras.strDataFile);
            ZipEntry entry;
            while ((entry = zipInputStream.GetNextEntry()) != null)
            {
                // A new StreamReader is created for each entry with leaveOpen true, so the zip
                // stream survives to the next GetNextEntry. Lines of entries with other names are
                // split but otherwise ignored.
                StreamReader sr = new StreamReader(zipInputStream, System.Text.Encoding.ASCII, false, 65536, true);
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (entry.FileName == paras.strReadFile)
                    {
                        byte[] rawRead = System.Text.Encoding.ASCII.GetBytes(line);
                        int cmpResult = CompareToRC(rawRead);
                        int serialID = dh.readMap.MapTo(rawRead, cmpResult);
                        if (cmpResult == 0)
                        {
                            dh.PutSelfRC(serialID);
                        }
                        continue;
                    }
                    string[] fields = line.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                    if (entry.FileName == paras.strPairFile)
                    {
                        int ID1 = int.Parse(fields[0]), ID2 = int.Parse(fields[1]), count = int.Parse(fields[2]);
                        mapPair.AddPair(ID1, ID2);
                        mapPair.GetPairInfo(ID1, ID2).Count = count;
                        // spotCount is rebuilt as the sum of the stored pair counts. Spots the
                        // original scan rejected are not part of it.
                        dh.spotCount += count;
                    }
                    else if (entry.FileName == paras.strIndxFile)
                    {
                        // Any line whose first field is not "L" goes to the right counter, which
                        // is only created when paras.bDirectional is set.
                        MultiDictionary mdictKeyCounter = (fields[0] == "L") ? mdictKeyCounterLeft : mdictKeyCounterRight;
                        mdictKeyCounter.Add(int.Parse(fields[1]), int.Parse(fields[2]));
                    }
                }
            }
            // pairCount is MapCount itself, not doubled as in the non-directional scan.
            dh.pairCount = mapPair.MapCount;
        }

        #endregion

        /// <summary>
        /// Closes whichever zip streams were opened; either may be null if its method never ran.
        /// </summary>
        public void Close()
        {
            if (zipInputStream != null)
            {
                zipInputStream.Close();
            }
            if (zipOutputStream != null)
            {
                zipOutputStream.Close();
            }
        }

        /// <summary>
        /// Tries to join two reads by finding the last indexLen characters of readLeft inside
        /// readRight. It returns 1 and sets cp.insert on a join, -1 when readRight's last indexLen
        /// characters start readLeft or match inside it with MatchChildRight giving at most 1, and
        /// 0 otherwise. For example, with indexLen 3, readLeft 'GGACGT' and readRight 'CGTAA',
        /// 'CGT' is found at 0, so the insert is 'GGACGTAA'.
        /// </summary>
        int ConnectReads(CombinePair cp)
        {
            int result = 0;
            string subConnector = cp.readLeft.Substring(cp.readLeft.Length - paras.indexLen);
            int posMatch = cp.readRight.IndexOf(subConnector);
            if (posMatch == 0)
            {
                normal++;
                result = 1;
                cp.insert = cp.readLeft + cp.readRight.Substring(paras.indexLen);
                return result;
            }
            if (posMatch > 0)
            {
                // The posMatch characters before the match must fit inside readLeft; otherwise no
                // join is tried and 0 is returned.
                if (posMatch + paras.indexLen > cp.readLeft.Length)
                    return result;
                // The characters just before readLeft's tail are compared with readRight's prefix.
                // For example, with indexLen 3, readLeft 'TTACGT' and readRight 'ACGTCC', 'CGT' is
                // found at 1 and 'A' is compared with 'A'. If MatchRight accepts them, the insert
                // is 'TTACGT' + 'CC'.
                string subLeft = cp.readLeft.Substring(cp.readLeft.Length - paras.indexLen - posMatch, posMatch);
                string subRight = cp.readRight.Substring(0, posMatch);
                if (Matching.MatchRight(subLeft, subRight))
                {
                    normal++;
                    result = 1;
                    cp.insert = cp.readLeft + cp.readRight.Substring(posMatch + paras.indexLen);
                    return result;
                }
            }
            else
            {
                // When readLeft's tail is absent from readRight, the reverse arrangement is
                // checked only to count anomalies; no insert is built on this path.
                string subConnectorR = cp.readRight.Substring(cp.readRight.Length - paras.indexLen);
                posMatch = cp.readLeft.IndexOf(subConnectorR);
                if (posMatch == 0)
                {
                    anomaly++;
                    result = -1;
                }
                if ((posMatch > 0) && (posMatch + paras.indexLen <= cp.readRight.Length))
                {
                    string subLeft = cp.readRight.Substring(cp.readRight.Length - paras.indexLen - posMatch, posMatch);
                    string subRight = cp.readLeft.Substring(0, posMatch);
                    int lenMatch = Matching.MatchChildRight(subLeft, subRight);
                    if (lenMatch <= 1)
                    {
                        anomaly++;
                        result = -1;
                    }
                }
            }
            return result;
        }
    }
}
