/*
 * Checks two switch sets. With -D, an ending file is written whose records are each a whole input
 * read on either strand. With -l and -v together, no contig is echoed to the console and no run
 * log is written.
 */
using System;
using System.IO;
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class SwitchJobTests
    {
        [Fact]
        public void DebugWritesTheReadsOfSeedPairsThatNothingJoins()
        {
            using (var lib = new Library())
            {
                // Three pairs of random 100-base reads, unrelated to the genome, get ids from
                // 9000.
                Random rnd = new Random(3);
                for (int i = 0; i < 3; i++)
                {
                    Library.AddRecord(lib.Reads1, "fq", 9000 + i, Library.RandomSequence(rnd, 100));
                    Library.AddRecord(lib.Reads2, "fq", 9000 + i, Library.RandomSequence(rnd, 100));
                }
                lib.WriteReads();
                // The text of both read files, searched below for whole read lines.
                string reads = lib.Reads1.ToString() + lib.Reads2;

                lib.Assemble("r_1.fq", "r_2.fq", "-o", "plain.fa");
                // Without -D, no ending file is written.
                Assert.False(File.Exists("plain-ending.fa"));

                lib.Assemble("-D", "r_1.fq", "r_2.fq", "-o", "out.fa");
                var records = Library.Contigs("out-ending.fa");
                Assert.NotEmpty(records);
                // Bounding each record by newlines makes it match a full read line, on either
                // strand, rather than part of one.
                Assert.All(records, r => Assert.True(reads.Contains("\n" + r + "\n")
                        || reads.Contains("\n" + EbarUtility.ReverseComplement(r) + "\n")));
            }
        }

        [Fact]
        public void NoLogNorContigEchoWithLAndV()
        {
            using (var lib = new Library())
            {
                // Console output is captured to see what the run echoes, and it is restored in
                // finally so that a failure cannot leave later tests writing into the capture.
                TextWriter console = Console.Out;
                StringWriter echo = new StringWriter();
                Console.SetOut(echo);
                try
                {
                    var contigs = lib.Assemble("-l", "-v", "r_1.fq", "r_2.fq", "-o", "out.fa");
                    Assert.All(contigs, c => Assert.DoesNotContain(c, echo.ToString()));
                }
                finally
                {
                    Console.SetOut(console);
                }
                // With these switches, no run log is left in the folder.
                Assert.Empty(Directory.GetFiles(".", "run-*.log"));
            }
        }
    }
}
