/*
 * Stores reads and their copy counts in two parallel lists indexed by serial number. Serial
 * numbers start at 1, because slot 0 holds a placeholder. A signed id reaches the same slot
 * through its absolute value, so both signs share one read and one count. PutRead pads both lists
 * together so they always stay the same length.
 */
using System.Collections.Generic;

namespace GardaNix.GSLib
{
    public interface IReadSet
    {
        SeqRead this[int id] { get; }
        CompactString GetCompactString(int serialNo);
        int SerialCount { get; }
        void AddCount(int id, int count);
        int GetCount(int id);
        bool IsIncomplete(int id);
        void PutRead(int serialNo, CompactString read);
    }

    /// <summary>
    /// Reads by serial number (1..SerialCount), with their copy counts.
    /// </summary>
    public class ReadSet : IReadSet
    {
        private List<CompactString> listRead = new List<CompactString>();
        private List<int> listCount = new List<int>();

        public ReadSet()
        {
            // This placeholder keeps serial numbers 1-based, and SerialCount subtracts it from the
            // total.
            listRead.Add(null);
            listCount.Add(0);
        }

        private int abs(int a)
        {
            return (a < 0) ? -a : a;
        }

        public SeqRead this[int id]
        {
            // A negative id reads the same stored string as its positive serial, but the SeqRead
            // it builds keeps the signed id.
            get { return new SeqRead(listRead[abs(id)], id); }
        }

        public CompactString GetCompactString(int serialNo)
        {
            return listRead[serialNo];
        }

        public int SerialCount
        {
            get { return listRead.Count - 1; }
        }

        public void AddCount(int id, int count)
        {
            // Both signs share one count, so AddCount(-3, 2) adds 2 to serial 3.
            listCount[abs(id)] += count;
        }

        public int GetCount(int id)
        {
            return listCount[abs(id)];
        }

        public bool IsIncomplete(int id)
        {
            return listRead[abs(id)].ToString().IndexOf('N') >= 0;
        }

        public void PutRead(int serialNo, CompactString read)
        {
            // On an empty set, PutRead(5, r) adds slots 1 to 5, leaving reads 1 to 4 null with
            // zero counts; refilling an existing slot keeps its count.
            while (listRead.Count <= serialNo)
            {
                listRead.Add(null);
                listCount.Add(0);
            }
            listRead[serialNo] = read;
        }
    }
}
