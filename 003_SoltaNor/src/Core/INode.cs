using System;
using System.Collections.Generic;
using System.Threading;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	/// <summary>
	/// Represents a computation unit in the graph.
	/// </summary>
	public interface INode : IChild<IGraph, INode>, IParent<INode, IPort>, IExtensible<INode>, IComparable<INode>
	{
		/// <summary>
		/// Occurs before activation.
		/// </summary>
		event EventHandler BeforeActivation;

		/// <summary>
		/// Ocurs before reactivation.
		/// </summary>
		event EventHandler BeforeReactivation;
		
		/// <summary>
		/// Occurs after activation.
		/// </summary>
		event EventHandler AfterActivation;

		/// <summary>
		/// Activates this instance.
		/// </summary>
		void Activate();

		/// <summary>
		/// Duplicates this node and returns the clone of it.
		/// </summary>
		INode Duplicate();

		/// <summary>
		/// Gets the active thread.
		/// </summary>
		/// <value>The active thread.</value>
		Thread ActiveThread { get; }

		/// <summary>
		/// Gets the commands, implemented by the underlying node.
		/// </summary>
		/// <value>The commands.</value>
		IDictionary<string, string> Commands { get; }

		/// <summary>
		/// Returns the address of this node.
		/// </summary>
		/// <returns></returns>
		string GetAddress();

		/// <summary>
		/// Gets the graph that contains this node.
		/// </summary>
		/// <value>The graph.</value>
		IGraph Graph { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is activation required.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is activation required; otherwise, <c>false</c>.
		/// </value>
		bool IsActivationRequired { get; }

		/// <summary>
		/// Gets a value indicating whether this instance is active.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
		/// </value>
		bool IsActive { get; }

		/// <summary>
		/// Isolates this node.
		/// </summary>
		void Isolate();

		/// <summary>
		/// Gets or sets the on work aborted.
		/// </summary>
		/// <value>The on work aborted.</value>
		bool IsWorkAborted { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance is parallelizable.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is parallelizable; otherwise, <c>false</c>.
		/// </value>
		bool IsParallelizable { get; }

		/// <summary>
		/// Gets the parallelizing, this gets used in case of parallelizable nodes.
		/// </summary>
		/// <value>The parallelizing.</value>
		Parallelizing Parallelizing { get; set; }

		/// <summary>
		/// Gets the node info which contains the caption and the group name.
		/// </summary>
		NodeInfoAttribute NodeInfo { get; }

		/// <summary>
		/// Is thrown to initialize the port's nodes.
		/// </summary>
		void OnInitPortDefaults();

		/// <summary>
		/// Is thrown when the default command was called.
		/// </summary>
		void OnDefaultCommand();

		/// <summary>
		/// Is thrown when the command with the specifed name was called.
		/// </summary>
		/// <param name="command">The command.</param>
		void OnCommand(string command);

		/// <summary>
		/// Gets the type caption.
		/// </summary>
		/// <value>The type caption.</value>
		string TypeCaption { get; }

		/// <summary>
		/// Gets the type description.
		/// </summary>
		/// <value>The type description.</value>
		string TypeDescription { get; }

		/// <summary>
		/// Gets the type group.
		/// </summary>
		/// <value>The type group.</value>
		string TypeGroup { get; }
	}
}
