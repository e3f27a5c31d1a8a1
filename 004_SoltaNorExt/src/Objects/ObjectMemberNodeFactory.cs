/*
 * Offers the node kinds that can be built from one reflected member, and builds them.
 * GetInteractions maps the member to interaction kinds, and GetVariations turns those into shared
 * captioned variations. CreateNode takes one of them back, asks ObjectNodeRegistry for the creator
 * registered under its interaction, runs it on the member and raises NodeCreated with the result.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using SoltaNor.Core;

namespace SoltaNor.Ext.Objects
{
	public class ObjectMemberNodeFactory : ICustomNodeFactory
	{
		/// <summary>
		/// Ties a caption to its interaction, so CreateNode can recover the interaction from the
		/// variation a caller chose.
		/// </summary>
		private class Variation : CustomNodeFactoryVariation
		{
			public Interactions Interaction { get; private set; }
			public Variation (Interactions interaction, string caption) : base (caption)
			{
				Interaction = interaction;
			}
		}

		/// <summary>
		/// Built once by the static constructor and shared by every factory, with one entry per
		/// interaction; GetVariations hands out these same objects.
		/// </summary>
		private static readonly IDictionary<Interactions, CustomNodeFactoryVariation> allVariations = new Dictionary<Interactions, CustomNodeFactoryVariation> ();
		static ObjectMemberNodeFactory ()
		{
			var vars = new [] {
				new Variation(Interactions.Constructor, "Konstruktor"),
				new Variation(Interactions.FieldRead, "Feld lesen"),
				new Variation(Interactions.FieldWrite, "Feld schreiben"),
				new Variation(Interactions.PropertyGet, "Eigenschaft lesen"),
				new Variation(Interactions.PropertySet, "Eigenschaft schreiben"),
				new Variation(Interactions.MethodCall, "Methode aufrufen"),
				new Variation(Interactions.Event, "Ereignis empfangen"),
				new Variation(Interactions.StaticFieldRead, "Statisches Feld lesen"),
				new Variation(Interactions.StaticFieldWrite, "Statisches Feld schreiben"),
				new Variation(Interactions.StaticPropertyGet, "Statische Eigenschaft lesen"),
				new Variation(Interactions.StaticPropertySet, "Statische Eigenschaft schreiben"),
				new Variation(Interactions.StaticMethodCall, "Statische Methode aufrufen"),
				new Variation(Interactions.StaticEvent, "Statisches Ereignis empfangen"),
			};

			// Add throws on a repeated key, so each interaction may appear only once in the array.
			foreach (var v in vars)
				allVariations.Add(v.Interaction, v);
		}

		/// <summary>
		/// Returns an empty array for static constructors and for members of any other kind. For
		/// example, a writable instance field yields FieldRead and FieldWrite, while a readonly or
		/// const static field yields only StaticFieldRead.
		/// </summary>
		private static Interactions[] GetInteractions (MemberInfo member)
		{
			if (member is ConstructorInfo) {
				var cInfo = (ConstructorInfo)member;
				if (!cInfo.IsStatic)
					return new [] { Interactions.Constructor };
			} if (member is FieldInfo) {
				var fInfo = (FieldInfo)member;
				if (fInfo.IsInitOnly || fInfo.IsLiteral) {
					if (!fInfo.IsStatic)
						return new [] { Interactions.FieldRead };
					else
						return new [] { Interactions.StaticFieldRead };
				} else {
					if (!fInfo.IsStatic)
						return new [] { Interactions.FieldRead, Interactions.FieldWrite };
					else
						return new [] { Interactions.StaticFieldRead, Interactions.StaticFieldWrite };
				}
			} else if (member is PropertyInfo) {
				var pInfo = (PropertyInfo)member;

				// Passing true also finds non-public accessors, and each accessor's own static
				// flag picks the instance or static kind.
				var getMethod = pInfo.GetGetMethod (true);
				var setMethod = pInfo.GetSetMethod (true);

				if (getMethod != null && setMethod != null)
					return new [] {
						getMethod.IsStatic ? Interactions.StaticPropertyGet : Interactions.PropertyGet,
						setMethod.IsStatic ? Interactions.StaticPropertySet : Interactions.PropertySet
					};
				else if (getMethod != null)
					if (!getMethod.IsStatic)
						return new Interactions[] { Interactions.PropertyGet };
					else
						return new Interactions[] { Interactions.StaticPropertyGet };
				else if (setMethod != null)
					if (!setMethod.IsStatic)
						return new Interactions[] { Interactions.PropertySet };
					else
						return new Interactions[] { Interactions.StaticPropertySet };
			} else if (member is MethodInfo) {
				var mInfo = (MethodInfo)member;
				if (!mInfo.IsStatic)
					return new [] { Interactions.MethodCall };
				else
					return new [] { Interactions.StaticMethodCall };
			} else if (member is EventInfo) {
				var eInfo = (EventInfo)member;

				var addMethod = eInfo.GetAddMethod (true);
				var removeMethod = eInfo.GetRemoveMethod (true);

				// An event counts only when it has both accessors, and its static flag is taken
				// from the add accessor.
				if (addMethod != null && removeMethod != null)
					if (!addMethod.IsStatic)
						return new [] { Interactions.Event };
					else
						return new [] { Interactions.StaticEvent };
			}
			return new Interactions[0];
		}

		public event EventHandler<FactoryEventArgs> NodeCreated;

		protected virtual void OnCreated (INode node)
		{
			if (NodeCreated != null)
				NodeCreated (this, new FactoryEventArgs (node));
		}


		public MemberInfo Member { get; private set; }

		public ObjectMemberNodeFactory (MemberInfo member)
		{
			Member = member;
		}

		/// <summary>
		/// The member is examined only when enumeration starts. Every interaction GetInteractions
		/// can return has an entry, so the lookup does not throw.
		/// </summary>
		public IEnumerable<CustomNodeFactoryVariation> GetVariations ()
		{
			foreach (var interaction in GetInteractions(Member))
				yield return allVariations[interaction];
		}

		public INode CreateNode (CustomNodeFactoryVariation variation)
		{
			// The cast throws InvalidCastException for a variation not made by this class; the
			// chosen interaction selects the creator.
			var v = (Variation)variation;
			var nodeCreator = ObjectNodeRegistry.GetCreator (v.Interaction);
			if (nodeCreator != null) {
				var node = nodeCreator (Member);
				// Listeners get the node before the caller does.
				OnCreated (node);
				return node;
			} else
				throw new InvalidOperationException ("Für den Member-Typ ist kein Knotentyp registriert.");
		}


		public class FactoryEventArgs : EventArgs
		{
			public INode Node { get; private set; }

			public FactoryEventArgs (INode node)
			{
				Node = node;
			}
		}
	}
}
