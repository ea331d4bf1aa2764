/*
 * Runs the whole program on simulated paired reads. An error-free library must give exact contigs
 * that cover most of the genome, a CSV line per contig and one run log. Reads with 1%
 * substitutions must give contigs that differ from the genome in at most one base per 300.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class AssemblyJobTests
    {
        [Fact]
        public void AssemblesPairedReadsIntoExactContigs()
        {
            using (var lib = new Library())
            {
                var contigs = lib.Assemble("r_1.fq", "r_2.fq", "-o", "out.fa");
                // Together the contigs must hold more than nine tenths of the genome's length, so
                // more than 2700 bases for the default 3000.
                Assert.True(contigs.Sum(c => c.Length) > lib.Genome.Length * 9 / 10);
                // out.csv takes its name from -o and has one line per contig plus one more.
                Assert.Equal(contigs.Count + 1, File.ReadAllLines("out.csv").Length);
                Assert.Single(Directory.GetFiles(".", "run-*.log"));
            }
        }

        [Fact]
        public void ReadsWithErrorsGiveContigsWithAtMostOneErrorIn300Bases()
        {
            using (var lib = new Library(seed: 13, errorRate: 0.01))
            {
                // Program.Main is called directly because Assemble requires exact contigs, which
                // erroneous reads need not give.
                Program.Main(new[] { "r_1.fq", "r_2.fq", "-o", "out.fa" });
                var contigs = Library.Contigs("out.fa");
                Assert.NotEmpty(contigs);
                Assert.All(contigs, c => Assert.True(Mismatches(lib.Genome, c) * 300 <= c.Length));
            }
        }

        /// <summary>
        /// Finds the 30 bases from the contig's middle on either genome strand, lines the whole
        /// contig up from there and counts the bases that differ. Positions that fall off the
        /// genome count as mismatches, and the lower count of the two strands is returned.
        /// </summary>
        private static int Mismatches(string genome, string contig)
        {
            int best = int.MaxValue, mid = contig.Length / 2;
            foreach (string g in new[] { genome, EbarUtility.ReverseComplement(genome) })
            {
                int found = g.IndexOf(contig.Substring(mid, 30));
                if (found < 0)
                    continue;
                // start is where the contig's first base lands: a 400-base contig (mid 200) whose
                // anchor is found at 1000 starts at 800.
                int start = found - mid;
                int mismatches = 0;
                for (int i = 0; i < contig.Length; i++)
                    if (start + i < 0 || start + i >= g.Length || g[start + i] != contig[i])
                        mismatches++;
                best = Math.Min(best, mismatches);
            }
            return best;
        }
    }
}
