/*
 * Passes a node event to its handlers together with the graph holding the node and an Affection
 * value. The three values are fixed by the constructor without checks and are only read back
 * through the getters afterwards.
 */
using System;

namespace SoltaNor.Core
{
    public class NodeEventArgs : EventArgs
    {
        #region Variables

        private readonly IGraph graph;
        private readonly INode node;
        private readonly Affection typ;

        #endregion

        #region Public properties

        public IGraph Graph
        {
            get { return graph; }
        }

        public INode Node
        {
            get { return node; }
        }

        public Affection Typ
        {
            get { return typ; }
        }

        #endregion

        #region Contructor

        public NodeEventArgs(IGraph graph, INode node, Affection typ)
        {
            this.graph = graph;
            this.node = node;
            this.typ = typ;
        }

        #endregion
    }
}
