/*
 * Binds one input port to a generic type definition and works out which closed form of it is
 * connected. The manager installs itself as the port's compatibility checker, which accepts an
 * output port whose type, or one of its interfaces, closes that definition with arguments that
 * pass every registered constraint, and remembers the last accepted type. When the port's
 * connection count changes, that remembered type becomes the selection, or null once no connection
 * is left. Providers handed out per generic argument index listen for the selection change and
 * expose that argument as their data type. The selection is stored by type and assembly name and
 * looked up again among loaded assemblies on restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SoltaNor.Persistence;
using SoltaNor.Model;
using SoltaNor.Properties;

namespace SoltaNor.Core
{
    public class GenericDataTypeManager : IExtension<INode>
    {
        public const string EXT_ID = "DNCore:GenericDataTypeManager";

        private static int idCnt = 0;
        /// <summary>
        /// The static counter gives each instance its own id in creation order, e.g. the first
        /// manager gets suffix 0 and the second gets 1.
        /// </summary>
        private readonly string extId = "DNCore:GenericDataTypeManager:" + idCnt++;
        private readonly InPort iP;
        private readonly Type genericType;
        private readonly List<KeyValuePair<int, IConstraint>> constraints = new List<KeyValuePair<int, IConstraint>>();

        private event EventHandler SelectionChanged;
        private Type lastCheckedType;
        private Type selectedType;

        public GenericDataTypeManager(InPort iP, Type genericType)
        {
            // Only open definitions such as List<> are accepted; passing List<int> throws.
            if (!genericType.IsGenericTypeDefinition)
                throw new ArgumentException(Resources.GenericDataTypeManager_Exception_GenericTypeDefExpected,
                    "genericType");

            this.iP = iP;
            // Replaces whatever checker the port had, so every connection attempt on this port
            // goes through CompatibilityChecker below.
            this.iP.CompatibilityChecker = CompatibilityChecker;
            this.iP.ConnectionChange += iP_ConnectionChange;
            this.genericType = genericType;
        }

        public void AddConstraint(int genericArgumentIndex, IConstraint constraint)
        {
            // The index must be below the number of generic parameters: Dictionary<,> has two, so
            // index 2 throws.
            if (genericArgumentIndex >= genericType.GetGenericArguments().Length)
                throw new IndexOutOfRangeException();

            constraints.Add(new KeyValuePair<int,IConstraint>(genericArgumentIndex, constraint));
        }

        public IOutPortDataTypeProvider GetOutPortProvider(int genericArgumentIndex)
        {
            if (genericArgumentIndex < 0 || genericArgumentIndex >= this.genericType.GetGenericArguments().Length)
                throw new ArgumentException(Resources.GenericDataTypeManager_Exception_WrongIndex,
                    "genericArgumentIndex");

            // Both provider getters build the same provider class, which serves both interfaces;
            // each call creates a new provider subscribed to this manager's selection event.
            return new GenericArgumentTypeProvider(this, genericArgumentIndex);
        }

        public IInPortDataTypeProvider GetInPortProvider(int genericArgumentIndex)
        {
            if (genericArgumentIndex < 0 || genericArgumentIndex >= this.genericType.GetGenericArguments().Length)
                throw new ArgumentException(Resources.GenericDataTypeManager_Exception_WrongIndex,
                    "genericArgumentIndex");

            return new GenericArgumentTypeProvider(this, genericArgumentIndex);
        }

        private void OnSelectionChanged()
        {
            if (this.SelectionChanged != null)
                this.SelectionChanged(this, EventArgs.Empty);
        }

        private void iP_ConnectionChange(Port port, int count)
        {
            // Uses the type stored by the most recent successful compatibility check, so the port
            // must run the check before it reports the new connection count.
            this.selectedType = (count == 0) ? null : lastCheckedType;

            this.OnSelectionChanged();
        }

        private bool CompatibilityChecker(OutPort oP, out Type st)
        {
            Type supportedType = oP.SupportedType;
            // An output port without a supported type is accepted, but lastCheckedType is left
            // unchanged.
            if (supportedType == null)
            {
                st = null;
                return true;
            }

            // A direct match is tried first, e.g. supported type List<int> against definition
            // List<> yields List<int>.
            if (supportedType.IsGenericType
                && supportedType.GetGenericTypeDefinition() == genericType
                && CheckConstraints(supportedType))
            {
                st = supportedType;
                lastCheckedType = supportedType;
                return true;
            }

            // Otherwise the first implemented interface that closes the definition wins, e.g.
            // List<int> against IEnumerable<> yields IEnumerable<int>.
            Type[] ifaces = supportedType.GetInterfaces();
            foreach (Type iface in ifaces)
            {
                if (iface.IsGenericType
                    && iface.GetGenericTypeDefinition() == genericType
                    && CheckConstraints(iface))
                {
                    st = iface;
                    lastCheckedType = iface;
                    return true;
                }
            }

            st = null;
            return false;
        }

        private bool CheckConstraints(Type type)
        {
            Type[] args = type.GetGenericArguments();

            foreach (var constraint in constraints)
            {
                // Each constraint tests the argument at its stored index, and all of them must
                // pass; with no constraints any closed form passes.
                if (!constraint.Value.IsAllowed(args[constraint.Key]))
                    return false;
            }

            return true;
        }

        public class IncludingConstraint : IConstraint
        {
            private readonly List<Type> allowedTypes = new List<Type>();

            public IncludingConstraint(params Type[] allowedTypes)
            {
                this.allowedTypes.AddRange(allowedTypes);
            }

            public bool IsAllowed(Type type)
            {
                foreach (var ats in this.allowedTypes)
                {
                    // IsAssignableFrom also admits derived and implementing types, so allowing
                    // typeof(object) admits every argument.
                    if (ats.IsAssignableFrom(type)) return true;
                }
                return false;
            }
        }

        public class ExcludingConstraint : IConstraint
        {
            private readonly List<Type> disallowedTypes = new List<Type>();

            public ExcludingConstraint(params Type[] disallowedTypes)
            {
                this.disallowedTypes.AddRange(disallowedTypes);
            }

            public bool IsAllowed(Type type)
            {
                foreach (var dts in this.disallowedTypes)
                {
                    // A single disallowed type assignable from the argument is enough to reject
                    // it.
                    if (dts.IsAssignableFrom(type)) return false;
                }
                return true;
            }
        }

        public interface IConstraint
        {
            bool IsAllowed(Type type);
        }

        private class GenericArgumentTypeProvider : IOutPortDataTypeProvider, IInPortDataTypeProvider
        {
            private readonly GenericDataTypeManager parent;
            private readonly int index;
            /// <summary>
            /// Generic arguments of the parent's selected type, cached on each selection change;
            /// null while nothing is selected.
            /// </summary>
            private Type[] genericArgumentTypes;

            public GenericArgumentTypeProvider(GenericDataTypeManager parent, int genericArgumentIndex)
            {
                this.index = genericArgumentIndex;
                this.parent = parent;
                this.parent.SelectionChanged += new EventHandler(parent_SelectionChanged);
            }

            private void parent_SelectionChanged(object sender, EventArgs e)
            {
                // Refreshes the cache before raising the events so handlers reading
                // SupportedDataType see the new value.
                genericArgumentTypes =
                    this.parent.selectedType == null ? null : this.parent.selectedType.GetGenericArguments();

                if (SupportedDataTypeChanged != null)
                    SupportedDataTypeChanged(this, EventArgs.Empty);

                if (SupportedDataTypesChanged != null)
                    SupportedDataTypesChanged(this, EventArgs.Empty);
            }

            public event EventHandler SupportedDataTypeChanged;

            public Type SupportedDataType
            {
                get
                {
                    // With Dictionary<string,int> selected and index 1, this returns int.
                    return this.genericArgumentTypes == null
                        ? null
                        : this.genericArgumentTypes[this.index];
                }
            }

            // unused methods from the inPort interface..
            #region IInPortDataTypeProvider Members

            public void RegisterInPort(InPort iP)
            {
                // ignore port
            }

            public void UnregisterInPort(InPort iP)
            {
                // ignore port
            }

            public event EventHandler SupportedDataTypesChanged;

            public Type[] SupportedDataTypes
            {
                get
                {
                    // The in-port view gives an empty array when nothing is selected, otherwise a
                    // one-element array with the same type as SupportedDataType.
                    return this.genericArgumentTypes == null
                        ? new Type[] { }
                        : new Type[] { this.genericArgumentTypes[this.index] };
                }
            }

            #endregion
        }

        #region IStorable Members

        public string Id
        {
            get { return this.extId; }
        }

        public void AfterAttaching(INode g)
        {
        }

        public void AfterDetaching(INode o)
        {
        }

        public void OnStore(IPropertyWriter pw)
        {
            // Nothing is written without a selection, so restoring such data leaves selectedType
            // untouched.
            if (selectedType != null)
            {
                // Assembly full name is stored alongside, because OnRestore matches it exactly
                // against loaded assemblies.
                pw.WriteProperty("selectedType", selectedType.FullName);
                pw.WriteProperty("selectedTypeAssembly", selectedType.Assembly.FullName);
            }
        }

        public void OnRestore(IPropertyReader pr)
        {
            if (pr.ContainsProperty("selectedType"))
            {
                string fullName = pr.ReadPropertyAsString("selectedType", null);
                string assemblyName = pr.ReadPropertyAsString("selectedTypeAssembly", null);

                if (fullName != null && assemblyName != null)
                {
                    // Only assemblies already loaded in the current domain are searched; if none
                    // matches, no selection is restored and no event fires.
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (assemblyName.Equals(assembly.FullName))
                        {
                            // Assembly.GetType returns null for an unknown name, in which case the
                            // change event reports an empty selection.
                            selectedType = assembly.GetType(fullName);

                            OnSelectionChanged();
                            break;
                        }
                    }
                }
            }
        }

        public void AfterRestoring()
        {
        }

        public bool IsUsingStorage
        {
            get { return true; }
        }

        #endregion
    }
}
