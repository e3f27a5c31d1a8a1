using System;
using System.Collections.Generic;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
    /// <summary>
    /// Makes a set of in ports share one data type: the first port connected with a known type
    /// fixes it for all, and it is released when every port is unconnected again.
    /// </summary>
    public class InPortDataTypeGroup : IExtension<INode>, IStorable, IInPortDataTypeProvider, IOutPortDataTypeProvider
    {
        public const string EXT_ID = "DNCore:InPortTypeGroup";

        /// <summary>
        /// Static counter, so each instance gets a distinct extension id, e.g.
        /// "DNCore:InPortTypeGroup:0", then ":1".
        /// </summary>
        private static int idCnt = 0;

        private readonly string extId = EXT_ID + ":" + (idCnt++);
        private readonly List<InPort> inPorts = new List<InPort>();
        private readonly Type[] types;
        private Type selected;

        public InPortDataTypeGroup(params Type[] types)
        {
            this.types = types;
        }

        public void RegisterInPort(InPort iP)
        {
            inPorts.Add(iP);
            iP.ConnectionChange += inPort_ConnectionChange;
            iP.SupportedDataTypeChanged += inPort_SupportedDataTypeChanged;
        }

        public void UnregisterInPort(InPort iP)
        {
            if (inPorts.Contains(iP))
            {
                iP.ConnectionChange -= inPort_ConnectionChange;
                iP.SupportedDataTypeChanged -= inPort_SupportedDataTypeChanged;
                inPorts.Remove(iP);
            }
        }

        /// <summary>
        /// count is the connection count of the port that changed.
        /// </summary>
        private void inPort_ConnectionChange(Port port, int count)
        {
            InPort iPort = (InPort)port;

            // A selection is cleared only when no registered port is connected at all.
            if (selected != null && count == 0)
            {
                // Skip if not all ports are unconnected
                bool skip = false;

                foreach (InPort ip in inPorts)
                {
                    if (ip.ConnectionCount > 0)
                    {
                        skip = true;
                        break;
                    }
                }
                
                if (!skip)
                {
                    selected = null;
                    OnInPortSupportChanged();
                    OnOutPortSupportChanged();
                } 
            }
            else if (selected == null && count > 0 && iPort.SupportedDataType != null)
            {
                // Skip if any other port is connected
                bool skip = false;

                foreach (InPort ip in inPorts)
                {
                    if (ip != iPort && ip.ConnectionCount > 0)
                    {
                        skip = true;
                        break;
                    }
                }

                if (!skip)
                {
                    selected = iPort.SupportedDataType;
                    OnInPortSupportChanged();
                    OnOutPortSupportChanged();
                }
            }
        }

        private void inPort_SupportedDataTypeChanged(object sender, EventArgs e)
        {
            InPort iPort = (InPort)sender;
            Type type = iPort.SupportedDataType;
            
            // Only groups built without a type list adopt a port's type, and only while none is
            // selected. The inequality then just excludes a null type.
            if (types.Length == 0 && selected == null && selected != type)
            {
                selected = type;
                OnInPortSupportChanged();
                OnOutPortSupportChanged();
            }
        }

        /// <summary>
        /// Id of this extension.
        /// </summary>
        public string Id {
            get
            {
                return extId;
            }
        }

        /// <summary>
        /// Called after attaching the extension to the node.
        /// </summary>
        /// <param name="node">Target node.</param>
        public void AfterAttaching(INode node)
        {
        }

        /// <summary>
        /// Called after detaching this extension from its node.
        /// </summary>
        /// <param name="node">Last parent of this extension.</param>
        public void AfterDetaching(INode node)
        {
        }

        /// <summary>
        /// Stores properties on the specified PropertyWriter.
        /// </summary>
        /// <param name="pw">Target to write properties.</param>
        public void OnStore(IPropertyWriter pw)
        {
            // Nothing is written without a selection, and OnRestore then leaves the group
            // unselected.
            if (selected != null)
            {
                pw.WriteProperty("selectedType", selected.FullName);
                pw.WriteProperty("selectedTypeAssembly", selected.Assembly.FullName);
            }
        }

        /// <summary>
        /// Restores properties from the specified reader.
        /// </summary>
        /// <param name="pr">Source to read properties.</param>
        public void OnRestore(IPropertyReader pr)
        {
            if (pr.ContainsProperty("selectedType"))
            {
                string stype = pr.ReadPropertyAsString("selectedType", null);
                string sassembly = pr.ReadPropertyAsString("selectedTypeAssembly", null);

                if (stype != null && sassembly != null)
                {
                    // Only assemblies already loaded are searched; if none matches, the selection
                    // stays as it was. GetType returns null for an unknown type name, which clears
                    // the selection.
                    foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (sassembly.Equals(a.FullName))
                        {
                            selected = a.GetType(stype);
                            OnInPortSupportChanged();
                            OnOutPortSupportChanged();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called after all participants are restored.
        /// </summary>
        public void AfterRestoring()
        {
        }

        /// <summary>
        /// Indicated whether the storing mechanism is used.
        /// </summary>
        public bool IsUsingStorage
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Raised when the supported DataTypes of the IInPortDataTypeProvider interface change.
        /// </summary>
        public event EventHandler SupportedDataTypesChanged;

        /// <summary>
        /// Calls the event SupportedDataTypesChanged.
        /// </summary>
        private void OnInPortSupportChanged()
        {
            if (SupportedDataTypesChanged != null)
            {
                SupportedDataTypesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the IInPortDataTypeProvider supported InPort DataTypes.
        /// </summary>
        public Type[] SupportedDataTypes
        {
            get
            {
                // While unselected, the constructor types are offered; once selected, only that
                // type.
                return selected != null ? new Type[] { selected } : types;
            }
        }

        /// <summary>
        /// Raised when the supported DataType of the IOutPortDataTypeProvider interface changes.
        /// </summary>
        public event EventHandler SupportedDataTypeChanged;

        /// <summary>
        /// Calls the event SupportedDataTypeChanged.
        /// </summary>
        private void OnOutPortSupportChanged()
        {
            if (SupportedDataTypeChanged != null)
            {
                SupportedDataTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the IOutPortDataTypeProvider supported OutPort DataType.
        /// </summary>
        public Type SupportedDataType
        {
            get
            {
                return selected;
            }
        }
    }
}
