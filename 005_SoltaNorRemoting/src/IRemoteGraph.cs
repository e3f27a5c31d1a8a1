/*
 * Contract a host implements for one graph; GraphService reads each member through, and Nodes
 * supplies the node contracts that NodeService wraps.
 */
using System.Collections.Generic;

namespace SoltaNor.Remoting
{
    public interface IRemoteGraph
    {
        int Id
        {
            get;
        }

        string Name
        {
            get;
        }

        string Description
        {
            get;
        }

        bool IsDisposed
        {
            get;
        }

        IDictionary<string, RemoteTokenState> GraphStateFlags
        {
            get;
        }

        IRemoteNode[] Nodes
        {
            get;
        }

        void ActivateNodes();
    }
}
