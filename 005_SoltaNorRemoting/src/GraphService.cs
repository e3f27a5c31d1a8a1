/*
 * Wraps one graph for remoting as a by-reference object. Its scalar properties read through to the
 * wrapped graph on each access, and Nodes builds node wrappers so that nodes also cross the
 * boundary by reference. RuntimeService.Graphs creates instances, since the constructor is
 * internal.
 */
using System;
using System.Collections.Generic;

namespace SoltaNor.Remoting
{
    public class GraphService : MarshalByRefObject
    {
        private readonly IRemoteGraph graph;

        internal GraphService(IRemoteGraph graph)
        {
            this.graph = graph;
        }

        #region Properties

        public int Id
        {
            get
            {
                return this.graph.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.graph.Name;
            }
        }

        public string Description
        {
            get
            {
                return this.graph.Description;
            }
        }

        public IDictionary<string, RemoteTokenState> GraphStateFlags
        {
            get
            {
                return this.graph.GraphStateFlags;
            }
        }

        public NodeService[] Nodes
        {
            get
            {
                // Each read calls the graph's Nodes once and wraps every entry, in order, in a new
                // NodeService, so two reads give distinct wrapper arrays; a null array from the
                // graph throws at Length.
                IRemoteNode[] remoteNodes = this.graph.Nodes;
                NodeService[] nodes = new NodeService[remoteNodes.Length];

                // Remote-Knoten in Knoten-Objekte konvertieren.
                for (int i = 0; i < remoteNodes.Length; i++)
                {
                    nodes[i] = new NodeService(remoteNodes[i]);
                }

                return nodes;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return this.graph.IsDisposed;
            }
        }

        #endregion

        #region Methods

        public void ActivateNodes()
        {
            this.graph.ActivateNodes();
        }

        #endregion
    }
}
