/*
 * Accumulates the count, minimum, maximum and sum of integer distances through Add, and reports
 * their mean, truncated toward zero, through Distance.
 */
using System;

namespace GardaNix.GSLib
{
    public class InsertLengthStatistics
    {
        public int numDi = 0;
        /// <summary>
        /// Starting at the extreme values makes the first Add set both minDi and maxDi.
        /// </summary>
        public int minDi = Int32.MaxValue;   //the size can be negative
        public int maxDi = Int32.MinValue;
        public double sumDi = 0.0;

        public InsertLengthStatistics()
        {

        }

        public void Add(int distance)
        {
            numDi++;

            if (maxDi < distance) maxDi = distance; if (minDi > distance) minDi = distance;
            sumDi += distance;

        }

        public int Distance
        {
            get
            {
                if (numDi == 0)
                    return 0;
                // The cast truncates toward zero: a sum of 7 over 2 gives 3, and a sum of -7 over
                // 2 gives -3.
                return (int)(sumDi / numDi);
            }
        }
    }
}
