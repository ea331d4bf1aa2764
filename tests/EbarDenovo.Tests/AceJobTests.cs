/*
 * Assembles the default library with the -A switch, then checks each contig three ways: the
 * read-alignment ACE file places every read on the contig's own bases, the pair-alignment ACE file
 * does too, and the coverage file has one line per base with a positive count.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class AceJobTests
    {
        // Every RD read must match the contig's bases from its AF offset (1-based).
        private static void AssertReadsLieOnContig(string aceFile, string contig)
        {
            string[] lines = File.ReadAllLines(aceFile);
            // Keys each AF line's second field, the read name, to its fourth field, the offset; a
            // read named twice would make ToDictionary throw.
            var offsets = lines.Where(l => l.StartsWith("AF ")).Select(l => l.Split(' ')).ToDictionary(f => f[1], f => int.Parse(f[3]));
            Assert.NotEmpty(offsets);
            for (int i = 0; i < lines.Length; i++)
            {
                if (!lines[i].StartsWith("RD "))
                    continue;
                // The sequence is taken from the single line right after the RD header.
                string read = lines[i + 1];
                // AF offsets are 1-based, so offset 1 starts the read at contig index 0; bases
                // before index 0 or past the contig end are skipped, so reads overhanging either
                // end still pass.
                int offset = offsets[lines[i].Split(' ')[1]] - 1;
                for (int j = 0; j < read.Length; j++)
                    if (offset + j >= 0 && offset + j < contig.Length)
                        Assert.Equal(contig[offset + j], read[j]);
            }
        }

        [Fact]
        public void AceAndCoverageFilesAlignReadsToEachContig()
        {
            using (var lib = new Library())
            {
                var contigs = lib.Assemble("-A", "r_1.fq", "r_2.fq", "-o", "out.fa");
                for (int n = 1; n <= contigs.Count; n++)
                {
                    string contig = contigs[n - 1];
                    // Per-contig files are numbered from 1 and padded to six digits, so contig 1
                    // is checked in out_read_align/000001-ra.ace.
                    AssertReadsLieOnContig($"out_read_align/{n:000000}-ra.ace", contig);
                    AssertReadsLieOnContig($"out_pair_align/{n:000000}-pa.ace", contig);
                    var coverage = File.ReadAllLines($"out_coverage/{n:000000}-cov.txt");
                    Assert.Equal(contig.Length, coverage.Length);
                    // The second comma-separated field of every coverage line must be above zero.
                    Assert.All(coverage, l => Assert.True(int.Parse(l.Split(',')[1]) > 0));
                }
            }
        }
    }
}
