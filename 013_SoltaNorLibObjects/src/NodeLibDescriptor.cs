using SoltaNor.Core;
using SoltaNor.Ext.Objects;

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
			// Each interaction kind maps to the creator that builds its node from a MemberInfo;
			// registering a kind again is handled by ObjectNodeRegistry.
			ObjectNodeRegistry.RegisterCreator(Interactions.Construct, 
				NConstructor.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.Read,
				NRead.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.Write,
				NWrite.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.InstanceMethod,
				NMethod.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.InstanceGet, 
				NGet.Creator);			
			ObjectNodeRegistry.RegisterCreator(Interactions.InstanceSet,
				NSet.Creator);			
			ObjectNodeRegistry.RegisterCreator(Interactions.Event,
				NEvent.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticRead,
				NStaticRead.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticWrite,
				NStaticWrite.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticMethod,
				NStaticMethod.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticGet, 
				NStaticGet.Creator);
			ObjectNodeRegistry.RegisterCreator(Interactions.StaticSet,
				NStaticSet.Creator);
		}
	}
}
