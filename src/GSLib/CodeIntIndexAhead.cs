/*
 * Indexes read IDs by integer code. Each code maps to the head slot of a singly linked list held
 * in two flat arrays: one for the next link and one for a lookahead tag per read. AddRead puts a
 * read at the front of its code's list, and GetReadList walks that list newest first, optionally
 * keeping only one lookahead value. GetReadListRC returns the same IDs negated. Codes are spread
 * over 256 dictionaries by their remainder.
 */
using System.Collections.Generic;

namespace GardaNix.GSLib
{
    public class CodeIntIndexAhead : IReadIndex2
    {
        private Dictionary<int, int>[] mapCode;
        private int ClusterNum = 256;

        private void AllocateDict()
        {
            mapCode = new Dictionary<int, int>[ClusterNum];
            for (int i=0;i<ClusterNum;i++)
            {
                mapCode[i] = new Dictionary<int, int>();
            }
        }

        private int nIDNum;
        private int nOffset;
        private int[] arrChain;

        private int[] arrLookAhead;

        /// <summary>
        /// Holds -1 until SetIndexLen stores a value, and only GetIndexLen reads it.
        /// </summary>
        private int nIndexLen = -1;

        /// <summary>
        /// Read IDs from -serialCount to serialCount are shifted by nOffset into slots 1 to
        /// 2*serialCount+1, and slot 0 ends a list; with serialCount 10, nOffset is 11, readID -3
        /// uses slot 8, readID 10 uses slot 21, and each array holds 22 entries.
        /// </summary>
        public CodeIntIndexAhead(int serialCount)
        {
            nIDNum = serialCount * 2;
            nOffset = serialCount + 1;
            AllocateDict();
            arrChain = new int[nIDNum + 2];
            arrLookAhead = new int[nIDNum + 2];

        }

        public void SetIndexLen(int bits)
        {
            nIndexLen = bits;
            
        }
        public int GetIndexLen()
        {
            return nIndexLen;
        }
        public bool HasIndex(int indexCode)
        {
            int mod = indexCode % ClusterNum;
            if (!mapCode[mod].ContainsKey(indexCode))
                return false;
            return true;
        }

        public List<int> GetReadListRC(int indexCode, int lookahead)
        {
            List<int> list = GetReadList(indexCode, lookahead);
            if (list == null)
                return list;
            for (int i = 0; i < list.Count; i ++ )
            {
                list[i] = -list[i];
            }
            return list;
        }

        public List<int> GetReadList(int indexCode, int lookahead)
        {
            if (indexCode == -1) return null;
            int mod = indexCode % ClusterNum;
            if (!mapCode[mod ].ContainsKey(indexCode))
                return null;
            List<int> list = new List<int>();
            int first = mapCode[mod][indexCode];
            // A zero link ends the walk, because every stored slot is at least 1.
            while (first > 0)
            {
                int readid = first - nOffset;

                // A negative lookahead keeps every entry.
                if (lookahead < 0 || arrLookAhead[first] == lookahead)
                    list.Add(readid);

                first = arrChain[first];
            }
            return list;

        }

        public void AddRead(int indexCode, int lookahead, int readID)
        {
            //if it is to reverse complement, then a negative number is passed into the floader.
            int first = 0;

            int mod = indexCode % ClusterNum;
            if (mapCode[mod].ContainsKey(indexCode))
            {
                first = mapCode[mod][indexCode];
            }

            
            // Adding the same read twice in a row under one code is ignored, since only the
            // current head is compared.
            if (first - nOffset == readID)
                return;

            int x = readID + nOffset;

            mapCode[mod][indexCode] = x;
            arrChain[x] = first;
            arrLookAhead[x] = lookahead;
        }
    }
}
