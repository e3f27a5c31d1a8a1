namespace SoltaNor.WinApp.PropertyWrapper
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using SoltaNor.Core;

	/// <summary>
	/// Kombinierter Wrapper für Node und Ports. Leider ist eine Fremdfilterung nicht
	/// möglich, sodass man eine Durchreichung von NodeWrapper und PortWrapper machen
	/// muss - entweder, indem man TypeDescriptor.GetProperties manuell aufruft, um die
	/// Properties eines Tlw zu holen, oder indem man jede durchgereicht wird.
	/// </summary>
	class NodePortWrapper : ICustomTypeDescriptor, INotifyPropertyChanged, IDisposable
	{
		#region INode
		/// <summary>
		/// Das Node, zu dem die Eigenschaften gehören.
		/// </summary>
		readonly INode node;
		#endregion

		#region TokenUpdate
		/// <summary>
		/// Eine Liste aller registrierten inports.
		/// </summary>
		readonly List<InPortPropertyDescriptor> registeredInPorts =
			new List<InPortPropertyDescriptor>();

		/// <summary>
		/// Eine Liste aller registrierten outports.
		/// </summary>
		readonly List<OutPortPropertyDescriptor> registeredOutPorts =
			new List<OutPortPropertyDescriptor>();

		/// <summary>
		/// Der Updater - er registriert sich bei allen Ports.
		/// </summary>
		/// <param name="node"></param>
		public NodePortWrapper(INode node)
		{
			// Each taken port keeps this wrapper in its TokenUpdate event. Dispose must run to
			// unsubscribe, or the ports keep the wrapper reachable.
			this.node = node;

			// InPorts von node holen
			foreach (InPort iP in node.GetChildrenByType<InPort>()) {
				// InPort annehmen, falls Wert gesetzt werden kann
				if (iP.IsConnected() && (iP.SupportedDataType != null) ||
					!iP.IsConnected() && iP.SupportedTypes.Length > 0) {

					// Registrieren und Aufnehmen
					registeredInPorts.Add(new InPortPropertyDescriptor(iP));
					// A port is taken only if it has a type to show: connected with a
					// SupportedDataType, or unconnected with at least one supported type. The set
					// is fixed here, so a later connection change neither adds nor removes a port.
					iP.TokenUpdate += NotifyTokenUpdate;
				}
			}

			// Outports von node holen
			foreach (OutPort oP in node.GetChildrenByType<OutPort>()) {
				// OutPort annehmen, falls Wert gelesen werden kann
				if (oP.SupportedType != null) {
					// Registrieren und Aufnehmen
					registeredOutPorts.Add(new OutPortPropertyDescriptor(oP));
					// Out-ports without a SupportedType are skipped, so no descriptor ever starts
					// with a null type.
					oP.TokenUpdate += NotifyTokenUpdate;
				}
			}
		}

		/// <summary>
		/// Eine Methode, die auf eingehende Tokenupdates reagiert.
		/// </summary>
		/// <param name="p">Port, der geändert wurde.</param>
		/// <param name="t">Token, in den er getauscht wurde.</param>
		void NotifyTokenUpdate(Port p, Token t)
		{
			if (PropertyChanged != null) {
				// The event carries the port name, which is also the descriptor name, so the grid
				// can refresh that entry. It is raised on whatever thread fires TokenUpdate.
				PropertyChanged(this, new PropertyChangedEventArgs(p.Name));
			}
		}
		#endregion

		#region ICustomTypeDescriptor Members

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public AttributeCollection GetAttributes()
		{
			// Attributes, class name and component name come from the node, not from this wrapper.
			return TypeDescriptor.GetAttributes(node);
		}

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(node);
		}

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(node);
		}

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public TypeConverter GetConverter()
		{
			// Passing true reads this wrapper's own type without its custom descriptor, which
			// avoids calling back into these methods.
			return TypeDescriptor.GetConverter(this, true);
		}

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// Director auf TypeDescriptor.
		/// </summary>
		/// <returns></returns>
		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		/// <summary>
		/// Liefert die entsprechenden Eigenschaften zurück.
		/// </summary>
		/// <returns></returns>
		public PropertyDescriptorCollection GetProperties()
		{
			// Only port descriptors are listed, in-ports before out-ports. The node's own
			// properties are not included.
			List<PropertyDescriptor> p = new List<PropertyDescriptor>();
			foreach (InPortPropertyDescriptor pd in registeredInPorts) {
				p.Add(pd);
			}
			foreach (OutPortPropertyDescriptor pd in registeredOutPorts) {
				p.Add(pd);
			}
			return new PropertyDescriptorCollection(p.ToArray());
		}

		/// <summary>
		/// Director auf GetProperties().
		/// </summary>
		/// <param name="attributes"></param>
		/// <returns></returns>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// The attributes are not used for filtering, so the result always equals
			// GetProperties().
			List<PropertyDescriptor> p = new List<PropertyDescriptor>();
			foreach (PropertyDescriptor pd in GetProperties()) {
				p.Add(pd);
			}
			return new PropertyDescriptorCollection(p.ToArray());
		}

		/// <summary>
		/// Der Wrapper selbst: die Port-Deskriptoren lesen ihren Port direkt, und Monos
		/// PropertyGrid ersetzt das gezeigte Objekt durch den Besitzer.
		/// </summary>
		/// <param name="pd"></param>
		/// <returns></returns>
		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}
		#endregion

		#region INotifyPropertyChanged Members

		/// <summary>
		/// Event, wenn sich eine Objekteigenschaft ändert.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		/// <summary>
		/// Disposer im Zerstörer.
		/// </summary>
		~NodePortWrapper()
		{
			// The finalizer only unsubscribes. While the ports still hold the handler, it can run
			// only once the ports themselves are unreachable.
			Dispose();
		}

		/// <summary>
		/// Löscht die Registierung der Referenzen.
		/// </summary>
		public void Dispose()
		{
			// The flag lets the body run at most once, whether Dispose is called directly or from
			// the finalizer.
			if (disposed)
				return;
			disposed = true;

			// Referenzen löschen
			foreach (InPortPropertyDescriptor inPortPD in registeredInPorts) {
				// This removes exactly the handler added in the constructor. PropertyChanged
				// subscribers are left as they are.
				inPortPD.InPort.TokenUpdate -= NotifyTokenUpdate;
			}
			foreach (OutPortPropertyDescriptor outPortPD in registeredOutPorts) {
				outPortPD.OutPort.TokenUpdate -= NotifyTokenUpdate;
			}
		}
		bool disposed;
	}
}
