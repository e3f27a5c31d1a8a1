/*
 * Carries the runtime, the graph and an Affection value for one graph event to its handlers. The
 * constructor stores all three without checks, and the getters only return them, so the object
 * never changes after it is built.
 */
using System;

namespace SoltaNor.Core
{
    public class GraphEventArgs : EventArgs
    {
        #region Variables

        private readonly IRuntime runtime;
        private readonly IGraph graph;
        private readonly Affection typ;

        #endregion

        #region Properties (Get)

        public IRuntime Runtime
        {
            get { return runtime; }
        }

        public IGraph Graph
        {
            get { return graph; }
        }

        public Affection Typ
        {
            get { return typ; }
        }

        #endregion

        #region Contructor

        public GraphEventArgs(IRuntime runtime, IGraph graph, Affection typ)
        {
            this.runtime = runtime;
            this.graph = graph;
            this.typ = typ;
        }

        #endregion
    }
}
