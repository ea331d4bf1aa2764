/*
 * Exercises OverlapString as a voting string. Right-side calls place bases counted from the head
 * and left-side calls count from the tail. Copies vote at each position, and only positions where
 * one base dominates count as ensured, or as the stem before a branch.
 */
using GardaNix.GSLib;
using Xunit;

namespace GardaNix.EbarDenovo.Tests
{
    public class OverlapStringTests
    {
        [Fact]
        public void RightFamilyAnchorsAtTheHeadAndLeftFamilyAtTheTail()
        {
            var right = new OverlapString("ACGT");
            // The read starts at index 2 of ACGT: its GT overlaps and its CC extends the string to
            // ACGTCC.
            right.InsertReadToSequenceRight("GTCC", 2, 1);
            right.AddExtensionSequenceRight("", 1);
            Assert.Equal("ACGTCC", right.ToString());
            // Bases placed 8 from the head leave indexes 6 and 7 empty, and these show as N.
            right.AddBasesFromHead(8, "AA", 1);
            Assert.Equal("ACGTCCNNAA", right.ToString());

            var left = new OverlapString("ACGT");
            // The read's AC overlaps the head of ACGT, and its TT extends the string leftward.
            left.InsertReadToSequenceLeft("TTAC", 2, 1);
            Assert.Equal("TTACGT", left.ToString());
            left.AddExtensionSequenceLeft("GG", 1);
            Assert.Equal("TTACGT", left.ToString());
            // CC covers positions 8 and 9 counted back from the tail, and positions 6 and 7 show
            // as N.
            left.AddBasesFromTail(8, "CC", 1);
            Assert.Equal("CCNNTTACGT", left.ToString());

            // Removing 4 from the head drops CCNN, and removing 1 from the tail drops the last T.
            left.RemoveHead(4);
            left.RemoveTail(1);
            Assert.Equal("TTACG", left.ToString());
            Assert.Equal("TT", left.HeadString(2));
            Assert.Equal("ACG", left.TailString(3));
        }

        [Fact]
        public void CopiesVoteAndOnlyDominantPositionsAreEnsured()
        {
            var oss = new OverlapString("AAAA", 1);
            oss.AddExtensionSequenceRight("CCC", 3);
            // Three copies of C outvote the single A at indexes 0 to 2; index 3 keeps its lone A.
            Assert.Equal("CCCA", oss.ToString());
            Assert.Equal("CCC", oss.EnsuredExtRight());   // 3 of 4 copies dominate; a single copy does not

            var tie = new OverlapString("ACGT", 2);
            tie.AddExtensionSequenceRight("T", 2);
            // Two copies each of A and T at index 0 tie, so nothing is ensured.
            Assert.Null(tie.EnsuredExtRight());

            var left = new OverlapString("ACGT", 2);
            left.AddExtensionSequenceLeftWeighted("AAACGT", 1, 0, 5);
            Assert.Equal("AAACGT", left.ToString());
            // The added AA stays outside the ensured part, and a string held by a single copy
            // ensures nothing at all.
            Assert.Equal("ACGT", left.EnsuredExtLeft());
            Assert.Null(new OverlapString("ACGT", 1).EnsuredExtLeft());
        }

        [Fact]
        public void JoinedCountsThatTieHaveNoClearWinner()
        {
            var tie = new Base('G', 3);
            tie.Join(new Base('T', 3));
            // Equal counts of G and T leave no single base on top.
            Assert.False(tie.Monochroic());
        }

        [Fact]
        public void DiscriminantEndsSplitAtTheFirstBranchingPosition()
        {
            Assert.Empty(new OverlapString().DiscriminantEndsRight());
            // With no branch, the whole string is the one end.
            Assert.Equal(new[] { "ACGT" }, new OverlapString("ACGT", 5).DiscriminantEndsRight());

            var atHead = new OverlapString("ACGT", 5);
            atHead.AddExtensionSequenceRight("G", 3);
            // The branch is at the head itself, so the ends are the competing bases: A (5 copies),
            // then G (3).
            Assert.Equal(new[] { "A", "G" }, atHead.DiscriminantEndsRight());

            var further = new OverlapString("ACGT", 5);
            further.InsertReadToSequenceRight("T", 2, 4);
            // The T at index 2 competes with G, so only AC, the part before the split, is
            // returned.
            Assert.Equal(new[] { "AC" }, further.DiscriminantEndsRight());

            var atTail = new OverlapString("ACGT", 5);
            atTail.AddExtensionSequenceLeft("C", 3);
            // The left side mirrors the right: the split is at the tail, giving T (5), then C (3).
            Assert.Equal(new[] { "T", "C" }, atTail.DiscriminantEndsLeft());

            var furtherLeft = new OverlapString("ACGT", 5);
            furtherLeft.InsertReadToSequenceLeft("A", 1, 4);
            // The split falls one base in from the tail, so only T comes back.
            Assert.Equal(new[] { "T" }, furtherLeft.DiscriminantEndsLeft());
        }
    }
}
