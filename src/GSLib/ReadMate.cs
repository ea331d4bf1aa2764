/*
 * Keeps, for each signed read id, a list of mate pair ids, each with a running count. Store adds
 * to an existing entry or starts a new one, so a read's list holds each pair id at most once.
 * GetMates hands back the stored list itself, while GetMatesRC builds a separate copy with every
 * pair id negated.
 */
using System.Collections.Generic;

namespace GardaNix.GSLib
{
    public class Mates
    {
        public int pairID;
        public int pairCount;

        public Mates(int pairID, int pairCount)
        {
            this.pairID = pairID;
            this.pairCount = pairCount;
        }
    }

    public interface IReadMate
    {
        void Store(int readID, int pairID);
        void Store(int readID, int pairID, int count);
        bool Exist(int readID);
        List<Mates> GetMates(int readID);
        List<Mates> GetMatesRC(int readID);
    }

    /// <summary>
    /// The mates stored under each signed read id, with their pair counts.
    /// </summary>
    public class ReadMate : IReadMate
    {
        private Dictionary<int, List<Mates>> dictMates;

        public ReadMate(int totalReadNum, int totalPairNum)
        {
            // The capacity hint only presizes the dictionary; more read ids can still be added
            // beyond totalPairNum.
            dictMates = new Dictionary<int, List<Mates>>(totalPairNum);
        }

        public void Store(int readID, int pairID)
        {
            Store(readID, pairID, 1);
        }

        public void Store(int readID, int pairID, int count)
        {
            List<Mates> list;
            // The first Store for a read creates its list, and from then on Exist returns true for
            // that id.
            if (!dictMates.TryGetValue(readID, out list))
            {
                list = new List<Mates>();
                dictMates.Add(readID, list);
            }

            // A linear scan merges repeats, so Store(5, 7) called twice leaves a single Mates(7,
            // 2) rather than two entries.
            foreach (Mates m in list)
            {
                if (m.pairID == pairID)
                {
                    m.pairCount += count;
                    return;
                }
            }
            list.Add(new Mates(pairID, count));
        }

        public bool Exist(int readID)
        {
            return dictMates.ContainsKey(readID);
        }

        public List<Mates> GetMates(int readID)
        {
            List<Mates> list;
            // The stored list is returned by reference, so changing it changes the stored mates;
            // an unknown id gets a fresh empty list that is never stored.
            if (!dictMates.TryGetValue(readID, out list))
                return new List<Mates>();
            return list;
        }

        public List<Mates> GetMatesRC(int readID)
        {
            List<Mates> listRC = new List<Mates>();
            // Each entry is copied with its id negated, so (7, 2) becomes (-7, 2) and the stored
            // entries stay unchanged.
            foreach (Mates m in GetMates(readID))
            {
                listRC.Add(new Mates(-m.pairID, m.pairCount));
            }
            return listRC;
        }
    }
}
