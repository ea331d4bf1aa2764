/*
 * An empty interface that declares no members.
 */
namespace GardaNix.GSLib
{
    public interface IReadIndex2
    {
    }
}
