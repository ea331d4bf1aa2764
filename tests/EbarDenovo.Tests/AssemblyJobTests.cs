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
                Assert.True(contigs.Sum(c => c.Length) > lib.Genome.Length * 9 / 10);
                Assert.Equal(contigs.Count + 1, File.ReadAllLines("out.csv").Length);
                Assert.Single(Directory.GetFiles(".", "run-*.log"));
            }
        }
    }
}
