using System.Reflection;
using SoltaNor.Core;

namespace SoltaNor.Ext.Objects
{
	/// <summary>
	/// The ways a node can work with a member of a .NET type.
	/// </summary>
	public enum Interactions
	{
		Constructor,
		FieldRead,
		FieldWrite,
		PropertyGet,
		PropertySet,
		MethodCall,
		Event,
		StaticFieldRead,
		StaticFieldWrite,
		StaticPropertyGet,
		StaticPropertySet,
		StaticMethodCall,
		StaticEvent
	}

	/// <summary>
	/// Creates the node for one interaction with the given member.
	/// </summary>
	public delegate INode NodeCreator (MemberInfo member);
}
