/*
 * Writes record lines headed AS, CO, BQ, AF, RD and QA to one text file. Callers choose the order
 * of the records, and they must call Close to flush and release the file.
 */
using System.IO;

namespace GardaNix.GSLib
{
    class SimpleAceWriter
    {
        private StreamWriter sw = null;

        public SimpleAceWriter(string filename)
        {
            sw = new StreamWriter(filename);
        }

        public void WriteRecordAS(int contigNum, int readNum)
        {
            sw.WriteLine("AS {0} {1}", contigNum, readNum);
        }

        public void WriteRecordCO(int contigID, string sequenceBases, int readCount)
        {
            WriteRecordCO(string.Format("Contig{0}", contigID), sequenceBases, readCount);
        }

        public void WriteRecordCO(string contigName, string sequenceBases, int readCount)
        {   
        
            sw.WriteLine("CO {0} {1} {2} 1 U", contigName, sequenceBases.Length, readCount);
            int i = 0;
            // Bases wrap at 100 per line, with the remainder written last: 250 bases give two full
            // lines and then 50; exactly 100 bases give one line; an empty sequence gives one
            // blank line.
            for (; i < sequenceBases.Length - 100; i += 100)
            {
                sw.WriteLine(sequenceBases.Substring(i, 100));
            }
            sw.WriteLine(sequenceBases.Substring(i));

            sw.WriteLine();
        }


        public void WriteRecordBQ(int seqCount)
        {
            sw.WriteLine("BQ");
            int i = 0;

            // Writes the same value once per base, 33 per line: for 70 bases the loop fills two
            // lines and stops at 66, and the last line gets the remaining 4.
            for (; i < seqCount - 33; i += 33)
            {
                for (int j = 0; j < 33; j++)
                {
                    sw.Write("40 ");
                }
                sw.WriteLine();
            }
            for (int j = i; j < seqCount; j++)
            {
                sw.Write("40 ");
            }
            sw.WriteLine();

        }

        public void WriteRecordAF(string readName, int readPos)
        {
            sw.WriteLine("AF {0} U {1}", readName, readPos);
        }


        public void WriteRecordRD(string readName, string readStr)
        {
            sw.WriteLine("RD {0} {1} 0 0", readName, readStr.Length);
            sw.WriteLine(readStr);
            // Writes the range 1 to the read length in both pairs of fields.
            sw.WriteLine("QA 1 {0} 1 {0}", readStr.Length);
            sw.WriteLine();
        }


        public void WriteLine()
        {
            sw.WriteLine();
        }

        public void Close()
        {
            sw.Close();
        }
    }
}
