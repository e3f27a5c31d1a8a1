using System;
using System.Collections.Generic;
using System.Threading;
using SoltaNor.Properties;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
    /// <summary>
    /// This IThreadManger implementation uses the ThreadPool class to manage the
    /// threads. Single threaded tasks are always managed by one single thread for all 
    /// tasks.
    /// </summary>
    public class PoolThreadManager : IThreadManager, IStorable
    {
        /// <summary>
        /// Pairs a task id with its delegate while it waits in the single-thread queue.
        /// </summary>
        private class Task
        {
            public string Id { get; private set; }
            public ThreadStart TaskDelegate { get; private set; }

            public Task(string id, ThreadStart taskDelegate)
            {
                Id = id;
                TaskDelegate = taskDelegate;
            }
        }

        private const string MAX_THREAD_COUNT = "ThreadManager_MaxThreadCount";
        private const string USE_MULTI_THREADING = "ThreadManager_UseMultiThreading";

        /// <summary>
        /// Shared by all instances, so ids are unique per process, not per manager. The increment
        /// is not atomic.
        /// </summary>
        private static int cnt = 0;

        private readonly IRuntime runtime;

        private Queue<Task> singleThreadTasks;
        private Thread singleThread;
        private AutoResetEvent autoResetEvent;
        private bool singleThreadEnvironmentCanceled;

        private readonly List<string> workingIDs = new List<string>();
        private bool useMT = true;

        /// <summary>
        /// Constructor, requires a runtime.
        /// </summary>
        /// <param name="runtime">Associated runtime.</param>
        public PoolThreadManager(IRuntime runtime)
        {
            this.runtime = runtime;
            InitializeSingleThreadEnvironment();
        }

        /// <summary>
        /// The dedicated thread starts at construction and runs until Dispose cancels it. It is a
        /// foreground thread, so without Dispose it keeps the process alive.
        /// </summary>
        private void InitializeSingleThreadEnvironment()
        {
            singleThreadTasks = new Queue<Task>();
            autoResetEvent = new AutoResetEvent(false);
            singleThreadEnvironmentCanceled = false;

            singleThread = new Thread(SingleThreadWorker);
            singleThread.Start();
        }

        /// <summary>
        /// Drains the queue one task at a time and sleeps on the event only when the queue is
        /// empty. Cancellation is checked only after a wake-up, and Cancel clears the queue first,
        /// so queued tasks are dropped.
        /// </summary>
        private void SingleThreadWorker()
        {
            Task t;

            while (true)
            {
                if (IsSingleThreadedTaskWaiting)
                {
                    t = DequeueNextSingleThreadedTask();
                    if (t == null)
                    {
                        continue;
                    }

                    // With a context set, tasks are only posted and this thread moves on, so
                    // ordering and execution are up to that context.
                    if (ExternalSynchronizationContext != null)
                    {
                        ExternalSynchronizationContext.Post(delegate(object param)
                            {
                                Task tmpTask = (Task)param;
                                TaskWorker(tmpTask.Id, tmpTask.TaskDelegate);
                            }, t);
                    }
                    else
                    {
                        TaskWorker(t.Id, t.TaskDelegate);
                    }
                }
                else
                {
                    autoResetEvent.WaitOne();

                    if (singleThreadEnvironmentCanceled)
                    {
                        break;
                    }
                }
            }
        }

        private bool IsSingleThreadedTaskWaiting
        {
            get
            {
                bool res;

                lock (singleThreadTasks)
                {
                    res = singleThreadTasks.Count > 0;
                }
                return res;
            }
        }

        /// <summary>
        /// Returns null when the queue was emptied in between, e.g. by a cancel.
        /// </summary>
        private Task DequeueNextSingleThreadedTask()
        {
            Task t = null;

            lock (singleThreadTasks)
            {
                if (singleThreadTasks.Count > 0)
                {
                    t = singleThreadTasks.Dequeue();
                }
            }
            return t;
        }

        /// <summary>
        /// AutoResetEvent stays signalled until one wait consumes it, so a Set issued before the
        /// worker waits is not lost.
        /// </summary>
        private void NotifySingleThreadWorker()
        {
            autoResetEvent.Set();
        }

        private void NotifyNewSingleThreadedTask(string id, ThreadStart taskDelegate)
        {
            lock (singleThreadTasks)
            {
                singleThreadTasks.Enqueue(new Task(id, taskDelegate));
            }

            NotifySingleThreadWorker();
        }

        /// <summary>
        /// The flag is set before signalling so that the woken worker sees it and exits.
        /// </summary>
        private void CancelSingleThreadEnvironment()
        {
            lock (singleThreadTasks)
            {
                singleThreadTasks.Clear();
            }
            singleThreadEnvironmentCanceled = true;
            NotifySingleThreadWorker();
        }

        /// <summary>
        /// Called when a new task is started.
        /// </summary>
        public event EventHandler<TaskEventArgs> TaskStart;

        /// <summary>
        /// Called when a task was aborted.
        /// </summary>
        public event EventHandler<TaskEventArgs> TaskAbort;

        /// <summary>
        /// Called when a task has ended regulary.
        /// </summary>
        public event EventHandler<TaskEventArgs> TaskEnd;

        /// <summary>
        /// Called when a task starts to run.
        /// </summary>
        /// <param name="id">Id of the started task</param>
        /// <param name="thread">Thread running th task</param>
        protected void OnTaskStart(string id, Thread thread)
        {
            if (TaskStart != null)
            {
                TaskStart(this, new TaskEventArgs(id, thread));
            }
        }

        /// <summary>
        /// Called when a task was aborted.
        /// </summary>
        /// <param name="id">Id of the aborted task</param>
        /// <param name="thread">Thread running th task</param>
        protected void OnTaskAbort(string id, Thread thread)
        {
            if (TaskAbort != null)
            {
                TaskAbort(this, new TaskEventArgs(id, thread));
            }
        }

        /// <summary>
        /// Called when a task has finished.
        /// </summary>
        /// <param name="id">Id of the finished task</param>
        /// <param name="thread">Thread running th task</param>
        protected void OnTaskEnd(string id, Thread thread)
        {
            if (TaskEnd != null)
            {
                TaskEnd(this, new TaskEventArgs(id, thread));
            }
        }

        /// <summary>
        /// Create a new, unique task id for multithreading.
        /// </summary>
        /// <returns>A new and valid task id</returns>
        public string GetNewTaskId()
        {
            // Yields "Task_1", "Task_2", ... across all instances.
            return "Task_" + Convert.ToString(cnt = cnt + 1);
        }

        /// <summary>
        /// Run a task in a new thread, don't wait for it to finish, just start some thread.
        /// </summary>
        /// <param name="taskId">Id of the task.</param>
        /// <param name="task">The task as a method.</param>
        public void RunTask(string taskId, ThreadStart task)
        {
            // Without multithreading the task runs inline on the caller, without start/end events
            // or tracking in workingIDs.
            if (useMT)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(delegate(object objectState)
                {
                    TaskWorker(taskId, task);
                });
            }
            else
            {
                task();
            }
        }

        /// <summary>
        /// Tracks the id while the task runs and raises start and end events. An exception from the
        /// task still removes the id and raises the abort event instead of the end event.
        /// </summary>
        private void TaskWorker(string id, ThreadStart task)
        {
            lock (workingIDs)
            {
                workingIDs.Add(id);
            }

            OnTaskStart(id, Thread.CurrentThread);
            bool aborted = false;
            try
            {
                task();
            }
            catch (Exception)
            {
                aborted = true;
            }

            lock (workingIDs)
            {
                workingIDs.Remove(id);
            }

            if (aborted)
            {
                OnTaskAbort(id, Thread.CurrentThread);
            }
            else
            {
                OnTaskEnd(id, Thread.CurrentThread);
            }
        }

        /// <summary>
        /// Runs a task in the singled threaded environment.
        /// </summary>
        /// <param name="taskId">Id of the task.</param>
        /// <param name="task">The task itself.</param>
        public void RunTaskSingleThreaded(string taskId, ThreadStart task)
        {
            if (useMT)
            {
                NotifyNewSingleThreadedTask(taskId, task);
            }
            else
            {
                task();
            }
        }

        /// <summary>
        /// Aborts all tasks. (Currently not supported!)
        /// </summary>
        public void AbortAllTasks()
        {
            CoreTrace.Warning(117, "Abortion of all running tasks not supported.");
        }

        /// <summary>
        /// Checks if a task is running.
        /// </summary>
        /// <param name="taskId">Id of the task to check.</param>
        /// <returns>Returns true if running, false if not.</returns>
        public bool IsTaskRunning(string taskId)
        {
            // Reads workingIDs without the lock that writers take.
            return workingIDs.Contains(taskId);
        }

        /// <summary>
        /// Indicates if multithreading is used or not. With no multithreading, the
        /// calls of RunTask and RunTaskSingleThreaded will block until the task is
        /// complete.
        /// </summary>
        public bool UseMultiThreading
        {
            get
            {
                return useMT;
            }
            set
            {
                useMT = value;
            }
        }

        /// <summary>
        /// Maximum count of threads allowed.
        /// </summary>
        public int MaxThreadCount
        {
            get
            {
                int max, com;
                ThreadPool.GetMaxThreads(out max, out com);
                return max;
            }
            set
            {
                int max, com;
                ThreadPool.GetMaxThreads(out max, out com);

                try
                {
                    max = value;

                    // Values below the processor count are raised to it, e.g. 2 on an 8-core
                    // machine becomes 8.
                    if (max < Environment.ProcessorCount)
                    {
                        max = Environment.ProcessorCount;
                        CoreTrace.Info(118, Resources.PoolThreadManager_ThreadLimit);
                    }

                    // The completion-port thread limit is kept unchanged. The setting is
                    // process-wide for the ThreadPool.
                    ThreadPool.SetMaxThreads(max, com);
                }
                catch (Exception e)
                {
                    CoreTrace.Warning(119, Resources.PoolThreadManager_SetMaxThreads_Error, e);
                }
            }
        }

        /// <summary>
        /// Count of active work items.
        /// </summary>
        public int ActiveThreadCount
        {
            get
            {
                return workingIDs.Count;
            }
        }

        /// <summary>
        /// Get or set the external synchronization context for the single thread.
        /// If this is not null, all calls to RunTaskSingleThreaded will be executed
        /// in this context.
        /// </summary>
        public SynchronizationContext ExternalSynchronizationContext { get; set; }

        /// <summary>
        /// Save OnStore.
        /// </summary>
        /// <param name="pw">PropertyWriter to store properties.</param>
        public void OnStore(IPropertyWriter pw)
        {
            pw.WriteProperty(MAX_THREAD_COUNT, MaxThreadCount);
            pw.WriteProperty(USE_MULTI_THREADING, UseMultiThreading);
        }

        /// <summary>
        /// Save OnRestore.
        /// </summary>
        /// <param name="pr">PropertyReader to read variables from.</param>
        public void OnRestore(IPropertyReader pr)
        {
            // Current values act as defaults when the properties are missing. MaxThreadCount goes
            // through its setter, so the processor-count floor applies.
            MaxThreadCount = pr.ReadPropertyAsInt32(MAX_THREAD_COUNT, MaxThreadCount);
            UseMultiThreading = pr.ReadPropertyAsBoolean(USE_MULTI_THREADING, UseMultiThreading);
        }

        /// <summary>
        /// Disposes this PoolThreadManager by cancelling the singleThread used.
        /// </summary>
        public void Dispose()
        {
            CancelSingleThreadEnvironment();
        }
    }
}
