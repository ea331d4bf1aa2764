/*
 * Tallies counts of the letters A, C, G and T at a position and orders overlaps by length. Base
 * keeps a count per letter plus a total, and tracks the leading letter in select, which goes
 * negative when the lead is tied. AddBase updates that choice incrementally, while SubtractBase
 * and Join rescan all four counts through NewMaxIndex. The query methods, such as ToChar,
 * IsDominant, Colors and Nucleotides, read those counts and the tie flag to decide what to report.
 * OverlapStringComparer sorts overlaps longest first, and OverlapStringAndReads pairs an overlap
 * with its read ids.
 */
using System;
using System.Collections.Generic;

namespace GardaNix.GSLib
{
    /// <summary>
    /// Orders OverlapString values by Length, longest first; equal lengths compare as 0, which
    /// leaves their relative order to the sorting routine.
    /// </summary>
    public class OverlapStringComparer : IComparer<OverlapString>
    {
        public int Compare(OverlapString x, OverlapString y)
        {
            if( x.Length > y.Length )
            {
                return -1;
            }

            if (x.Length < y.Length)
            {
                return 1;
            }
 
            return 0;
        }
    }

    /// <summary>
    /// Holds an overlap and a list of read ids together; both are kept as the references passed in,
    /// so later changes to the list show here.
    /// </summary>
    public class OverlapStringAndReads
    {
        public OverlapString overlap;
        public List<int> listReadIDs;
        public OverlapStringAndReads(OverlapString o, List<int> list)
        {
            this.overlap = o;
            this.listReadIDs = list;
        }
    }

    /// <summary>
    /// Letter counts at one position: stat holds the counts for A, C, G and T at indexes 0 to 3,
    /// total the amount added, and select the leading index. When the lead is tied, select holds
    /// that index minus 4 (a value from -4 to -1) and MaxIndex adds 4 back, so every ambiguity
    /// check tests select &lt; 0.
    /// </summary>
    public class Base
    {
        public int total;
        public int[] stat = new int[4];
        public int select;

        public Base()
        {
        }
        /// <summary>
        /// Starts with rr counts of one letter and no tie. Any letter other than A, C, G or T sets
        /// total to rr but leaves stat empty and select at 0.
        /// </summary>
        public Base(char ch, int rr)
        {
            total = rr;
            switch (ch)
            {
                case 'A':
                    stat[0] = rr;
                    select = 0;
                    break;
                case 'C':
                    stat[1] = rr;
                    select = 1;
                    break;
                case 'G':
                    stat[2] = rr;
                    select = 2;
                    break;
                case 'T':
                    stat[3] = rr;
                    select = 3;
                    break;
            }
        }

        /// <summary>
        /// Copies counts and select into this object's own stat array, so the two objects do not
        /// share counts.
        /// </summary>
        public Base(Base other)
        {
            // copy constructer
            total = other.total;
            select = other.select;
            stat[0] = other.stat[0];
            stat[1] = other.stat[1];
            stat[2] = other.stat[2];
            stat[3] = other.stat[3];
        }

