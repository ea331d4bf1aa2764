/*
 * Sends progress text to the console and, when logging is on, to a run log named from the time
 * stamp. It writes contigs as FASTA and a contig table as CSV, and puts chimeras and unjoined read
 * ends in their own files. Every file goes through Open, which creates the writer on first use and
 * keeps it in its field, so a file whose switch stays off is never created. Close ends all of this
 * output.
 */
using System;
using System.IO;

namespace GardaNix.EbarDenovo
{
    /// <summary>
    /// Console and log messages, and the output files named by the parameters; each file opens on its first write.
    /// </summary>
    public class EbarWriter
    {
        private EbarParas paras;
        private StreamWriter swLog;
        private StreamWriter swContig;
        private StreamWriter swCsv;
        private StreamWriter swChimera;
        private StreamWriter swEnding;
        private int nChimera;

        public EbarWriter(EbarParas paras)
        {
            this.paras = paras;
        }

        /// <summary>
        /// The ref parameter lets the caller's field receive the new writer, so later calls reuse
        /// it instead of reopening and truncating the file.
        /// </summary>
        private static StreamWriter Open(ref StreamWriter sw, string fileName)
        {
            if (sw == null)
                sw = new StreamWriter(fileName);
            return sw;
        }

        public void Write(string msg)
        {
            Console.Write(msg);
            if (paras.bLog)
                Open(ref swLog, string.Format("run-{0}.log", paras.timeStamp)).Write(msg);
        }

        public void Write(string format, params object[] args)
        {
            Write(string.Format(format, args));
        }

        public void WriteLine(string msg)
        {
            Write(msg + Environment.NewLine);
        }

        public void WriteLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }

        public void WriteContig(int contigSerial, string seqStr, string remark)
        {
            // One FASTA record: a header line with the serial and remark, then the sequence on the
            // next line.
            string record = string.Format(">Contig{0} {1}{2}{3}", contigSerial, remark, Environment.NewLine, seqStr);
            Open(ref swContig, paras.strOutFile).WriteLine(record);
            if (paras.bVerbose)
                WriteLine(record);
        }

        public void WriteContigCsv(int contigSerial, int groupID, int length, int startID, int reads)
        {
            // The header row is written only when the writer is first created, so it appears once,
            // at the top.
            if (swCsv == null)
                Open(ref swCsv, paras.strCsvFile).WriteLine("Contig,Group,Length,StartID,Reads");
            swCsv.WriteLine("Contig{0},{1},{2},{3},{4}", contigSerial, groupID, length, startID, reads);
        }

        public void WriteChimera(int pos, int count, string seqStr)
        {
            // Both overloads share nChimera, so records are numbered 1, 2, 3 across them; the
            // counter moves only when chimera output is on.
            if (paras.bOutputChimera)
                Open(ref swChimera, paras.strCmrFile).WriteLine(">Chimera{0} pos={1} reads={2}{3}{4}",
                    ++nChimera, pos, count, Environment.NewLine, seqStr);
        }

        public void WriteChimera(int pos, string seqStr)
        {
            if (paras.bOutputChimera)
                Open(ref swChimera, paras.strCmrFile).WriteLine(">Chimera{0} pos={1}{2}{3}",
                    ++nChimera, pos, Environment.NewLine, seqStr);
        }

        public void WriteUnconnected(int readID1, int readID2, string strHead, string strTail)
        {
            // Only in debug mode, writes two FASTA records: the head under readID1 and the tail
            // under readID2.
            if (paras.bDebug)
                Open(ref swEnding, paras.strEndFile).WriteLine(">{0}{1}{2}{1}>{3}{1}{4}",
                    readID1, Environment.NewLine, strHead, readID2, strTail);
        }

        public void Close()
        {
            // Fields that are still null were never opened and are skipped.
            foreach (StreamWriter sw in new StreamWriter[] { swContig, swCsv, swChimera, swEnding, swLog })
            {
                if (sw != null)
                    sw.Close();
            }
        }
    }
}
