/*
 * Counts keys across ClusterNum smaller dictionaries, choosing one by key % ClusterNum, so each
 * key lives in exactly one of them.
 */
using System.Collections.Generic;

namespace GardaNix.GSLib
{
    /// <summary>
    /// Key occurrence counter split into ClusterNum dictionaries by key % ClusterNum.
    /// </summary>
    public class MultiDictionary
    {
        /// <summary>
        /// Read once in the constructor to size the array and again in every lookup; changing it
        /// afterwards would send keys to other clusters.
        /// </summary>
        public int ClusterNum = 256;
        public Dictionary<int, int>[] dictKeyCounter;

        public MultiDictionary()
        {
            dictKeyCounter = new Dictionary<int, int>[ClusterNum];
            for (int i = 0; i < ClusterNum; i++)
            {
                dictKeyCounter[i] = new Dictionary<int, int>();
            }
        }

        /// <summary>
        /// A key not yet present reads as 0 from TryGetValue, so the first Add stores count. Keys
        /// must be non-negative, because a negative remainder is not an array index.
        /// </summary>
        public void Add(int key, int count)
        {
            Dictionary<int, int> dict = dictKeyCounter[key % ClusterNum];
            int old;
            dict.TryGetValue(key, out old);
            dict[key] = old + count;
        }

        public int KeyCount()
        {
            int n = 0;
            foreach (Dictionary<int, int> dict in dictKeyCounter)
            {
                n += dict.Count;
            }
            return n;
        }

        public bool ContainsKey(int key)
        {
            return dictKeyCounter[key % ClusterNum].ContainsKey(key);
        }

        public int GetCount(int key)
        {
            int count;
            dictKeyCounter[key % ClusterNum].TryGetValue(key, out count);
            return count;
        }
    }
}
