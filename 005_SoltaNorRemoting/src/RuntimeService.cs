/*
 * Wraps the runtime for remoting as a by-reference object; SoltaNorsServer.InitServer creates one
 * and the Runtime property hands it out. Id, Name, CountGraphs and IsDisposed are read through on
 * each access, and Graphs wraps each graph in a GraphService.
 */
using System;

namespace SoltaNor.Remoting
{
    public class RuntimeService : MarshalByRefObject
    {
        private readonly IRemoteRuntime runtime;

        internal RuntimeService(IRemoteRuntime runtime)
        {
            this.runtime = runtime;
        }

        #region Properties

        public int Id
        {
            get
            {
                return this.runtime.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.runtime.Name;
            }
        }

        public GraphService[] Graphs
        {
            get
            {
                // A new wrapper array is built per read; a null array throws at Length.
                IRemoteGraph[] remoteGraphs = this.runtime.Graphs;
                GraphService[] graphs = new GraphService[remoteGraphs.Length];

                // Convert remote-Graphs to Graph-objects.
                for (int i = 0; i < remoteGraphs.Length; i++)
                {
                    graphs[i] = new GraphService(remoteGraphs[i]);
                }

                return graphs;
            }
        }

        /// <summary>
        /// Read from the runtime rather than from Graphs.Length, so no wrappers are built just to
        /// count.
        /// </summary>
        public int CountGraphs
        {
            get
            {
                return this.runtime.CountGraphs;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return this.runtime.IsDisposed;
            }
        }

        #endregion
    }
}
