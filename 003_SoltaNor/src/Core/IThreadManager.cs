using System;
using System.Threading;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	/// <summary>
	/// Provides a method to handle parallel task processing
	/// with a unit of work approach.
	/// </summary>
	public interface IThreadManager : IStorable, IDisposable
	{
		/// <summary>
		/// Occurs when a task was started.
		/// </summary>
		event EventHandler<TaskEventArgs> TaskStart;
		
		/// <summary>
		/// Occurs when a task was aborted.
		/// </summary>
		event EventHandler<TaskEventArgs> TaskAbort;

		/// <summary>
		/// Occurs when a task was ended.
		/// </summary>
		event EventHandler<TaskEventArgs> TaskEnd;

		/// <summary>
		/// [MT] Gets a new task id.
		/// </summary>
		/// <returns></returns>
		string GetNewTaskId();

		/// <summary>
		/// [MT] Runs the task with the task id and method.
		/// </summary>
		/// <param name="taskId">The task id.</param>
		/// <param name="task">The method.</param>
		void RunTask(string taskId, ThreadStart task);

		/// <summary>
		/// Runs the task without considering multi threading feature.
		/// </summary>
		/// <param name="taskId">The task id.</param>
		/// <param name="task">The task.</param>
		void RunTaskSingleThreaded(string taskId, ThreadStart task);

		/// <summary>
		/// [MT] Aborts all tasks.
		/// </summary>
		void AbortAllTasks();

		/// <summary>
		/// Determines whether the task with the id is running.
		/// </summary>
		/// <param name="taskId">The task id.</param>
		/// <returns>
		/// 	<c>true</c> if the task with the id is running; otherwise, <c>false</c>.
		/// </returns>
		bool IsTaskRunning(string taskId);

		/// <summary>
		/// Gets or sets a value indicating whether [use multi threading].
		/// </summary>
		/// <value>
		///   <c>true</c> if [use multi threading]; otherwise, <c>false</c>.
		/// </value>
		bool UseMultiThreading { get; set; }

		/// <summary>
		/// Gets or sets the max thread count.
		/// </summary>
		/// <value>The max thread count.</value>
		int MaxThreadCount { get; set; }

		/// <summary>
		/// Gets or sets the external synchronization context.
		/// If set to null, no external invokes were handled.
		/// </summary>
		/// <value>The external synchronization context.</value>
		SynchronizationContext ExternalSynchronizationContext { get; set; }

		/// <summary>
		/// Gets the active thread count.
		/// </summary>
		/// <value>The active thread count.</value>
		int ActiveThreadCount { get; }
	}
}
