/*
 * Checks command-line handling: a refused argument list must make Config return false and make
 * Main write nothing. An accepted list must derive the CSV, chimera, ending, index and data file
 * names from its -o, -k and -d values. Also checks the insert-size mean and spread on a two-value
 * example.
 */
using System.IO;
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Cases cover a read file that does not exist, a single file, the same file twice, no read
        /// files, the -x switch and both help switches.
        /// </summary>
        [Theory]
        [InlineData("missing.fq", "r_2.fq")]
        [InlineData("r_1.fq")]
        [InlineData("r_1.fq", "r_1.fq")]
        [InlineData("-o", "out.fa")]
        [InlineData("-x", "r_1.fq", "r_2.fq")]
        [InlineData("-h")]
        [InlineData("-?")]
        public void RefusedCommandLinesWriteNothing(params string[] args)
        {
            using (var lib = new Library(genomeLength: 600))
            {
                Assert.False(new EbarParas().Config(args));
                Program.Main(args);
                // Only r_1.fq and r_2.fq may remain, so Main wrote no output or log.
                Assert.Equal(2, Directory.GetFileSystemEntries(".").Length);
            }
        }

        /// <summary>
        /// Whatever the extension, or none, the other outputs take the stem of the contig file, so
        /// out.txt still gives out.csv, out-chimera.fa and out-ending.fa.
        /// </summary>
        [Theory]
        [InlineData("out.fa", "out.csv", "out-chimera.fa", "out-ending.fa")]
        [InlineData("out.fasta", "out.csv", "out-chimera.fa", "out-ending.fa")]
        [InlineData("out.txt", "out.csv", "out-chimera.fa", "out-ending.fa")]
        [InlineData("out", "out.csv", "out-chimera.fa", "out-ending.fa")]
        public void OutputNamesDeriveFromTheContigFile(string outFile, string csv, string chimera, string ending)
        {
            using (var lib = new Library(genomeLength: 600))
            {
                var paras = new EbarParas();
                Assert.True(paras.Config(new[] { "r_1.fq", "r_2.fq", "-o", outFile, "-k", "12", "-d", "lib" }));
                Assert.Equal((csv, chimera, ending), (paras.strCsvFile, paras.strCmrFile, paras.strEndFile));
                // The index name carries the -k value, and -d lib becomes lib.zip in the current
                // folder and turns saving on.
                Assert.Equal("indx-12.txt", paras.strIndxFile);
                Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "lib.zip"), paras.strDataFile);
                Assert.True(paras.bSave);
            }
        }

        [Fact]
        public void InsertSizeSpreadIsTheStandardDeviationOfTheSizes()
        {
            // Sizes 100 and 103 carry equal weight, giving a mean of 101.5; each lies 1.5 from it,
            // so the population standard deviation is 1.5.
            var counter = new InsertSizeCounter(100, 6);
            counter.Add(103, 6);
            Assert.Equal(101.5, counter.AvgSize());
            Assert.Equal(1.5, counter.StdDev(), 6);
        }
    }
}
