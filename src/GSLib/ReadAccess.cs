using System;

namespace GardaNix.GSLib
{
    public interface IReadAccess
    {
        bool this[int readID] { get; set; }
        void Reset();
    }

    /// <summary>
    /// One usage flag per serial; both strands of a read share it.
    /// </summary>
    public class ReadAccess : IReadAccess
    {
        private bool[] arrFlag;

        public ReadAccess(int serialCount)
        {
            arrFlag = new bool[serialCount + 1];
        }

        public bool this[int readID]
        {
            get { return arrFlag[readID < 0 ? -readID : readID]; }
            set { arrFlag[readID < 0 ? -readID : readID] = value; }
        }

        public void Reset()
        {
            Array.Clear(arrFlag, 0, arrFlag.Length);
        }
    }
}
