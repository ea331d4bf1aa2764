using System.Collections.Generic;
using System.Text;

namespace GardaNix.GSLib
{
    public interface IReadMap
    {
        int MapTo(byte[] rawRead, int cmpToRC);
        IReadSet ToReadSet();
    }

    /// <summary>
    /// Maps each raw read to a signed id: the smaller of the read and its reverse complement is stored once
    /// under a serial; -serial reads as the stored string, +serial as its reverse complement.
    /// </summary>
    public class ReadMapMulti : IReadMap
    {
        private Dictionary<string, int> dictSerial = new Dictionary<string, int>();
        private ReadSet readSet = new ReadSet();

        public int MapTo(byte[] rawRead, int cmpToRC)
        {
            string readStr = Encoding.ASCII.GetString(rawRead);
            string storeStr = (cmpToRC < 0) ? readStr : IntCoding.ReverseComplement(readStr);

            int serialNo;
            if (!dictSerial.TryGetValue(storeStr, out serialNo))
            {
                serialNo = dictSerial.Count + 1;
                dictSerial.Add(storeStr, serialNo);
                readSet.PutRead(serialNo, new CompactString(storeStr));
            }

            return (cmpToRC < 0) ? -serialNo : serialNo;
        }

        public IReadSet ToReadSet()
        {
            return readSet;
        }
    }
}
