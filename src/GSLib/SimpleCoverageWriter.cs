using System.IO;
namespace GardaNix.GSLib
{
    class SimpleCoverageWriter
    {
        private StreamWriter sw;

        public SimpleCoverageWriter(string filename)
        {
            sw = new StreamWriter(filename);
        }
        public void WriteCoverage(int[] arrCoverage)
        {
            for (int i = 0; i < arrCoverage.Length; ++i)
            {
                // Each element becomes one line with its 1-based position right-aligned to width
                // five and then its value, so index 0 holding 7 is written as "    1,7".
                sw.WriteLine("{0,5},{1}", i + 1, arrCoverage[i]);
            }
        }
        public void WriteLine()
        {
            sw.WriteLine();
        }

        /// <summary>
        /// Output may stay buffered until Close flushes it and releases the file.
        /// </summary>
        public void Close()
        {
            sw.Close();
        }
    }
}
