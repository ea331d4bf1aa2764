/*
 * Builds a seeded random genome and a paired library from it, in a fresh temporary folder that is
 * made current for the run, and writes the r_1 and r_2 read files. It also runs the program and
 * reads back its FASTA contigs. On disposal it restores the old folder and deletes the new one.
 * Tests may append records to Reads1 and Reads2 and call WriteReads again before running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GardaNix.EbarDenovo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GardaNix.EbarDenovo.Tests
{
    /// <summary>
    /// A random genome and a paired-end library drawn from it, in a folder of its own that is the
    /// current folder while the program runs.
    /// </summary>
    public class Library : IDisposable
    {
        public readonly string Dir;
        public readonly string Genome;
        public readonly StringBuilder Reads1, Reads2;
        private readonly string oldDir;

        public Library(int genomeLength = 3000, int seed = 11, bool forwardOnly = false, string ext = "fq", int chromosomes = 1, double errorRate = 0)
        {
            Random rnd = new Random(seed);
            Genome = RandomSequence(rnd, genomeLength);
            Dir = Path.Combine(Path.GetTempPath(), "ebar-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            oldDir = Directory.GetCurrentDirectory();
            // The current folder is process-wide, which is why the assembly turns off parallel
            // tests; every relative name the program uses lands here.
            Directory.SetCurrentDirectory(Dir);

            Reads1 = new StringBuilder();
            Reads2 = new StringBuilder();
            // The number of pairs gives about 40-fold coverage: 3000 bases times 40, over 200
            // bases per pair, is 600 pairs.
            int readLen = 100, pairs = genomeLength * 40 / (2 * readLen);
            for (int i = 0; i < pairs; i++)
            {
                // Fragments are 280 to 320 bases long.
                int fragLen = 280 + rnd.Next(41);
                int chromosomeLength = genomeLength / chromosomes;
                // pos keeps each fragment inside one chromosome, chosen in turn by i; with two
                // chromosomes of 3000, odd i start at 3000 or later.
                int pos = chromosomeLength * (i % chromosomes) + rnd.Next(chromosomeLength - fragLen);
                string frag = Genome.Substring(pos, fragLen);
                // Unless forwardOnly is set, about half of the fragments are flipped, so reads
                // come from both strands.
                if (!forwardOnly && rnd.Next(2) == 0)
                    frag = EbarUtility.ReverseComplement(frag);
                AddRecord(Reads1, ext, i, WithErrors(rnd, frag.Substring(0, readLen), errorRate));
                // Read 2 is the reverse complement of the fragment's last 100 bases, so the two
                // reads of a pair face each other.
                AddRecord(Reads2, ext, i, WithErrors(rnd, EbarUtility.ReverseComplement(frag.Substring(fragLen - readLen)), errorRate));
            }
            WriteReads(ext);
        }

        public static string RandomSequence(Random rnd, int length)
        {
            return new string(Enumerable.Range(0, length).Select(i => "ACGT"[rnd.Next(4)]).ToArray());
        }

        private static string WithErrors(Random rnd, string read, double errorRate)
        {
            // Returning early draws no random numbers, so an error-free library keeps the same
            // fragment draws for a given seed.
            if (errorRate == 0)
                return read;
            char[] bases = read.ToCharArray();
            for (int i = 0; i < bases.Length; i++)
                if (rnd.NextDouble() < errorRate)
                    bases[i] = "ACGT".Replace(bases[i].ToString(), "")[rnd.Next(3)];
            return new string(bases);
        }

        public void WriteReads(string ext = "fq")
        {
            File.WriteAllText("r_1." + ext, Reads1.ToString());
            File.WriteAllText("r_2." + ext, Reads2.ToString());
        }

        public static void AddRecord(StringBuilder sb, string ext, int i, string seq)
        {
            // FASTQ records get a quality line of one 'I' per base; any other ext gives a two-line
            // FASTA record.
            if (ext == "fq")
                sb.Append($"@r{i}\n{seq}\n+\n{new string('I', seq.Length)}\n");
            else
                sb.Append($">r{i}\n{seq}\n");
        }

        public static List<string> Contigs(string fastaFile)
        {
            // Every non-empty line that is not a header counts as a contig, so a sequence wrapped
            // over several lines would come back as several contigs.
            return File.ReadAllLines(fastaFile).Where(l => l.Length > 0 && l[0] != '>').ToList();
        }

        /// <summary>Runs the program; asserts its contigs stand in the genome or its reverse complement.</summary>
        public List<string> Assemble(params string[] args)
        {
            Program.Main(args);
            // The contig file is the argument that follows -o.
            string outFile = args[Array.IndexOf(args, "-o") + 1];
            List<string> contigs = Contigs(outFile);
            string rc = EbarUtility.ReverseComplement(Genome);
            Assert.NotEmpty(contigs);
            // Each contig must appear exactly on one genome strand, so any base error fails the
            // run.
            Assert.All(contigs, c => Assert.True(Genome.Contains(c) || rc.Contains(c)));
            return contigs;
        }

        public void Dispose()
        {
            // The old folder is made current again before the temporary folder, and everything the
            // run wrote into it, are deleted.
            Directory.SetCurrentDirectory(oldDir);
            Directory.Delete(Dir, true);
        }
    }
}
