/*
 * Wraps one node for remoting as a by-reference object. Scalar properties and the command methods
 * forward straight to the wrapped node on each call, so no value is cached here. InPorts and
 * OutPorts read the node's port arrays and wrap each entry in InPortService or OutPortService, so
 * ports are reached by reference as well. GraphService.Nodes creates instances, since the
 * constructor is internal.
 */
using System;
using System.Collections.Generic;

namespace SoltaNor.Remoting
{
    public class NodeService : MarshalByRefObject
    {
        private readonly IRemoteNode node;

        internal NodeService(IRemoteNode node)
        {
            this.node = node;
        }

        #region Properties

        public int Id
        {
            get
            {
                return this.node.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.node.Name;
            }
        }

        public string Description
        {
            get
            {
                return this.node.Description;
            }
        }

        public bool IsDisposed
        {
            get
            {
                return this.node.IsDisposed;
            }
        }

        public IDictionary<string, string> Commands
        {
            get
            {
                return this.node.Commands;
            }
        }

        public bool IsActive
        {
            get
            {
                return this.node.IsActive;
            }
        }

        public string TypeCaption
        {
            get
            {
                return this.node.TypeCaption;
            }
        }

        public string TypeDescription
        {
            get
            {
                return this.node.TypeDescription;
            }
        }

        public string TypeGroup
        {
            get
            {
                return this.node.TypeGroup;
            }
        }

        public InPortService[] InPorts
        {
            get
            {
                // New InPortService wrappers are built on every read, one per entry and in the
                // same order; an empty array gives an empty result, and a null array throws at
                // Length.
                IRemoteInPort[] remotePorts = this.node.InPorts;
                InPortService[] ports = new InPortService[remotePorts.Length];

                // Convert remote ports to port services.
                for (int i = 0; i < remotePorts.Length; i++)
                {
                    ports[i] = new InPortService(remotePorts[i]);
                }

                return ports;
            }
        }

        public OutPortService[] OutPorts
        {
            get
            {
                // Same conversion as InPorts, for output ports, so that Fire can be called on the
                // returned wrappers.
                IRemoteOutPort[] remotePorts = this.node.OutPorts;
                OutPortService[] ports = new OutPortService[remotePorts.Length];

                // Convert remote ports to port services.
                for (int i = 0; i < remotePorts.Length; i++)
                {
                    ports[i] = new OutPortService(remotePorts[i]);
                }

                return ports;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// No check against Commands is made here; the node alone decides how an unknown or null
        /// command is handled.
        /// </summary>
        public void OnCommand(string command)
        {
            this.node.OnCommand(command);
        }

        public void OnDefaultCommand()
        {
            this.node.OnDefaultCommand();
        }

        /// <summary>
        /// Forwards activation directly; IsActive reads the node again and is not set here.
        /// </summary>
        public void Activate()
        {
            this.node.Activate();
        }

        #endregion
    }
}
