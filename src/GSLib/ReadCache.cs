/*
 * Caches each read's string form by ID, so repeated requests convert a read only once; a single
 * mutex guards the dictionary across threads.
 */
using System.Collections.Generic;
using System.Threading;

namespace GardaNix.GSLib
{
    public class ReadCache
    {
        private IReadSet readSet = null;

        private Mutex mutRead = new Mutex();
        Dictionary<int, string> dictReadStr = new Dictionary<int, string>();

        public ReadCache(IReadSet readSet)
        {
            this.readSet = readSet;
        }

        public string GetReadString(int readID)
        {
            string str = null;

            mutRead.WaitOne();

            if (!dictReadStr.ContainsKey(readID))
            {
                // The conversion runs while the mutex is held, so concurrent requests for the same
                // ID convert it only once.
                dictReadStr.Add(readID, GetRead(readID).ToString());
               
            }

            str = dictReadStr[readID];

            mutRead.ReleaseMutex();

            return str;
        }

        public void RemoveRead(int readID)
        {
            mutRead.WaitOne();
            dictReadStr.Remove(readID);
            mutRead.ReleaseMutex();
        }

        /// <summary>
        /// Fetches directly from the read set and bypasses the string cache.
        /// </summary>
        public SeqRead GetRead(int id)
        {
            return readSet[id];
            
        }

    }
}
