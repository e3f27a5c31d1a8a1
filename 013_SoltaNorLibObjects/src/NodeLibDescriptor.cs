/*
 * Binds each kind of object interaction to the Creator method that builds its node, by registering
 * them with ObjectNodeRegistry. The registration runs once, when the factory loads this library.
 */
using SoltaNor.Core;
using SoltaNor.Ext.Objects;

// The NodeFactory calls InitializeNodeLib when it loads this library.
[assembly: NodeLibDescriptor(typeof(SoltaNor.Lib.Objects.NodeLibDescriptor), "InitializeNodeLib")]

namespace SoltaNor.Lib.Objects
{
	/// <summary>
	/// Stellt Methoden zur Initialisierung der Bibliothek zur Verfügung.
	/// </summary>
	public static class NodeLibDescriptor
	{
		/// <summary>
		/// Registriere alle Knoten in <see cref="NodeFactory"/>.
		/// </summary>
		public static void InitializeNodeLib(NodeFactory factory)
		{
			ObjectNodeRegistry.RegisterCreator(Interactions.Constructor, 
				NConstructor.Creator);
			// NRead.Creator casts the member to FieldInfo; a null field or one that fails
			// CheckFieldInfo throws from the constructor rather than yielding a node.
			ObjectNodeRegistry.RegisterCreator(Interactions.FieldRead,
				NRead.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.FieldWrite,
				NWrite.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.MethodCall,
				NMethod.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.PropertyGet, 
				NGet.Creator);			
			ObjectNodeRegistry.RegisterCreator(Interactions.PropertySet,
				NSet.Creator);			
			ObjectNodeRegistry.RegisterCreator(Interactions.Event,
				NEvent.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticFieldRead,
				NStaticRead.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticFieldWrite,
				NStaticWrite.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticMethodCall,
				NStaticMethod.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticPropertyGet, 
				NStaticGet.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticPropertySet,
				NStaticSet.Creator);
			// Static events reuse NEvent.Creator: NEvent sees that the add method is static and
			// attaches its handler without an instance as soon as the event is set.
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticEvent,
				NEvent.Creator);
		}
	}
}
