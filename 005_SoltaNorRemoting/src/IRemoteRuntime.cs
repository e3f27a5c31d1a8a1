/*
 * Runtime contract whose Graphs array RuntimeService wraps; CountGraphs is read separately rather
 * than taken from that array.
 */
namespace SoltaNor.Remoting
{
    public interface IRemoteRuntime
    {
        int Id
        {
            get;
        }

        string Name
        {
            get;
        }

        IRemoteGraph[] Graphs
        {
            get;
        }

        int CountGraphs
        {
            get;
        }

        bool IsDisposed
        {
            get;
        }
    }
}
