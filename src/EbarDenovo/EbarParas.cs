/*
 * Holds the assembler's run settings and fills them from the command line. Config walks the
 * arguments once, setting fields from single-letter options and collecting input files two at a
 * time into read-source pairs. It then rejects a run with no inputs, an odd number of inputs or a
 * pair naming the same file twice, derives the assembly name and, for actions above 1, the side
 * output file names, and prepares the ACE and coverage directories. The per-contig path getters
 * rely on those directory paths having been set by Config. InsertSizeCounter keeps running size
 * statistics, and UpdateInsertParameters turns a measured distance spread into insert-length
 * bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

using GardaNix.GSLib;


namespace GardaNix.EbarDenovo
{
    /// <summary>
    /// Accumulates a weighted distribution of sizes (count, sum, sum of squares, minimum and
    /// maximum), which is enough to give the mean and standard deviation without keeping each
    /// value.
    /// </summary>
    public class InsertSizeCounter
    {
        public long numSize = 0;
        public int maxSize;
        /// <summary>
        /// Starts at int.MaxValue so that the first Add with any size replaces it; maxSize starts
        /// at 0.
        /// </summary>
        public int minSize = int.MaxValue;
        /// <summary>
        /// sumSize and sumSS are long because size times count, and size squared times count, can
        /// pass int range; for example, size 300 with count 30000 gives a sumSS of 2.7 billion.
        /// </summary>
        public long sumSize;
        public long sumSS;

        public InsertSizeCounter()
        {
        }

        /// <summary>
        /// Starts the tally with one size seen count times, so min and max both equal that size.
        /// </summary>
        public InsertSizeCounter(int size, int count)
        {
            // A negative count is taken by its absolute value, so a count of -3 is tallied as
            // three entries.
            if( count < 0 )
            {
                count = -count;
            }

            this.numSize = count;
            this.sumSize = (long)size * (long)count;
            this.sumSS = (long)size * (long)size * count;
            this.minSize = size;
            this.maxSize = size;
        }

        public void Add(int size, int count)
        {
            // As in the constructor, a negative count is counted by its absolute value, so
            // Add(200, -3) adds three entries of 200.
            if (count < 0)
            {
                count = -count;
            }

            this.numSize += count;
            this.sumSize += (long)size * (long)count;
            this.sumSS += (long)size * (long)size * count;
            if( this.minSize > size )
            {
                this.minSize = size;
            }

            if( this.maxSize < size )
            {
                this.maxSize = size;
            }
        }

        /// <summary>
        /// Mean size as sumSize / numSize; with numSize 0 the double division gives NaN.
        /// </summary>
        public double AvgSize()
        {
            return ( (double)sumSize / (double)numSize );
        }
        /// <summary>
        /// Population standard deviation from the running sums, computed as sqrt(sumSS/n − mean²).
        /// Example: 10 entries of 200 and 10 of 220 give a mean of 210, sumSS/n of 44200, a
        /// variance of 100 and a result of 10.
        /// </summary>
        public double StdDev()
        {
            // Up to 10 entries the sums are not used and a fixed 30 is returned.
            if (numSize <= 10)
            {
                return 30;
            }

            double avg = (double)sumSize / numSize;
            return ( Math.Sqrt( (double)sumSS / numSize - avg * avg ) );
        }

        /// <summary>
        /// Copies all five tally fields into a new counter, so later Add calls on either one leave
        /// the other unchanged.
        /// </summary>
        public InsertSizeCounter Clone()
        {
            InsertSizeCounter child = new InsertSizeCounter();

            child.numSize = this.numSize;
            child.maxSize = this.maxSize;
            child.minSize = this.minSize;
            child.sumSize = this.sumSize;
            child.sumSS = this.sumSS;

            return child;
        }

    }
    /// <summary>
    /// Parameters.
    /// </summary>
    public class EbarParas
    {
        /// <summary>
        /// Set by -a. DoAssembly treats 1 and 4 as no assembly, NeedSaveIndex needs 2 or less, and
        /// Config derives side file names only above 1 and prepares output directories only at 2 or
        /// more.
        /// </summary>
        private int action = 3;  //1: checking 2. indexing 3. assembling
        /// <summary>
        /// Cleared by -F, which sets strDataFormat explicitly.
        /// </summary>
        public bool bCheckFilenameExt = true;
        /// <summary>
        /// Set by -1 or -2 together with StrainSpecType.
        /// </summary>
        public bool bDirectional = false;
        public bool bDebug = false;
        /// <summary>
        /// True when the -d archive already exists and holds exactly three entries; Config then
        /// clears bSave.
        /// </summary>
        public bool bValidStoredZipFile = false;
        /// <summary>
        /// Set by -d and cleared at the end of Config when the stored archive is already valid.
        /// </summary>
        public bool bSave = false;
        public bool bUpdateIndex = false;
        /// <summary>
        /// Config never sets it. UpdateInsertParameters adds it to the measured average distance,
        /// so it must hold the read length before that call.
        /// </summary>
        public int readLen = -1;

        public int maxReadLen;
        public int readLenAndhalf = 130;

        /// <summary>
        /// Set by -e.
        /// </summary>
        public int errorTol = 20;

        /// <summary>
        /// Set by -k, which also renames strIndxFile to match.
        /// </summary>
        public int indexLen = 15;
        /// <summary>
        /// Set by -n.
        /// </summary>
        public int nailLen = 10;
        /// <summary>
        /// Set by -c.
        /// </summary>
        public int contigSize = 0;
        public int expectCount = 20;

        /// <summary>
        /// Turned on by -O, which may also take a new maxOverlap; -S turns it off.
        /// </summary>
        public bool bOverlap = false;

        // Average insert size for paired-end library used
        public int insertLength = 200;  

        // min-Insert length for pair-end library
        public int minInsertLen = 150;

        // max-Insert length for pair-end library 
        public int maxInsertLen = 300;  

        public int lowCoverage = 5;

        // standard derivation of transcript size
        public int insertStdDev = 60; 

        // min-Transcript length for mRNA library
        public int minReadLen = 3000; 

        // Max overlap between relational contigs
        public int maxOverlap = 24;

        /// <summary>
        /// zeroThreshold is set by -z and testThreshold by -t.
        /// </summary>
        public int zeroThreshold = -1;
        public int testThreshold = 15;

        /// <summary>
        /// Set by -o. Config derives the assembly name from it and, for actions above 1, every side
        /// output name as well.
        /// </summary>
        public string strOutFile = "output.fa";

        public string strDataFormat = "fastq";

        /// <summary>
        /// These default side names are kept only when action is 1 or lower; otherwise Config
        /// replaces them with names built from strOutFile.
        /// </summary>
        public string strCsvFile = "output.csv";

        public string strSubFile = "output-subs.fa";

        public string strSnpFile = "output-snps.fa";

        public string strGrpFile = "output-groups.fa";

        public string strCmrFile = "output-chimera.fa";

        public string strEndFile = "output-ending.fa";

        public string strOverlapFile = "output-overlap.fa";

        public string strDelusionFile = "output-delusion.fa";

        // For automatic estimating insert size.
        public bool bAutoEstimate  = true;

        /// <summary>
        /// Set by -T.
        /// </summary>
        public int nThreads = 1;
        public int nLookAheadDistance = 30;
        public int nIndexLevelUp = 100;
        public int nIndexLevelRepeat = 2000;

        /// <summary>
        /// Rewritten by -k as indx-&lt;k&gt;.txt; the default name matches indexLen 15.
        /// </summary>
        public string strIndxFile = "indx-15.txt";
        public string strPairFile = "pair.txt";
        public string strReadFile = "read.txt";
        public string strRunFile = "run.txt";
        public string strSpotFile = "spot.txt";

        /// <summary>
        /// Replaced by -d with &lt;name&gt;.zip joined to the current directory.
        /// </summary>
        public string strDataFile = "data.zip";


        /// <summary>
        /// Both are on by default; -v clears bVerbose and -l clears bLog.
        /// </summary>
        public bool bVerbose = true;
        public bool bLog = true;

        /// <summary>
        /// Set by -L and cleared by -S.
        /// </summary>
        public bool bDelution = false;

        /// <summary>
        /// -P toggles it and -S clears it.
        /// </summary>
        public bool bOutputSNP = false;

        /// <summary>
        /// -G toggles it and -S clears it.
        /// </summary>
        public bool bOutputGroupContig = false;

        /// <summary>
        /// Set by -Q; -S leaves it alone.
        /// </summary>
        public bool bOutputChimera = false;

        /// <summary>
        /// Set by -C.
        /// </summary>
        public int nChimericSegLen = 50;

        /// <summary>
        /// -1 and -2 set it to 1 or 2; the value 3 stays when neither is given.
        /// </summary>
        public int StrainSpecType = 3;

        /// <summary>
        /// -A sets both ACE and coverage output; -S clears only bOutputACE.
        /// </summary>
        public bool bOutputACE = false;
        public bool bOutputCoverage = false;
        /// <summary>
        /// When the matching output is on, Config replaces these with full directory paths under
        /// the current directory, and the getters below build per-contig file names inside them.
        /// </summary>
        public string strAcePairPath = "ace";
        public string strAceReadPath = "ace";
        public string strCoveragePath = "cov";

        /// <summary>
        /// Taken to the minute when the object is built, and used in assemblyName.
        /// </summary>
        public string timeStamp = DateTime.Now.ToString("yyyyMMddHHmm");
        /// <summary>
        /// Replaced in Config by the output file's first tag plus timeStamp.
        /// </summary>
        public string assemblyName = "XXX-yyyyMMddHHmm";


        /// <summary>
        /// Sets the insert-length window from a measured distance distribution. The centre is
        /// readLen plus the average distance, and the half-width is 3.2906 standard deviations, the
        /// two-sided 99.9% point of a normal curve. Example: readLen 100, averageDi 100 and
        /// varianceDi 400 give a centre of 200, a spread of 65 (65.8 truncated) and bounds of 135
        /// to 265. insertLength and insertStdDev are left unchanged.
        /// </summary>
        public void UpdateInsertParameters(DistanceCounter distCounter )
        {
            int averSize = readLen + (int)distCounter.averageDi;

            double deltaSize = Math.Sqrt(distCounter.varianceDi );
            int spread = (int)(deltaSize * 3.2906);   // 99.9% scale for estimating 
            maxInsertLen = averSize + spread;
            minInsertLen = averSize - spread;
        }

        /// <summary>
        /// Reads the command line left to right and returns true only when the inputs and options
        /// are usable. Help, version, an unknown option, a missing file or an invalid pairing print
        /// a message and return false. Options act in the order given, so a later one overrides an
        /// earlier one on the same field. Side effects happen during the call: the -d archive is
        /// checked, and output directories are created or emptied.
        /// </summary>
        public bool Config(string[] args)
        {
            int nCount = 0;

            // Both lists are rebuilt on every call, so a second Config call starts from no inputs
            // while the other fields keep their current values.
            listInFiles = new List<string>();
            listReadSource = new List<ReadSource>();
            // The current directory anchors the -d archive and the ACE and coverage directories,
            // and whether it contains '/' picks the separator used to join paths.
            string curdir = System.IO.Directory.GetCurrentDirectory();
            for (; nCount < args.Length; nCount ++)
            {
                // Only the character after the dash is examined, so -out acts like -o. A lone '-'
                // is one character long and is handled as a file name.
                if (args[nCount].Length > 1 && args[nCount][0] == '-') //Is letter command ? 
                {
                    switch (args[nCount][1])
                    {
                        case '1':
                            StrainSpecType = 1;
                            bDirectional = true;
                            break;
                        case '2':
                            StrainSpecType = 2;
                            bDirectional = true;
                            break;
                        case 'Q':
                            bOutputChimera = true;
                            break;
                        case 'C':
                            // Set reads to be chimerial
                            if(IsNumberNext(args, nCount))
                            {
                                this.nChimericSegLen = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        // Like every numeric option, -a consumes the next argument only when
                        // IsNumberNext accepts it. Otherwise the field keeps its value and the
                        // next argument is processed on its own; for example, -a -o x leaves
                        // action at 3.
                        case 'a':
                            if (IsNumberNext(args, nCount))
                            {
                                action = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        case 'A':
                            bOutputACE = true;
                            bOutputCoverage = true;
                            break;
                        case 'c':
                            if (IsNumberNext(args, nCount))
                            {
                                contigSize = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        // -d needs a following name and takes it even if it starts with a dash;
                        // without one the usage line is printed and Config fails. Example: -d run
                        // in /home/u gives /home/u/run.zip.
                        case 'd':
                            if (nCount + 1 >= args.Length)
                                goto default;
                            bSave = true;
                            strDataFile = args[++nCount]  + ".zip";
                            if (curdir.IndexOf('/') >= 0)
                            {
                                strDataFile = string.Format("{0}/{1}",curdir, strDataFile);
                            }
                            else
                            {
                                strDataFile = string.Format("{0}\\{1}", curdir, strDataFile);
                            }

                            // An existing archive is opened and checked now; a missing one leaves
                            // bValidStoredZipFile false, so bSave stays on.
                            if (File.Exists(strDataFile))
                            {
                                bValidStoredZipFile = ValidateZipFile();
                            }
                            break;
                        case 'D':
                            bDebug = true;
                            break;
                        case 'e':
                            if (IsNumberNext(args, nCount))
                            {
                                errorTol = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        // -G and -P flip their flag, so giving either one twice restores the
                        // earlier state.
                        case 'G':
                            bOutputGroupContig = !bOutputGroupContig;
                            break;
                        // -i fixes the window to half and double the given length (for example, -i
                        // 300 gives 150 to 600) and turns off automatic estimation. A later -p or
                        // -q overrides one bound, while a later -i resets both.
                        case 'i':
                            if (IsNumberNext(args, nCount))
                            {
                                bAutoEstimate = false;
                                this.insertLength = int.Parse(args[nCount + 1]);

                                minInsertLen = insertLength / 2;
                                if (minInsertLen < 0)
                                {
                                    minInsertLen = 0;
                                }

                                this.maxInsertLen = insertLength * 2;
                                nCount ++;
                            }
                            break;
                        case 'O':
                            this.bOverlap = true;
                            if (IsNumberNext(args, nCount))
                            {
                                maxOverlap = int.Parse(args[nCount + 1]);
                                nCount++;
                            }
                            break;
                        case 'L':
                            bDelution = true;
                            break;
                        // -p and -q each set a single bound and also stop automatic estimation.
                        case 'p':
                            if (IsNumberNext(args, nCount))
                            {
                                bAutoEstimate = false;
                                this.minInsertLen = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        case 'P':
                            bOutputSNP = !bOutputSNP;
                            break;
                        case 'q':
                            if (IsNumberNext(args, nCount))
                            {
                                bAutoEstimate = false;
                                this.maxInsertLen = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        // Example: -k 21 sets indexLen to 21 and strIndxFile to indx-21.txt.
                        case 'k':
                            if (IsNumberNext(args, nCount))
                            {
                                indexLen = int.Parse(args[nCount + 1]);
                                strIndxFile = string.Format("indx-{0}.txt", indexLen);
                                nCount ++;
                            }
                            break;
                        case 'n':
                            if (IsNumberNext(args, nCount))
                            {
                                nailLen = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        case 'T':
                            if (IsNumberNext(args, nCount))
                            {
                                nThreads = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        // -S clears SNP, ACE, group, delution and overlap output but leaves
                        // bOutputCoverage and bOutputChimera set, so -A -S still writes coverage.
                        // Options after -S can turn the cleared flags back on.
                        case 'S':
                            bOutputSNP = false;
                            bOutputACE = false;
                            bOutputGroupContig = false;
                            bDelution = false;
                            bOverlap = false;
                            break;
                        case 'l':
                            bLog = false;
                            break;
                        // -F takes the next argument as the data format whatever it looks like,
                        // and turns off the file-extension check.
                        case 'F':
                            if (nCount + 1 >= args.Length)
                                goto default;
                            bCheckFilenameExt = false;
                            this.strDataFormat = args[nCount + 1];
                            nCount ++;
                            break;
                        case 'v':
                            bVerbose = false;
                            break;
                        case 'z':
                            if (IsNumberNext(args, nCount))
                            {
                                zeroThreshold = int.Parse(args[nCount + 1]);
                                nCount ++;
                            }
                            break;
                        case 't':
                            if (IsNumberNext(args, nCount))
                            {
                                testThreshold = int.Parse(args[nCount + 1]);
                                nCount++;
                            }
                            break;
                        // Like -d and -F, -o needs a following argument and falls to the usage
                        // line without one.
                        case 'o':
                            if (nCount + 1 >= args.Length)
                                goto default;
                            this.strOutFile = args[++ nCount];
                            break;
                        // -h and -? print their text and return false, so no run follows.
                        case 'h':
                            PrintHelp();
                            return false;
                        case '?':
                            PrintVersion();
                            return false;

                        // Any other option letter, or -d, -F or -o as the last argument, prints a
                        // short usage line and stops parsing.
                        default:
                            Console.WriteLine("ex: EbarDenovo [-l] [-c 100] inputfile1 inputfile2 [-o outputfile]");
                            return false;
                    }
                }
                else
                {
                    // Files must exist when they are parsed. Each second file closes a pair with
                    // the one before it, so the expected order is first1 second1 first2 second2.
                    if (!File.Exists(args[nCount]))
                    {
                        Console.WriteLine("The inputfile {0} is missing.", args[nCount]);
                        return false;
                    }
                    else
                    {
                        this.listInFiles.Add(args[nCount]);
                        int n = listInFiles.Count;
                        if( n % 2 == 0 )
                        {
                            ReadSource readSource = new ReadSource();
                            readSource.fileName1 = listInFiles[n-2];
                            readSource.fileName2 = listInFiles[n-1 ];

                            listReadSource.Add(readSource);
                        }
                    }
                }
            }    
          
         
            if( listInFiles.Count == 0 )
            {
                Console.WriteLine("No inputfile.");
                return false;
            }

            // An odd count would leave the last file without a partner in listReadSource.
            if (listInFiles.Count % 2 == 1)
            {
                Console.WriteLine("Odd inputfiles({0}). EBARDenovo need even paired-end files.",
                    listInFiles.Count);
                return false;
            }

            int nPair;
            // The names in each pair are compared as plain strings, so only an identical spelling
            // is rejected.
            for (nPair = 0; nPair < listInFiles.Count; nPair += 2)
            {
                if (listInFiles[nPair] == listInFiles[nPair + 1])
                {
                    Console.WriteLine("The inputfiles are the same: {0}.", listInFiles[nPair]);
                    return false;
                }
            }
           
            // if specified storeFile as valid file. There is not required to save it again.
            if( bValidStoredZipFile )
            {
                bSave = false;
            }

            // The first tag is the text before the first dot; with no dot, or a dot at position 0,
            // the whole name is kept. Example: out.contigs.fa gives out, and assemblyName becomes
            // out-<timeStamp>.
            int n1 = strOutFile.IndexOf(".");
            string firstTag;
            if (n1 <= 0)
            {
                firstTag = strOutFile;
            }
            else
            {
                firstTag = strOutFile.Substring(0, n1);
            }
    
            assemblyName = string.Format("{0}-{1}", firstTag, timeStamp);

            // Stays ace when action is 1 or lower, because the side-name block below is skipped.
            string prexFilename = "ace";

            // The checks test .fasta first because .fa is a prefix of .fasta, and a hit counts
            // only past position 0. Example: run.fa gives run-groups.txt, run-subs.fa, run.csv and
            // the prefix run. A name with no known extension, such as result, gets suffixes
            // appended, as in result-groups.txt and result.csv.
            if (action > 1)
            {
                int type = 0;
                n1 = strOutFile.IndexOf(".fasta");
                if (n1 > 0)
                {
                    type = 1;
                }
                else if (strOutFile.IndexOf(".fa") > 0)
                {
                    type = 2;
                }
                else if (strOutFile.IndexOf(".txt") > 0)
                {
                    type = 3;
                }
                switch (type)
                {
                    case 1:
                        // string.Replace swaps every occurrence of the extension in the name, not
                        // only the last one.
                        strGrpFile = strOutFile.Replace(".fasta", "-groups") + ".txt";
                        strSubFile = strOutFile.Replace(".fasta", "-subs") + ".fa";
                        strSnpFile = strOutFile.Replace(".fasta", "-snps") + ".fa";
                        strCmrFile = strOutFile.Replace(".fasta", "-chimera") + ".fa";
                        strEndFile = strOutFile.Replace(".fasta", "-ending") + ".fa";
                        strOverlapFile = strOutFile.Replace(".fasta", "-overlap") + ".fa";
                        strDelusionFile = strOutFile.Replace(".fasta", "-delution")+".fa";
                        prexFilename = strOutFile.Replace(".fasta", "");
                        strCsvFile = strOutFile.Replace(".fasta",  ".csv");
                        break;
                    case 2:
                        strGrpFile = strOutFile.Replace(".fa", "-groups") + ".txt";
                        strSubFile = strOutFile.Replace(".fa", "-subs") + ".fa";
                        strSnpFile = strOutFile.Replace(".fa", "-snps") + ".fa";
                        strCmrFile = strOutFile.Replace(".fa", "-chimera") + ".fa";
                        strEndFile = strOutFile.Replace(".fa", "-ending") + ".fa";
                        strOverlapFile = strOutFile.Replace(".fa", "-overlap") + ".fa";
                        strDelusionFile = strOutFile.Replace(".fa", "-delution") + ".fa";
                        prexFilename = strOutFile.Replace(".fa", "");
                        strCsvFile = strOutFile.Replace(".fa", ".csv");
                        break;
                    case 3:
                        strGrpFile = strOutFile.Replace(".txt", "-groups") + ".txt";
                        strSubFile = strOutFile.Replace(".txt", "-subs") + ".fa";
                        strSnpFile = strOutFile.Replace(".txt", "-snps") + ".fa";
                        strCmrFile = strOutFile.Replace(".txt", "-chimera") + ".fa";
                        strEndFile = strOutFile.Replace(".txt", "-ending") + ".fa";
                        strOverlapFile = strOutFile.Replace(".txt", "-overlap") + ".fa";
                        strDelusionFile = strOutFile.Replace(".txt", "-delution") + ".fa";
                        prexFilename = strOutFile.Replace(".txt", "");
                        strCsvFile = strOutFile.Replace(".txt", ".csv");
                        break;
                    default:
                        strGrpFile = strOutFile + "-groups.txt";
                        strSubFile = strOutFile + "-subs.fa";
                        strSnpFile = strOutFile + "-snps.fa";
                        strCmrFile = strOutFile + "-chimera.fa";
                        strEndFile = strOutFile + "-ending.fa";
                        strOverlapFile = strOutFile + "-overlap.fa";
                        strDelusionFile = strOutFile + "-delution.fa";
                        prexFilename = strOutFile;
                        strCsvFile = strOutFile + ".csv";
                        break;
                }

            }


            // Each output directory is named after the file prefix under the current directory,
            // e.g. run_pair_align. With action 2 or more it is created, or, if it already exists,
            // the files directly inside it are deleted so that no earlier contig files remain;
            // subdirectories are left in place.
            if (bOutputACE)
            {
                if( curdir.IndexOf('/') >= 0 )
                {
                    strAcePairPath = string.Format("{0}/{1}_pair_align", curdir, prexFilename);
                }
                else
                {
                    strAcePairPath = string.Format("{0}\\{1}_pair_align", curdir, prexFilename);
                }

                if(action >= 2 )
                {
                    if (!System.IO.Directory.Exists(strAcePairPath))
                    {
                        System.IO.Directory.CreateDirectory(strAcePairPath);
                    }
                    else
                    {
                        string[] files = System.IO.Directory.GetFiles(strAcePairPath);
                        foreach (string file in files)
                        {
                            System.IO.File.Delete(file);
                        }
                    }
                }
            }

            // Same steps for the read alignment directory.
            if (bOutputACE)
            {
                if (curdir.IndexOf('/') >= 0)
                {
                    strAceReadPath = string.Format("{0}/{1}_read_align", curdir, prexFilename);
                }
                else
                {
                    strAceReadPath = string.Format("{0}\\{1}_read_align", curdir, prexFilename);
                }

                if (action >= 2)
                {

                    if (!System.IO.Directory.Exists(strAceReadPath))
                    {
                        System.IO.Directory.CreateDirectory(strAceReadPath);
                    }
                    else
                    {
                        string[] files = System.IO.Directory.GetFiles(strAceReadPath);
                        foreach (string file in files)
                        {
                            System.IO.File.Delete(file);
                        }
                    
                    }
                }
            }

            // The coverage directory depends only on bOutputCoverage, which -A sets and -S does
            // not clear.
            if (bOutputCoverage)
            {
                if (curdir.IndexOf('/') >= 0)
                {
                    strCoveragePath = string.Format("{0}/{1}_coverage", curdir, prexFilename);
                }
                else
                {
                    strCoveragePath = string.Format("{0}\\{1}_coverage", curdir, prexFilename);
                }

                if (action >= 2)
                {
                    if (!System.IO.Directory.Exists(strCoveragePath))
                    {
                        System.IO.Directory.CreateDirectory(strCoveragePath);
                    }
                    else
                    {
                        string[] files = System.IO.Directory.GetFiles(strCoveragePath);
                        foreach (string file in files)
                        {
                            System.IO.File.Delete(file);
                        }

                    }
                }
            }
            

            return true;
        }

        /// <summary>
        /// True when another argument follows and its first character is a digit. Only that
        /// character is checked, so the whole value must still parse as an int, and a negative
        /// number is never taken as a value.
        /// </summary>
        private static bool IsNumberNext(string[] args, int nCount)
        {
            return nCount + 1 < args.Length && args[nCount + 1].Length > 0 && char.IsDigit(args[nCount + 1][0]);
        }

        /// <summary>
        /// Counts the entries of the -d archive by reading through it, and accepts the archive only
        /// when it has exactly three. The zip stream is opened with leaveOpen true, so the file
        /// stream is closed separately in the finally block.
        /// </summary>
        private bool ValidateZipFile()
        {
            bool result = false;
        
            System.IO.FileStream fileStreamIn = new System.IO.FileStream(this.strDataFile, FileMode.Open);
            ZipInputStream zipInStream = new ZipInputStream(fileStreamIn, true);
            try
            {
                int numberOfFiles = 0;
                ZipEntry entry = zipInStream.GetNextEntry();
                while ( entry != null )
                {
                    numberOfFiles ++;
                    entry = zipInStream.GetNextEntry();
                }
                if (numberOfFiles == 3)
                {
                    result = true;
                }
            }
            finally
            {
                zipInStream.Close();
                fileStreamIn.Close();
            }

            return result;
        }

        /// <summary>
        /// True only when bUpdateIndex is set and action is at most 2.
        /// </summary>
        public bool NeedSaveIndex()
        {
            if( bUpdateIndex && action <= 2 )
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// False for action 1 and 4, true for any other value such as 2 or 3.
        /// </summary>
        public bool DoAssembly()
        {
            if (this.action == 1||
                this.action == 4)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Null until Config runs. After that, listInFiles holds every input path in command-line
        /// order and listReadSource holds one entry per consecutive pair.
        /// </summary>
        public List<string> listInFiles;
        public List<ReadSource> listReadSource;

        #region From SIscore_
        /// <summary>
        /// Builds the per-contig file name inside strAcePairPath with the number zero-padded to six
        /// digits; for example, contig 42 gives 000042-pa.ace. A '/' anywhere in the directory path
        /// selects '/' as the separator, otherwise a backslash is used.
        /// </summary>
        public string GetAcePairFilePath(int contigNo)
        {
            if (strAcePairPath.IndexOf('/') >= 0)
            {
                return string.Format("{0}/{1,6:000000}-pa.ace", strAcePairPath, contigNo);
            }
            return string.Format("{0}\\{1,6:000000}-pa.ace", strAcePairPath, contigNo);
        }

        /// <summary>
        /// Same scheme for read alignments, with names ending in -ra.ace.
        /// </summary>
        public string GetAceReadFilePath(int contigNo)
        {
            if (strAceReadPath.IndexOf('/') >= 0)
            {
                return string.Format("{0}/{1,6:000000}-ra.ace", this.strAceReadPath, contigNo);
            }
            return string.Format("{0}\\{1,6:000000}-ra.ace", this.strAceReadPath, contigNo);
        }

        /// <summary>
        /// Coverage text file per contig, for example 000042-cov.txt, using the same separator
        /// rule.
        /// </summary>
        public string GetCoverageFilePath(int contigNo)
        {
            if (strCoveragePath.IndexOf('/') >= 0)
            {
                return string.Format("{0}/{1,6:000000}-cov.txt", strCoveragePath, contigNo);
            }
            return  string.Format("{0}\\{1,6:000000}-cov.txt", strCoveragePath, contigNo);
        }
        /// <summary>
        /// Same name as the coverage text file but with an .svg ending.
        /// </summary>
        public string GetCoverageSVGFilePath(int contigNo)
        {
            if (strCoveragePath.IndexOf('/') >= 0)
            {
                return string.Format("{0}/{1,6:000000}-cov.svg", strCoveragePath, contigNo);
            }
            return string.Format("{0}\\{1,6:000000}-cov.svg", strCoveragePath, contigNo);
        }
        #endregion
 
        /// <summary>
        /// Prints the version banner; Config returns false right after it.
        /// </summary>
        private void PrintVersion()
        {
            Console.WriteLine("==============================================================================");
            Console.WriteLine("  EBARDenovo(Beta):V2.0.2 (Fusion) @2016/06/03");
            Console.WriteLine("                              Jane Doe (jane.doe@example.com), Taiwan");
            Console.WriteLine("==============================================================================");
            Console.WriteLine(" EBARDenovo -h for more information");
        }

        /// <summary>
        /// Prints the usage text for -h; Config returns false right after it.
        /// </summary>
        private void PrintHelp()
        {
            Console.WriteLine("==============================================================================");
            Console.WriteLine(" EBARDenovo(Beta): de novo assembler for paired-end genome sequencing.    ");
            Console.WriteLine("                                                  V2.0.2 (Fusion) @2016/06/03");
            Console.WriteLine(" Any question or error:                                              ");
            Console.WriteLine("                    Please report to Jane Doe (jane.doe@example.com) ");
            Console.WriteLine("==============================================================================");
            Console.WriteLine("(1) Basic IO parameters");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine("(On Windows Platform)");
            Console.WriteLine(" EbarDenovo inputfile1 inputfile2 -o outputfile ");
            Console.WriteLine("(On Linux/MacOS Platform)");
            Console.WriteLine("mono EbarDenovo.exe inputfile1 inputfile2 -o outputfile ");
            Console.WriteLine("");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine("(2) Display parameters");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine("EbarDenovo [-l] [-v]  inputfile1 inputfile2 -o outputfile");
            Console.WriteLine(" ");
            Console.WriteLine("Note: ");
            Console.WriteLine("(2.a) -l : log file as run-201101232129.log i.e. the log file began at 2011/01/23 21:29.");
            Console.WriteLine("(2.b) -v : verbose. The program will show each contigs during assembly.");
            Console.WriteLine(" ");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine("(3) Assebly quality parameters");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine("EbarDenovo  [-k 14] [-n 6] [-M 8] [-e 10] [-c 0] [-m 0] [-S 5] inputfile1 inputfile2 [-o outputfile]");
            Console.WriteLine(" ");
            Console.WriteLine("Note: ");
            Console.WriteLine("(3.a) -k : key size");
            Console.WriteLine("(3.b) -n : nail size");
            Console.WriteLine("(3.c) -M : minimal overlp between reads");
            Console.WriteLine("(3.d) -e : errors");
            Console.WriteLine("(3.d) -c : minimal size of contigs");
            Console.WriteLine("(3.e) -m : coverage limitation");
            Console.WriteLine("(3.f) -S : starting reads");
            Console.WriteLine("");
            Console.WriteLine("");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine("(4) Execution parameters");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine("EbarDenovo [-a 3] [-d ddd] [-T 1] inputfile1 inputfile2 [-o outputfile]");
            Console.WriteLine(" ");
            Console.WriteLine("Note: ");
            Console.WriteLine("(4.a) -a : action 1: only building indices, 2: save indices 3: run assembly");
            Console.WriteLine("(4.b) -d : the directory if indices. There will be 3 intermediate files:");
            Console.WriteLine("read.txt (ordered reads), pair.txt (pair info), indx-kk.txt (key file)");
            Console.WriteLine("(4.c) -T : running threads");
            Console.WriteLine("");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine(" (6) Help");
            Console.WriteLine("-----------------------------------------------------------------------");
            Console.WriteLine("EbarDenovo -h");
            Console.WriteLine("");
            Console.WriteLine("Note:");
            Console.WriteLine("It will dump the usage of EBAR programs on screen.");
        }

    }
}
