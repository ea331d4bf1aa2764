/*
 * Checks GSLib's sequence rules on small hand-worked inputs. These cover two-bit base codes and
 * their strand forms, and signed read ids whose sign picks the strand. They also cover the index,
 * mate and pair tables built on those ids, the key counter, the FASTQ and FASTA readers, and
 * mismatch counting.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GardaNix.GSLib;
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class SequenceRuleTests
    {
        [Fact]
        public void CodesAreTwoBitsFirstBaseHighestAndReverseStrandCodesTheComplement()
        {
            // A, C, G and T code as 0 to 3, with the first base in the highest bits, so ACGT gives
            // 00 01 10 11, which is 27.
            Assert.Equal(0b00_01_10_11, IntCoding.IndexStringToCode(true, "ACGT"));
            // Passing false codes the reverse complement: CGTT reversed and complemented is AACG.
            Assert.Equal(IntCoding.IndexStringToCode(true, "AACG"), IntCoding.IndexStringToCode(false, "CGTT"));
            // Any base outside ACGT makes the whole code -1.
            Assert.Equal(-1, IntCoding.IndexStringToCode(true, "ACNT"));
            // Decoding needs the length, since leading A bases code as zeros.
            Assert.Equal("GATTACA", IntCoding.CovertCodeToString(IntCoding.IndexStringToCode(true, "GATTACA"), 7));

            byte[] raw = Encoding.ASCII.GetBytes("ACGTTGCAAG");
            // GetLeftIndexCode codes the first 4 bytes as given; GetRightIndexCode codes the last
            // 4 on the reverse strand, so CAAG reads as CTTG.
            Assert.Equal(IntCoding.IndexStringToCode(true, "ACGT"), IntCoding.GetLeftIndexCode(raw, 4));
            Assert.Equal(IntCoding.IndexStringToCode(false, "CAAG"), IntCoding.GetRightIndexCode(raw, 4));

            var cs = new CompactString("ACGTTGCAAG");   // reverse complement CTTGCAACGT
            // Head codes read the stored string forward: 4 bases from index 0 give ACGT, and 4
            // from index 2 give GTTG.
            Assert.Equal(IntCoding.IndexStringToCode(true, "ACGT"), cs.HeadCode(4));
            Assert.Equal(IntCoding.IndexStringToCode(true, "GTTG"), cs.ToIntCodeFromHead(2, 4));
            // Tail codes read the reverse complement CTTGCAACGT from its start: 4 bases give CTTG,
            // and 4 from index 2 give TGCA.
            Assert.Equal(IntCoding.IndexStringToCode(true, "CTTG"), cs.TailCode(4));
            Assert.Equal(IntCoding.IndexStringToCode(true, "TGCA"), cs.ToIntCodeFromTail(2, 4));

            var set = new ReadSet();
            set.PutRead(1, cs);
            foreach (int id in new[] { 1, -1 })
                Assert.Equal(new CompactString(set[id].ToString()).ToIntCodeFromTail(2, 4), set[id].ToIntCodeFromTail(2, 4));
        }

        [Fact]
        public void MappedReadsReadBackAsGivenAndIdenticalReadsShareASerial()
        {
            var map = new ReadMapMulti();
            string small = "AACGT", large = "TTGCA";   // CompareToRC: AACGT < ACGTT, TTGCA > TGCAA
            // A negative cmpToRC stores the read as given and returns -serial; a positive one
            // stores its reverse complement and returns +serial, so each id reads back as the raw
            // read.
            int id1 = map.MapTo(Encoding.ASCII.GetBytes(small), -1);
            int id2 = map.MapTo(Encoding.ASCII.GetBytes(large), 1);
            int id3 = map.MapTo(Encoding.ASCII.GetBytes("TGCAA"), -1);
            int id4 = map.MapTo(Encoding.ASCII.GetBytes(small), -1);
            IReadSet set = map.ToReadSet();

            Assert.Equal(small, set[id1].ToString());
            Assert.Equal(large, set[id2].ToString());
            Assert.Equal("TGCAA", set[-id2].ToString());
            // TGCAA is the string already stored for serial 2, so it maps to -2 without taking a
            // new serial.
            Assert.Equal(-id2, id3);
            Assert.Equal(id1, id4);
            // Four calls made only two serials, numbered 1 and 2 in order of first store.
            Assert.Equal(2, set.SerialCount);
            Assert.Equal(new[] { -1, 2 }, new[] { id1, id2 });

            set.AddCount(id2, 2);
            set.AddCount(-id2, 1);
            // Counts are kept per serial, so 2 added on +2 and 1 added on -2 make 3.
            Assert.Equal(3, set.GetCount(id2));
            set.PutRead(3, new CompactString("ACNGT"));
            // The N makes serial 3 incomplete, whichever sign is asked.
            Assert.True(set.IsIncomplete(-3));
            Assert.False(set.IsIncomplete(1));
        }

        [Fact]
        public void SelfReverseComplementReadsKeepTheirId()
        {
            var control = new SelfRCControl();
            control.PutSelfRC(4);
            // A read that is its own reverse complement keeps its id on both strands; any other
            // read flips sign, so -5 becomes 5.
            Assert.Equal(-4, control.ReverseComplement(-4));
            Assert.Equal(5, control.ReverseComplement(-5));
        }

        [Fact]
        public void CodeIndexKeepsIntAndLongKeysApartAndNegatesReverseLists()
        {
            var index = new CodeIndexMulti(10);
            index.AddRead(7, 3);
            index.AddRead(7, -4);
            index.AddRead(7L, 9);

            // Int and long keys of the same value hold separate lists. The RC list negates each
            // id, and absent keys give null rather than an empty list.
            Assert.Equal(new List<int> { 3, -4 }, index.GetReadList(7));
            Assert.Equal(new List<int> { -3, 4 }, index.GetReadListRC(7));
            Assert.Equal(new List<int> { 9 }, index.GetReadList(7L));
            Assert.Null(index.GetReadList(8));
            Assert.Null(index.GetReadListRC(8L));
            // Getting the RC list leaves the stored list as it was.
            Assert.Equal(new List<int> { 3, -4 }, index.GetReadList(7));
        }

        [Fact]
        public void MatesAddUpCountsAndReverseListsAreNegated()
        {
            var mate = new ReadMate(10, 10);
            mate.Store(1, -2, 2);
            // Storing the same mate again adds to its count: 2 plus the default 1 makes 3.
            mate.Store(1, -2);
            mate.Store(1, 5);

            Assert.Equal(new[] { (-2, 3), (5, 1) }, mate.GetMates(1).Select(m => (m.pairID, m.pairCount)));
            Assert.Equal(new[] { 2, -5 }, mate.GetMatesRC(1).Select(m => m.pairID));
            Assert.Equal(-2, mate.GetMates(1)[0].pairID);   // the stored list stays as it was
            // Mates are kept per signed id, so -1 has none even though 1 has two.
            Assert.Empty(mate.GetMatesRC(-1));
            Assert.False(mate.Exist(-1));
        }

        [Fact]
        public void PairMapCountsSpotsOfEachDistinctPairAndSortsMostFirst()
        {
            var map = new PairMap(false);
            map.AddPair(1, -2);
            map.AddPair(3, 4);
            map.AddPair(3, 4);
            // GetPairInfo returns the stored record, so raising Count through it changes the
            // table, and (1, -2) ends at 2.
            map.GetPairInfo(1, -2).Count++;
            map.AddPair(3, 4);

            // With false passed to the constructor, (-2, 1) is not found as (1, -2).
            Assert.Null(map.GetPairInfo(-2, 1));
            Assert.Equal(2, map.MapCount);
            PairInfo[] all = map.GetAllPairInfo();
            // The array lists the pairs in the order they were first added, with (3, 4) counted
            // once per AddPair call.
            Assert.Equal(new[] { (1, -2, 2), (3, 4, 3) }, all.Select(p => (p.readID1, p.readID2, p.Count)));
            // The comparer puts the highest count first.
            System.Array.Sort(all, new PairInfoDescComparer());
            Assert.Equal(3, all[0].readID1);
        }

        [Fact]
        public void KeyCounterCountsAndSplitsKeysByCluster()
        {
            var counter = new MultiDictionary();
            // Add sums counts per key: 300 gets 1 plus 2, and a key never added reads 0.
            counter.Add(300, 1);
            counter.Add(300, 2);
            counter.Add(44, 1);
            Assert.Equal(3, counter.GetCount(300));
            Assert.Equal(0, counter.GetCount(45));
            Assert.Equal(2, counter.KeyCount());
            // Keys are spread over ClusterNum dictionaries by key modulo ClusterNum.
            Assert.True(counter.dictKeyCounter[300 % counter.ClusterNum].ContainsKey(300));
        }

        [Fact]
        public void ReadersUpperCaseBasesTurnOthersToNAndJoinFastaLines()
        {
            string fq = Path.GetTempFileName() + ".fq", fa = Path.GetTempFileName() + ".fa";
            // The FASTQ holds a lowercase read containing R and N, an empty record and a plain
            // record. The FASTA splits one sequence over two lines and contains an x.
            File.WriteAllText(fq, "@a\nacgtRN\n+\nIIIIII\n@b\n\n+\n\n@c\nGG\n+\nII\n");
            File.WriteAllText(fa, ">a\nACG\ntt\n>b\nNNx\n");

            // Bases are upper-cased and anything outside ACGT becomes N; an empty record still
            // yields an empty sequence.
            Assert.Equal(new[] { "ACGTNN", "", "GG" }, ReadAll(NgsReaderFactory.OpenFile(fq)));
            // The lines of one FASTA record are joined into one sequence.
            Assert.Equal(new[] { "ACGTT", "NNN" }, ReadAll(NgsReaderFactory.OpenFile(fa)));
            File.Copy(fa, fa + ".dat");
            // The .dat name shows no format, so fasta is given explicitly.
            Assert.Equal(new[] { "ACGTT", "NNN" }, ReadAll(NgsReaderFactory.OpenFile(fa + ".dat", "fasta")));
        }

        private static List<string> ReadAll(INgsReader reader)
        {
            var list = new List<string>();
            // ReadSeqLine returns null at the end of input, and Finish is called once every
            // sequence has been read.
            for (byte[] seq = reader.ReadSeqLine(); seq != null; seq = reader.ReadSeqLine())
                list.Add(Encoding.ASCII.GetString(seq));
            reader.Finish();
            return list;
        }

        [Fact]
        public void MatchingCountsMismatchesOverTheSharedLengthFromEitherEnd()
        {
            // MatchChildRight compares from the head over the shorter length: ACGT against ACCT
            // differs once, and an empty child gives 0.
            Assert.Equal(1, Matching.MatchChildRight("ACGTA", "ACCT"));
            Assert.Equal(0, Matching.MatchChildRight("ACGTA", ""));
            // MatchChildLeft compares from the tail: TACG against GGCG differs twice, and AAAAA
            // against the last five Cs differs 5 times.
            Assert.Equal(2, Matching.MatchChildLeft("TTACG", "GGCG"));
            Assert.Equal(5, Matching.MatchChildLeft("AAAAA", "CCCCCCC"));
            // One mismatch in four bases is accepted, and two are not.
            Assert.True(Matching.MatchRight("ACGT", "ACGA"));
            Assert.False(Matching.MatchRight("ACGT", "AGGA"));
            Assert.Equal(4, Matching.ToleranceErrors(100, 80, 20));
        }
    }
}
