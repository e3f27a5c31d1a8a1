using System;
using System.Collections.Generic;

using SoltaNor.Persistence;
using SoltaNor.Model;

namespace SoltaNor.Core {

    /// <summary>
    /// A graph is a child of a runtime, the parent of its nodes, storable, extensible and
    /// disposable. Dispose should end its work in the runtime.
    /// </summary>
    public interface IGraph : IChild<IRuntime, IGraph>, IParent<IGraph, INode>, IStorable, IExtensible<IGraph>, IDisposable {

        /// <summary>
        /// Triggers each time the connection state one of the containing nodes changes.
        /// </summary>
        event EventHandler<ConnectionEventArgs> ConnectionAffected;

        /// <summary>
        /// Triggers when the graph is starting.
        /// </summary>
        event EventHandler StartLife;

        /// <summary>
        /// Triggers when the graph is stopping.
        /// </summary>
        event EventHandler Death;

        /// <summary>
        /// Informs about changed flags.
        /// </summary>
        event EventHandler<GraphFlagChangedEventArgs> FlagChanged;

        /// <summary>
        /// Triggers each node's activation method.
        /// </summary>
        void ActivateNodes();

        /// <summary>
        /// If <b>true</b> any activations will interrupted by the graph after leaving <see cref="IRuntime.Activation2"/>.
        /// </summary>
        bool BlockActivations { get; set; }

        /// <summary>
        /// Gets all <see cref="InPort"/> of insite nodes, that are accessable from outside of the graph.
        /// </summary>
        /// <remarks>Will be filled by the <see cref="IGraphStorage"/> and holds the proper size
        /// for granting referential integrity. Other <see cref="IStorable"/> instances might also depend on
        /// the size of this <see cref="IEnumerable{InPort}"/> after reading their description.</remarks>
        IEnumerable<InPort> SuperInPorts { get; }

        /// <summary>
        /// Gets all <see cref="OutPort"/> of insite nodes, that are accessable from outside of the graph.
        /// </summary>
        /// <remarks>Will be filled by the <see cref="IGraphStorage"/> and holds the proper size
        /// for granting referential integrity. Other <see cref="IStorable"/> instances might also depend on
        /// the size of this <see cref="IEnumerable{InPort}"/> after reading their description.</remarks>
        IEnumerable<OutPort> SuperOutPorts { get; }

        /// <summary>
        /// A <see cref="IDictionary{String,TokenState}"/>
        /// that keeps track about di distinctness of
        /// all nodes containing a <see cref="IFlag"/> for the graph.
        /// </summary>
        IDictionary<string, TokenState> GraphStateFlags { get; }

        /// <summary>
        /// Helper method for <see cref="IFlag"/> implementations,
        /// to notify the holding graph about a needed flag evaluation.
        /// </summary>
        /// <param name="flag">The sender.</param>
        void NotifyGraphFlagChanged(IFlag flag);

        /// <summary>
        /// Creates a graph adress with the given ids.
        /// </summary>
        /// <returns>A path like: "0: 2: 0".</returns>
        string GetAddress();

        /// <summary>
        /// The <see cref="IRuntime"/>, where this graph is hosted in.
        /// </summary>
        IRuntime Runtime {
            // Hosting runtime; as an IChild of IRuntime this is the graph's parent.
            get;
        }

        /// <summary>
        /// Holds the storage strategies for this graph.
        /// </summary>
        /// <remarks>Implementors of this class must declare a virginity value
        /// for this property.</remarks>
        IGraphStorage GraphStorage {
            // Implementations must return a default storage, never null, before any value is
            // assigned.
            get;
            set;
        }

        /// <summary>
        /// Raises ConnectionAffected for the given port pair. typ tells whether the connection was
        /// created or destroyed.
        /// </summary>
        void OnConnectionAffected(InPort iP, OutPort oP, ConnectionEventTyp typ);

        /// <summary>
        /// Adds a node under a fixed id instead of a newly assigned one, for example when a stored
        /// graph is read back. The id should be unique within the graph so addresses like "0: 2: 0"
        /// stay valid.
        /// </summary>
        void AddNodeWithId(INode node, int id);
    }
}
