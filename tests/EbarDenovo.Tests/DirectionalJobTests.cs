/*
 * With reads drawn only from the forward strand, -2 must give contigs found in the genome as
 * written and -1 contigs that are not, which leaves only the reverse complement because Assemble
 * already requires one strand.
 */
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class DirectionalJobTests
    {
        [Fact]
        public void StrandSpecificRunsGiveOppositeStrands()
        {
            using (var lib = new Library(forwardOnly: true))
            {
                Assert.All(lib.Assemble("-2", "r_1.fq", "r_2.fq", "-o", "out2.fa"), c => Assert.Contains(c, lib.Genome));
                Assert.All(lib.Assemble("-1", "r_1.fq", "r_2.fq", "-o", "out1.fa"), c => Assert.DoesNotContain(c, lib.Genome));
            }
        }
    }
}
