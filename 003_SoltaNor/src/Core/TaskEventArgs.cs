/*
 * Event data that pairs a string id with a Thread; both are fixed by the constructor and exposed
 * read-only.
 */
using System;

namespace SoltaNor.Core
{
    public class TaskEventArgs : EventArgs
    {
        private readonly System.Threading.Thread thread;
        private readonly string id;

        public TaskEventArgs(string id, System.Threading.Thread thread)
        {
            this.thread = thread;
            this.id = id;
        }

        public System.Threading.Thread Thread
        {
            get { return thread; }
        }

        public string Id
        {
            get { return id; }
        }
    }
}
