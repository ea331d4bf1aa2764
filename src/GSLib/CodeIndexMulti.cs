/*
 * Maps index codes to lists of the read ids that carry them. It uses two dictionaries so that int
 * and long codes never collide. A lookup returns the stored list, or null. The RC lookups return a
 * new list with each id's sign flipped, which under ReadMapMulti's signed ids names the other
 * strand of the same read.
 */
using System.Collections.Generic;

namespace GardaNix.GSLib
{
    /// <summary>
    /// Reads by their key code; long keys ((long)code &lt;&lt; 31) + lookahead are kept apart from int keys.
    /// </summary>
    public class CodeIndexMulti
    {
        private Dictionary<int, List<int>> mapCode = new Dictionary<int, List<int>>();
        private Dictionary<long, List<int>> mapLongCode = new Dictionary<long, List<int>>();

        public CodeIndexMulti(int serialCount)
        {
        }

        public void AddRead(int indexCode, int readID)
        {
            AddRead(mapCode, indexCode, readID);
        }

        public void AddRead(long indexCode, int readID)
        {
            AddRead(mapLongCode, indexCode, readID);
        }

        /// <summary>
        /// Shared by both overloads: the first read of a code creates its list and later reads
        /// append, so a read added twice appears twice.
        /// </summary>
        private static void AddRead<TKey>(Dictionary<TKey, List<int>> map, TKey indexCode, int readID)
        {
            List<int> list;
            if (!map.TryGetValue(indexCode, out list))
            {
                list = new List<int>();
                map.Add(indexCode, list);
            }
            list.Add(readID);
        }

        /// <summary>
        /// Returns the live list, not a copy, so changes a caller makes show up in the index; an
        /// unknown code gives null.
        /// </summary>
        public List<int> GetReadList(int indexCode)
        {
            List<int> list;
            mapCode.TryGetValue(indexCode, out list);
            return list;
        }

        public List<int> GetReadList(long indexCode)
        {
            List<int> list;
            mapLongCode.TryGetValue(indexCode, out list);
            return list;
        }

        public List<int> GetReadListRC(int indexCode)
        {
            return Negate(GetReadList(indexCode));
        }

        public List<int> GetReadListRC(long indexCode)
        {
            return Negate(GetReadList(indexCode));
        }

        private List<int> Negate(List<int> list)
        {
            if (list == null)
                return null;
            List<int> listRC = new List<int>(list.Count);
            foreach (int readID in list)
            {
                listRC.Add(-readID);
            }
            return listRC;
        }
    }
}
