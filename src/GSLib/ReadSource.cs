/*
 * Plain holder for a read source's two file names and its spot counts.
 */
namespace GardaNix.GSLib
{
    public class ReadSource
    {
        public string fileName1;
        public string fileName2;

        public int nSpots;
        public int nValidSpots;
    }
}
