using System.Collections.Generic;

namespace GardaNix.GSLib
{
    /// <summary>
    /// Serials of reads that equal their own reverse complement: both strands are the same id.
    /// </summary>
    public class SelfRCControl
    {
        private HashSet<int> setSelfRC = new HashSet<int>();

        public void PutSelfRC(int serialNo)
        {
            setSelfRC.Add(serialNo < 0 ? -serialNo : serialNo);
        }

        public bool IsSelfRCID(int readID)
        {
            return setSelfRC.Contains(readID < 0 ? -readID : readID);
        }

        public int ReverseComplement(int readID)
        {
            return IsSelfRCID(readID) ? readID : -readID;
        }
    }
}
