/*
 * Reads sequencing files one record at a time as byte arrays holding only the sequence, choosing a
 * FASTA or FASTQ reader by extension or format name. Both readers return null at the end of the
 * file and share ToSeqBytes; Finish closes the underlying stream.
 */
using System.Collections.Generic;
using System.IO;

namespace GardaNix.GSLib
{
    public interface INgsReader
    {
        byte[] ReadSeqLine();
        void Finish();
    }

    /// <summary>
    /// Opens a FASTQ or FASTA file of reads; bases come upper-cased, anything but ACGT as N.
    /// </summary>
    public static class NgsReaderFactory
    {
        /// <summary>
        /// Only .fa and .fasta, in any case, select FASTA; every other extension is read as FASTQ.
        /// </summary>
        public static INgsReader OpenFile(string fileName)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            if (ext == ".fa" || ext == ".fasta")
                return OpenFile(fileName, "fasta");
            return OpenFile(fileName, "fastq");
        }

        public static INgsReader OpenFile(string fileName, string format)
        {
            if (format.ToLowerInvariant() == "fasta")
                return new FastaReader(fileName);
            return new FastqReader(fileName);
        }

        public static byte[] ToSeqBytes(string line)
        {
            byte[] seq = new byte[line.Length];
            for (int i = 0; i < line.Length; i++)
            {
                // Lower-case bases are upper-cased first so they survive; e.g. "acgx" gives the
                // bytes of "ACGN".
                char ch = char.ToUpperInvariant(line[i]);
                seq[i] = (byte)(IntCoding.NucleotideCode(ch) < 0 ? 'N' : ch);
            }
            return seq;
        }
    }

    public class FastqReader : INgsReader
    {
        private StreamReader sr;

        public FastqReader(string fileName)
        {
            sr = new StreamReader(fileName);
        }

        public byte[] ReadSeqLine()
        {
            // Skips blank lines before a header, then expects four-line records with the sequence
            // on a single line; a missing sequence line gives an empty array.
            string header = sr.ReadLine();
            while (header != null && header.Trim().Length == 0)
            {
                header = sr.ReadLine();
            }
            if (header == null)
                return null;

            string seqLine = sr.ReadLine() ?? "";
            sr.ReadLine();  // +
            sr.ReadLine();  // qualities
            return NgsReaderFactory.ToSeqBytes(seqLine.Trim());
        }

        public void Finish()
        {
            sr.Close();
        }
    }

    public class FastaReader : INgsReader
    {
        private StreamReader sr;
        private string nextHeader;

        /// <summary>
        /// Skips any text before the first '&gt;' line, so ReadSeqLine always starts at a record.
        /// </summary>
        public FastaReader(string fileName)
        {
            sr = new StreamReader(fileName);
            nextHeader = sr.ReadLine();
            while (nextHeader != null && !nextHeader.StartsWith(">"))
            {
                nextHeader = sr.ReadLine();
            }
        }

        public byte[] ReadSeqLine()
        {
            if (nextHeader == null)
                return null;

            List<string> lines = new List<string>();
            string line = sr.ReadLine();
            // Joins every line up to the next '>' into one sequence and keeps that header line as
            // the lookahead; a null lookahead marks the end of the file.
            while (line != null && !line.StartsWith(">"))
            {
                lines.Add(line.Trim());
                line = sr.ReadLine();
            }
            nextHeader = line;
            return NgsReaderFactory.ToSeqBytes(string.Concat(lines));
        }

        public void Finish()
        {
            sr.Close();
        }
    }
}
