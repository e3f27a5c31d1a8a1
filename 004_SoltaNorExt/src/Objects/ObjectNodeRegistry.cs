/*
 * Holds one node creator per interaction kind, shared process-wide. Registering again replaces the
 * earlier creator, and GetCreator returns null when none is registered.
 */
using System.Collections.Generic;

namespace SoltaNor.Ext.Objects
{
	public static class ObjectNodeRegistry
	{
		private static readonly Dictionary<Interactions, NodeCreator> nodeCreators = new Dictionary<Interactions, NodeCreator> ();


		public static void RegisterCreator (Interactions interaction, NodeCreator creator)
		{
			nodeCreators[interaction] = creator;
		}

		public static NodeCreator GetCreator (Interactions interaction)
		{
			try {
				return nodeCreators[interaction];
			} catch (KeyNotFoundException) {
				return null;
			}
		}
	}
}
