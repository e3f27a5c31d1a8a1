/*
 * Exposes an IThreadManager's maximum thread count and multithreading switch as two
 * Configuration-category properties that read and write straight through to it, storing nothing
 * itself.
 */
using SoltaNor.Core;

namespace SoltaNor.WinApp.PropertyWrapper
{
    class ThreadManagerWrapper : AbstractWrapper
    {
        private readonly IThreadManager tm;

        public ThreadManagerWrapper(IThreadManager tm)
        {
            this.tm = tm;
        }

        [DNCategory(DNCategoryTyp.Configuration)]
        public int MaxThreadCount { get { return tm.MaxThreadCount; } set { tm.MaxThreadCount = value; } }

        [DNCategory(DNCategoryTyp.Configuration)]
        public bool UseMultiThreading { get { return tm.UseMultiThreading; } set { tm.UseMultiThreading = value; } }
    }
}
