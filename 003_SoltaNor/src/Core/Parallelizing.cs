using System;

namespace SoltaNor.Core
{
	/// <summary>
	/// Describes the parallel model.
	/// </summary>
	public enum Parallelizing
	{
		/// <summary>
		/// Synchronos calculation without any multi threading features, this forces the framework to calculate 
		/// in the same thread.
		/// </summary>
		Synchron = 0,

		/// <summary>
		/// Single threaded calculation, that will execute the node in its own thread.
		/// <b>Description:</b> this model will be chosen, if the near parent is set to a task, 
		/// or as best fit to UI.
		/// </summary>
		SingleThreaded = 1,

		/// <summary>
		/// Multi threaded calculation, that will execute the node in its own thread.
		/// <b>Description:</b> this model will be chosen, if the near parent is set to a task, 
		/// or as best fit.
		/// </summary>
		MultiThreaded = 2
	}
}
