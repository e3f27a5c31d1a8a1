/*
 * Wraps ports for remoting as by-reference objects. The base class reads the shared port members
 * through on each access; InPortService adds the queue flag and OutPortService adds Fire, each
 * reaching its own interface by casting the shared field back. NodeService.InPorts and OutPorts
 * create the instances, since the constructors are internal.
 */
using System;

namespace SoltaNor.Remoting
{
    public class PortService : MarshalByRefObject
    {
        /// <summary>
        /// Protected and set only by the base constructor, so that subclasses can reach it and cast
        /// it to their narrower interface.
        /// </summary>
        protected readonly IRemotePort port;

        internal PortService(IRemotePort port)
        {
            this.port = port;
        }

        #region Properties

        public int Id
        {
            get
            {
                return this.port.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.port.Name;
            }
        }

        public string Description
        {
            get
            {
                return this.port.Description;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return this.port.IsDisposed;
            }
        }

        public bool IsSuperPort
        {
            get
            {
                return this.port.IsSuperPort;
            }
        }

        public string SuperName
        {
            get
            {
                return this.port.SuperName;
            }
        }

        /// <summary>
        /// RemoteToken is a struct, a value type, so the caller holds its own copy of state, stream
        /// name and index.
        /// </summary>
        public RemoteToken ReadCopy
        {
            get
            {
                return this.port.ReadCopy;
            }
        }

        public int ConnectionCount
        {
            get
            {
                return this.port.ConnectionCount;
            }
        }
        #endregion
    }

    public class InPortService : PortService
    {
        /// <summary>
        /// The cast cannot fail, because the only constructor accepts an IRemoteInPort and the
        /// field is readonly.
        /// </summary>
        private IRemoteInPort Port
        {
            get
            {
                return (IRemoteInPort)this.port;
            }
        }

        internal InPortService(IRemoteInPort port)
            : base(port)
        {
        }

        #region Properties

        public bool HasQueue
        {
            get
            {
                return this.Port.HasQueue;
            }
        }

        #endregion
    }

    public class OutPortService : PortService
    {
        private IRemoteOutPort Port
        {
            get
            {
                return (IRemoteOutPort)this.port;
            }
        }

        internal OutPortService(IRemoteOutPort port)
            : base(port)
        {
        }

        public void Fire()
        {
            this.Port.Fire();
        }
    }
}
