/*
 * Adds read pairs whose first read joins 50 bases of one chromosome to 50 bases of the other.
 * Checks that the chimera file appears only with -Q, and that each of its records holds one of
 * these joins on either strand.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class ChimeraJobTests
    {
        [Fact]
        public void ChimericReadsJoiningTwoChromosomesAreReported()
        {
            using (var lib = new Library(genomeLength: 6000, seed: 5, chromosomes: 2))
            {
                // A 6000-base genome makes two chromosomes of 3000, so a at 500, 1200 or 2100 lies
                // in the first and a + 3200 (3700, 4400, 5300) in the second.
                var chimeras = new[] { 500, 1200, 2100 }.Select(a =>
                    lib.Genome.Substring(a, 50) + lib.Genome.Substring(a + 3200, 50)).ToList();
                for (int i = 0; i < chimeras.Count; i++)
                {
                    // The mate is the reverse complement of the 100 bases that start 200 past the
                    // chimera's second half, so it stays on the second chromosome.
                    int mate = lib.Genome.IndexOf(chimeras[i].Substring(50)) + 200;
                    // Ids from 9000 keep these records apart from the library's own r0, r1 and so
                    // on.
                    Library.AddRecord(lib.Reads1, "fq", 9000 + i, chimeras[i]);
                    Library.AddRecord(lib.Reads2, "fq", 9000 + i, EbarUtility.ReverseComplement(lib.Genome.Substring(mate, 100)));
                }
                lib.WriteReads();

                lib.Assemble("r_1.fq", "r_2.fq", "-o", "plain.fa");
                Assert.False(File.Exists("plain-chimera.fa"));

                lib.Assemble("-Q", "r_1.fq", "r_2.fq", "-o", "out.fa");
                var records = Library.Contigs("out-chimera.fa");
                Assert.NotEmpty(records);
                Assert.All(records, r => Assert.Contains(chimeras,
                    c => r.Contains(c) || r.Contains(EbarUtility.ReverseComplement(c))));
            }
        }
    }
}