        /// <summary>
        /// Adds count to one letter and updates select without a full rescan, comparing only
        /// against the previous leader. Example: with A 3, C 2 and select 0, adding one C makes C
        /// equal A, so select becomes -4 (A leading, tied); adding another C puts C ahead and
        /// select becomes 1. Adding to the leader itself clears any tie flag.
        /// </summary>
        private void IncreaseBase(int nIndex, int count)
        {
            // A zero count returns early, so it cannot mark a tie or change select.
            if (count == 0)
            {
                return;
            }

            total += count;
            stat[nIndex] += count;

            int maxIndex = MaxIndex();

            if (nIndex == maxIndex)
            {
                select = maxIndex;
            }
            else if (stat[nIndex] > stat[maxIndex])
            {
                select = nIndex;
            }
            else if (stat[nIndex] == stat[maxIndex])
            {
                select = maxIndex - 4;
            }
        }
        /// <summary>
        /// Removing counts can change the leader anywhere, so all four counts are rescanned instead
        /// of using the incremental check.
        /// </summary>
        private void DecreaseBase(int nIndex, int count)
        {
            total -= count;
            stat[nIndex] -= count;

            NewMaxIndex();
        }
        /// <summary>
        /// False for a tied lead or for a total below 2.
        /// </summary>
        public bool IsBold()
        {
            if (select < 0)
            {
                //ambiguous
                return false;
            }

            if (total < 2)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Looks only at the tie flag, not at the counts, so a single read with one letter already
        /// qualifies.
        /// </summary>
        public bool Monochroic()
        {
            if( select < 0 )
            {	// ambiguous
                return false;
            }

	        return true;
        }

        /// <summary>
        /// Uses Colors with its default threshold, so one letter can qualify while others stay
        /// below the quarter cut.
        /// </summary>
        public bool MonochroicComplex()
        {
            if( Colors() == 1 )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses a floor of 10 for the threshold base.
        /// </summary>
        public List<char> Nucleotides()
        {
            return Nucleotides(10);
        }

        /// <summary>
        /// Lists the leading letter first, tied or not, then every other letter with at least a
        /// tenth of max(TotalThreshold, total) counts, and never fewer than 3. Example: total 50
        /// with A 40, G 6 and C 4 gives a cut of 5 and the list A, G. When nothing has been counted
        /// the leading index is 0, so A is listed.
        /// </summary>
        public List<char> Nucleotides(int TotalThreshold)
        {
            // The argument acts as a floor: the larger of it and total is used.
            if (TotalThreshold < total)
            {
                TotalThreshold = total;
            }

            List<char> myList = new List<char>();
            int maxIndex;

            if (select >= 0)
            {
                maxIndex = select;
            }
            else
            {
                maxIndex = 4 + select;
            }

            switch (maxIndex)
            {
                case 0:
                    myList.Add('A');
                    break;
                case 1:
                    myList.Add('C');
                    break;
                case 2:
                    myList.Add('G');
                    break;
                case 3:
                    myList.Add('T');
                    break;
            }

            int nThreshold = TotalThreshold / 10;

            if (nThreshold < 3)
            {
                nThreshold = 3;
            }

            if (maxIndex != 0 && stat[0] >= nThreshold)
            {
                myList.Add('A');
            }

            if (maxIndex != 1 && stat[1] >= nThreshold)
            {
                myList.Add('C');
            }

            if (maxIndex != 2 && stat[2] >= nThreshold)
            {
                myList.Add('G');
            }

            if (maxIndex != 3 && stat[3] >= nThreshold)
            {
                myList.Add('T');
            }

            return myList;
        }

        public int Colors()
        {
            return Colors(10);
        }

        /// <summary>
        /// Counts the letters holding at least a quarter of max(TotalThreshold, total), never less
        /// than 3, and reports at least 1. Example: total 20 with A 14 and C 6 gives a cut of 5, so
        /// two letters count. With total 8 and the default 10 the cut is 3, because 10/4 = 2 is
        /// raised to 3.
        /// </summary>
        public int Colors(int TotalThreshold)
        {
            if(TotalThreshold < total)
            {
                TotalThreshold = total;
            }

            int nColors = 0;

            int nThreshold = TotalThreshold / 4;

            if (nThreshold < 3)
            {
                nThreshold = 3;
            }

            if (stat[0] >= nThreshold)
            {
                nColors ++;
            }

            if (stat[1] >= nThreshold)
            {
                nColors ++;
            }

            if (stat[2] >= nThreshold)
            {
                nColors ++;
            }

            if (stat[3] >= nThreshold)
            {
                nColors ++;
            }

            if(nColors == 0)
            {
                nColors = 1;
            }

            return nColors;
        }

        /// <summary>
        /// Recomputes select from all four counts. On equal highest counts the previous leader
        /// keeps the slot if it is among them, otherwise the lowest tied index does; any tie then
        /// sets the -4 flag. Example: counts 2, 2, 5, 5 with previous leader 2 give select 2 - 4 =
        /// -2.
        /// </summary>
        public void NewMaxIndex()
        {
            // previous is decoded through MaxIndex before select is overwritten, so an earlier tie
            // flag does not lose the index.
            int previous = MaxIndex();
            select = 0;
            int maxValue = stat[0];
            int nTies = 1;
            
            if ( stat[1] > maxValue )
            {
                maxValue = stat[1];
                select = 1;
                nTies = 1;
            }
            else if (stat[1] == maxValue)
            {
                if (previous == 1)
                {
                    select = 1;
                }

                nTies++;
            }
            if (stat[2] > maxValue)
            {
                maxValue = stat[2];
                select = 2;
                nTies = 1;
            }
            else if (stat[2] == maxValue)
            {
                if (previous == 2)
                {
                    select = 2;
                }

                nTies++;
            }

            if (stat[3] > maxValue)
            {
                maxValue = stat[3];
                select = 3;
                nTies = 1;
            }
            else if (stat[3] == maxValue)
            {
                if (previous == 3)
                {
                    select = 3;
                }

                nTies++;
            }

            if (nTies > 1)
            {
                // ambiguous
                select = select - 4;
            }
        }

        /// <summary>
        /// Decodes select into 0..3 and drops the tie flag; for example, -2 gives 2.
        /// </summary>
        public int MaxIndex()
        {
            if (select < 0)
            {
                return ( 4 + select);
            }

            return select;
        }

        /// <summary>
        /// True when no other letter count exceeds the one at MaxIndex; equal counts pass.
        /// </summary>
        private bool ValueCheck()
        {
            int maxIndex = MaxIndex();

            if (maxIndex != 0 && stat[0] > stat[maxIndex])
            {
                return false;
            }

            if (maxIndex != 1 && stat[1] > stat[maxIndex])
            {
                return false;
            }

            if (maxIndex != 2 && stat[2] > stat[maxIndex])
            {
                return false;
            }

            if (maxIndex != 3 && stat[3] > stat[maxIndex])
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Letters other than uppercase A, C, G and T are ignored, including lowercase letters and
        /// N.
        /// </summary>
        public void AddBase(char ch, int repetition)
        {
            switch (ch)
            {
                case 'A':
                    IncreaseBase(0, repetition);
                    break;
                case 'C':
                    IncreaseBase(1, repetition);
                    break;
                case 'G':
                    IncreaseBase(2, repetition);
                    break;
                case 'T':
                    IncreaseBase(3, repetition);
                    break;
            }
        }

        /// <summary>
        /// Ignores other letters. For A, C, G or T, that letter's count and the total drop by
        /// repetition, and the leader is rescanned.
        /// </summary>
        public void SubtractBase(char ch, int repetition)
        {
            switch (ch)
            {
                case 'A':
                    DecreaseBase(0, repetition);
                    break;
                case 'C':
                    DecreaseBase(1, repetition);
                    break;
                case 'G':
                    DecreaseBase(2, repetition);
                    break;
                case 'T':
                    DecreaseBase(3, repetition);
                    break;
            }
        }

        /// <summary>
        /// Count at the leading index, read whether or not the lead is tied.
        /// </summary>
        public int Count
        {
            get
            {
                return stat[MaxIndex()];
            }
        }
        /// <summary>
        /// False when tied or with a single count. With a total of 2 or 3 the leader must hold
        /// every count; above 3 it needs at least ceil(0.618 × total), for example 7 of 10 or 13 of
        /// 20.
        /// </summary>
        public bool IsDominant()
        {
            if (select < 0)
            {   // ambiguous
                return false;
            }

            if (total == 1)
            {
                return false;
            }
            else if (total <= 3)
            {
                if (stat[select] == total)
                {
                    return true;
                }

                return false;
            }
            else
            {
                int nSmaller = (int)Math.Ceiling(0.618 * total);

                if (stat[select] >= nSmaller)
                {
                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// Same test as IsBold and IsProven: an untied lead with a total of at least 2.
        /// </summary>
        public bool IsClean()
        {
            if (select < 0)
            {
                return false;
            }

            if (total < 2)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Needs an untied leader with more than 2 counts of its own; the total plays no part.
        /// </summary>
        public bool IsDeterminant()
        {
            if (select < 0)
            {
                // ambiguous
                return false;
            }

            if (this.Count <= 2)
            {	// too smaller
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same rule as IsBold and IsClean.
        /// </summary>
        public bool IsProven()
        {
            if (select < 0)
            {
                return false;
            }

            if (total < 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives N when nothing was counted, and also when the leader index is 0 but A has no
        /// count; otherwise it gives the leading letter even when tied.
        /// </summary>
        public char ToChar()
        {
            if (total == 0)
            {
                return 'N';
            }
            else
            {
                int nIndex;

                if (select >= 0)
                {
                    nIndex = select;
                }
                else
                {
                    nIndex = 4 + select;
                }

                switch (nIndex)
                {
                    case 0:
                        if (stat[0] > 0)
                        {
                            return 'A';
                        }
                        else
                        {
                            return 'N';
                        }
                    case 1:
                        return 'C';
                    case 2:
                        return 'G';
                    case 3:
                        return 'T';
                    default:
                        return 'N';
                }
            }
        }

        /// <summary>
        /// Like ToChar but never returns N: an empty position gives A because select starts at 0.
        /// </summary>
        public char ToCharACGT()
        {
            int nIndex;

            if (select >= 0)
            {
                nIndex = select;
            }
            else
            {
                nIndex = 4 + select;
            }

            switch (nIndex)
            {
                case 0:
                    return 'A';
                case 1:
                    return 'C';
                case 2:
                    return 'G';
                case 3:
                    return 'T';
                default:
                    return 'A';
            }
        }
        /// <summary>
        /// Same choice as ToChar, returned as a one-letter string; an empty position still gives N
        /// through the A-count check.
        /// </summary>
        public override string ToString()
        {
            int nIndex;

            if (select >= 0)
            {
                nIndex = select;
            }
            else
            {
                nIndex = 4 + select;
            }

            switch (nIndex)
            {
                case 0:
                    if (stat[0] > 0)
                    {
                        return "A";
                    }
                    else
                    {
                        return "N";
                    }
                case 1:
                    return "C";
                case 2:
                    return "G";
                case 3:
                    return "T";
                default:
                    return "N";
            }
        }

        /// <summary>
        /// Copies select, total and the four counts into a new Base with its own array.
        /// </summary>
        public Base Clone()
        {
            Base child = new Base();

            child.select = this.select;
            child.total = this.total;
            child.stat[0] = this.stat[0];
            child.stat[1] = this.stat[1];
            child.stat[2] = this.stat[2];
            child.stat[3] = this.stat[3];

            return child;
        }

        /// <summary>
        /// Adds another position's counts into this one and rescans the leader, so on a tie this
        /// object's previous leader is kept before the flag is set. augend itself is not changed.
        /// </summary>
        public void Join(Base augend)
        {
            this.total += augend.total;
            this.stat[0] += augend.stat[0];
            this.stat[1] += augend.stat[1];
            this.stat[2] += augend.stat[2];
            this.stat[3] += augend.stat[3];

            this.NewMaxIndex();
        }

   }
}
