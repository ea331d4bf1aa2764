/*
 * Runs one assembly. It reads the parameters and builds the read index and mapping. When assembly
 * is requested, it runs it, counts read usage, optionally checks chimeras, writes extra output and
 * prints the totals gathered in EbarStatistics. Indexing and assembly share the writer and the
 * statistics, so figures from both reach the same summary.
 */
using System.Text;

namespace GardaNix.EbarDenovo
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // DotNetZip's zip streams need the IBM437 code page.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            EbarParas paras = new EbarParas();
            // If configuration fails, it returns before anything is opened, so there is nothing to
            // close.
            if (!paras.Config(args))
                return;

            EbarWriter writer = new EbarWriter(paras);
            EbarStatistics statistics = new EbarStatistics();
            DataHouse dh = new DataHouse(paras);
            EbarIndexing indexing = new EbarIndexing(paras, dh, writer, statistics);

            // Even when building fails, the two Close calls below still run.
            if (indexing.Build())
            {
                indexing.FinishIndexingAndMapping();

                if (paras.DoAssembly())
                {
                    EbarAssembly assembly = new EbarAssembly(dh, paras, writer, statistics);
                    assembly.RunAssembly();
                    assembly.FinalCountUsage();
                    if (paras.bOutputChimera)
                        assembly.FinalChimeraCheck();
                    assembly.OutputExtraInfo();

                    writer.WriteLine("Contigs: {0}  bases: {1}  longest: {2}", statistics.contigCount,
                        statistics.contigBases, statistics.longestContig);
                    writer.WriteLine("Spots: {0}  reads used: {1}  pairs used: {2}", dh.spotCount,
                        statistics.usageSpot, statistics.usagePair);
                }
            }

            indexing.Close();
            writer.Close();
        }
    }
}
