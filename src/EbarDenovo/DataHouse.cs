/*
 * Serves as the shared data store for the assembler: it holds the parameters, the read set, mate
 * tables, read indexes, usage flags, chimeric-read sets and run counters, and wraps them in small
 * lookup helpers. Read IDs are signed, and the sign marks orientation: the chimeric sets and read
 * storage key on the absolute value, while mate and index lookups pick a forward or
 * reverse-complement table from the sign and from paras.bDirectional. Follower lookups first try a
 * plain index code and, if that finds nothing, a combined key built from the index code and a
 * look-ahead code taken further along the sequence. The readSet, readUsage, mate and index members
 * are public fields that must be assigned before the helpers that use them are called, since the
 * constructor only sets the look-ahead geometry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GardaNix.GSLib;

namespace GardaNix.EbarDenovo
{
    public class DataHouse
    {
        EbarParas paras;

        /// <summary>
        /// Length a string must reach before a look-ahead segment can be taken: two index lengths
        /// plus the gap, set in the constructor.
        /// </summary>
        public  int nLookAheadLength;
        /// <summary>
        /// Offset of the right look-ahead segment: one index length plus the gap, so it starts
        /// after the indexed prefix and the skipped distance.
        /// </summary>
        public  int nLookAheadPos;
        public  bool bFileIndexing;
        public SelfRCControl selfRCControl = new SelfRCControl();
        public CachedReadCopyComparer cachedReadCopyComparer = new CachedReadCopyComparer();
        public CachedReadShiftComparer cachedReadShiftComparer = new CachedReadShiftComparer();

        public IReadMap readMap;
        public IReadSet readSet;
        public IReadMate readMateLeft;
        public IReadMate readMateRight;
        public CodeIndexMulti readIndexLeft; // indexing the reads
        public CodeIndexMulti readIndexRight; // indexing the reads
        public HashSet<string> setShortRepeatStrF; 
        public HashSet<string> setShortRepeatStrR; // for affix trouble

        public IReadAccess readUsage;

        public Dictionary<int, int> dictSeedToContigGroup = new Dictionary<int, int>();

        public List<ReadSource> listReadSource = new List<ReadSource>();
        public HashSet<int> setChimericRead = new HashSet<int>();

        public HashSet<int> setSeemChimeric = new HashSet<int>();
        public Dictionary<int, int> dictSeemChimeric = new Dictionary<int, int>();

        public  List<ChimericInfo> listChimericInfo = new List<ChimericInfo>();

        public HashSet<string> setContigStr = new HashSet<string>();
        public List<ChimericPos> listChimericPos = new List<ChimericPos>();

        public Queue<PairInfo> seedQueue;

        public long readCount;
        public long spotCount;
        public long pairCount;
        public long serialCount;
        public long indexCount;

        public int nRightChimericTest;
        public int nLeftChimericTest;

        /// <summary>
        /// Derives the look-ahead geometry from the parameters; with indexLen 20 and
        /// nLookAheadDistance 10, nLookAheadPos is 30 and nLookAheadLength is 50.
        /// </summary>
        public DataHouse(EbarParas paras)
        {
            this.paras = paras;

            nLookAheadPos = paras.indexLen + paras.nLookAheadDistance;
            nLookAheadLength = paras.indexLen * 2 + paras.nLookAheadDistance;
        }

        /// <summary>
        /// Checks the set by absolute ID, so a read and its reverse complement (ID and -ID) share
        /// one chimeric flag.
        /// </summary>
        public bool IsReadChimeric(int readID)
        {
            if (readID > 0)
            {
                if (setChimericRead.Contains(readID))
                    return true;
            }
            else
            {
                if (setChimericRead.Contains(-readID))
                    return true;
            }

            return false;
        }

        public bool IsReadSeemChimeric(int readID)
        {
            if (readID > 0)
            {
                if (setSeemChimeric.Contains(readID))
                    return true;
            }
            else
            {
                if (setSeemChimeric.Contains(-readID))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the absolute ID, so -7 and 7 mark the same read; adding an ID already present
        /// leaves the HashSet unchanged.
        /// </summary>
        public void SetReadChimeric(int readID)
        {

            if (!(setChimericRead.Contains(readID)))
            {
                if (readID > 0)
                    setChimericRead.Add(readID);
                else
                    setChimericRead.Add(-readID);
            }
        }

        public void SetReadSeemChimeric(int readID)
        {
            if (!(setSeemChimeric.Contains(readID)))
            {
                if (readID > 0)
                    setSeemChimeric.Add(readID);
                else
                    setSeemChimeric.Add(-readID);
            }
        }

        /// <summary>
        /// In directional mode the right-mate table is used directly; otherwise right mates come
        /// from the left table's reverse-complement view of the negated ID.
        /// </summary>
        public List<Mates> GetMatesRight(int readID)
        {
            if (paras.bDirectional)
                return readMateRight.GetMates(readID);
            else return readMateLeft.GetMatesRC(-readID);
        }

        public List<Mates> GetMatesLeft(int readID)
        {
            return  readMateLeft.GetMates(readID);
        }

        /// <summary>
        /// Merge-style intersection that assumes both lists are sorted ascending; equal values are
        /// matched pairwise, so [1,3,5] and [3,4,5] give [3,5].
        /// </summary>
        private List<int> Intersection(List<int> ListA, List<int> listB)
        {
            List<int> result = new List<int>();

            int i = 0;
            int j = 0;

            while (i < ListA.Count && j < listB.Count)
            {
                if (ListA[i] < listB[j])
                    i++;
                else if (ListA[i] > listB[j])
                    j++;
                else
                {
                    result.Add(ListA[i]);
                    i++;
                    j++;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the indexLen characters starting at nLookAheadPos, or null when the string is
        /// shorter than nLookAheadLength; with the example geometry this is characters 30 to 49 of
        /// a string of at least 50.
        /// </summary>
        public string GetLookAheadStringRight(string testStr)
        {
            if (testStr.Length < nLookAheadLength)
                return null;

            return testStr.Substring(nLookAheadPos,paras.indexLen);
        }

        /// <summary>
        /// Mirrors the right case from the end of the string: with length 60 and the example
        /// geometry it takes 20 characters starting at 10.
        /// </summary>
        public string GetLookAheadStringLeft(string testStr)
        {
            if (testStr.Length < nLookAheadLength)
                return null;

            return testStr.Substring(testStr.Length - nLookAheadLength, paras.indexLen);
        }

        /// <summary>
        /// A negative code means no valid index code, so nothing is looked up.
        /// </summary>
        public List<int> GetRightFollowers(int code, int lookahead)
        {
            if (code < 0)
                return null;

            List<int> setStraight = readIndexLeft.GetReadList(code);

            if (setStraight != null)
                return setStraight;

            // The look-ahead key is only tried when the direct lookup returned null and a
            // look-ahead code exists.
            if (lookahead < 0)
                return null;

            // Packs the index code above bit 31 and the look-ahead in the low bits; code 5 and
            // lookahead 7 give 5 * 2^31 + 7 = 10737418247.
            long lookAheadCode = (((long)code) << 31) + lookahead;

                return readIndexLeft.GetReadList(lookAheadCode);
        }

        public List<int> GetLeftFollowers(int code, int lookahead)
        {
            if (code < 0)
                return null;

            // Directional data keeps a separate right-end index; otherwise left followers are read
            // from the reverse-complement side of the left index with the same two-step lookup.
            if (paras.bDirectional)
            {
                List<int> setStraight = readIndexRight.GetReadList(code);

                if (setStraight != null)
                    return setStraight;

                if (lookahead < 0)
                    return null;

                long lookAheadCode = (((long)code) << 31) + lookahead;

                return readIndexRight.GetReadList(lookAheadCode);
            }

            List<int> setLeftRC = readIndexLeft.GetReadListRC(code);

            if (setLeftRC != null)
                return setLeftRC;

            if (lookahead < 0)
                return null;

            long lookAheadCode2 = (((long)code) << 31) + lookahead;

            return readIndexLeft.GetReadListRC(lookAheadCode2);
        }

        /// <summary>
        /// A postfix too short for a look-ahead segment leaves the code at -1, which limits the
        /// search to the plain index code.
        /// </summary>
        public List<int> GetFollowersRight(int indexCode, string postfix)
        {
            string lookAheadStr = GetLookAheadStringRight(postfix);

            int lookAheadCode = -1;

            if (lookAheadStr != null)
                lookAheadCode = IntCoding.IndexStringToCode(true, lookAheadStr);

             return GetRightFollowers(indexCode, lookAheadCode);
        }

        public List<int> GetFollowersLeft(int indexCode, string prefix)
        {
            string lookAheadStr = GetLookAheadStringLeft(prefix);

            int lookAheadCode = -1;

            if (lookAheadStr != null)
                lookAheadCode = IntCoding.IndexStringToCode(false, lookAheadStr);

            return GetLeftFollowers(indexCode, lookAheadCode);
        }

        /// <summary>
        /// Read storage is keyed by the absolute ID, so both orientations report the same length.
        /// </summary>
        public int GetReadLength(int readID)
        {
            int seNo;

            if (readID < 0)
                seNo = -readID;
            else
                seNo = readID;

            return readSet.GetCompactString(seNo).Length;
        }

        public void AddReadCopies(int readID, int count)
        {
            readSet.AddCount(readID, count);
        }

        public int GetReadCount(int readID)
        {
            return readSet.GetCount(readID);
        }

        private int abs(int a)
        {
            if (a < 0)
                return -a;

            return a;
        }

        public int ReverseComplement(int readID)
        {
            return selfRCControl.ReverseComplement(readID);
        }

        public bool IsIncomplete(int readID)
        {
            return readSet.IsIncomplete(readID);
        }

        /// <summary>
        /// Any 'N' marks the read as incomplete; an empty string returns false.
        /// </summary>
        public bool IsIncomplete(string readStr)
        {
            for (int i = 0; i < readStr.Length; i++)
                if (readStr[i] == 'N')
                    return true;

            return false;
        }

        public void SetReadUsed(int readID)
        {
            readUsage[readID] = true;
        }

        public bool IsReadUsed(int readID)
        {
            return readUsage[readID];
        }

        public bool IsReadUnused(int readID)
        {
            return !readUsage[readID];
        }


        public SeqRead GetRead(int id)
        {
            return readSet[id];
        }

        /// <summary>
        /// A positive ID stores the reverse complement of the given string and a negative ID stores
        /// it as given, both under the absolute ID; an ID of 0 stores the string unchanged under 0.
        /// </summary>
        public void SetRead(int id, string readStr)
        {
            int seNo;

            if (id > 0)
            {
                seNo = id;
                readStr = RC(readStr);
            }
            else
                seNo = -id;

            readSet.PutRead(seNo, new CompactString(readStr));
        }

        /// <summary>
        /// True only when both reads of the pair are flagged as used.
        /// </summary>
        public bool IsPairUsed(int id1, int id2)
        {
            if (readUsage[id1] && readUsage[id2])
                return true;

            return false;
        }

        public void UsePair(PairInfo pairInfo)
        {
            readUsage[pairInfo.readID1] = true;
            readUsage[pairInfo.readID2] = true;
        }

        public void UsePair(int id1, int id2)
        {
            readUsage[id1] = true;
            readUsage[id2] = true;
        }

        public bool IsSelfRCID(int id)
        {
            return selfRCControl.IsSelfRCID(id);
        }

        public void PutSelfRC(int SerialNo)
        {
            selfRCControl.PutSelfRC(SerialNo);
        }

        /// <summary>
        /// Builds the reverse complement by writing each complemented base from the end of the
        /// buffer backwards; any character other than uppercase A, C, G or T becomes 'N', so "ACGN"
        /// becomes "NCGT".
        /// </summary>
        string RC(string seqStr)
        {
            char[] data = new char[seqStr.Length];

            int i = 0;
            int j = data.Length - 1;

            for (; i < seqStr.Length; i++, j--)
            {
                switch (seqStr[i])
                {
                    case 'A':
                        data[j] = 'T';
                        break;
                    case 'C':
                        data[j] = 'G';
                        break;
                    case 'G':
                        data[j] = 'C';
                        break;
                    case 'T':
                        data[j] = 'A';
                        break;
                    default:
                        data[j] = 'N';
                        break;
                }
            }

            return new string(data);
        }
    }
}
