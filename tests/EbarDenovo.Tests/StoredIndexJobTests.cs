/*
 * Runs with -d lib to save the index, then empties both read files and runs again; getting the
 * same contigs shows that the second run loaded lib.zip instead of the reads.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class StoredIndexJobTests
    {
        [Fact]
        public void SavedIndexIsLoadedInsteadOfTheReads()
        {
            using (var lib = new Library())
            {
                var first = lib.Assemble("-d", "lib", "r_1.fq", "r_2.fq", "-o", "a.fa");
                // Without -k the index entry carries 15, and the archive holds exactly the index,
                // pair and read files.
                using (var zip = ZipFile.OpenRead("lib.zip"))
                    Assert.Equal(new[] { "indx-15.txt", "pair.txt", "read.txt" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));

                File.WriteAllText("r_1.fq", "");
                File.WriteAllText("r_2.fq", "");
                Assert.Equal(first, lib.Assemble("-d", "lib", "r_1.fq", "r_2.fq", "-o", "b.fa"));
            }
        }
    }
}
