/*
 * Saves and restores the values of a node's unconnected input ports. On store it enumerates the
 * node's InPort children and writes three properties per port, <name>_state, <name>_type and
 * <name>_value, plus the assembly and type names for enums. On restore it reads them back and
 * pushes a new token into each matching port. Only the ten value kinds handled in TryStoreToken
 * survive a round trip; any other value writes nothing and is not restored.
 */
using System;
using System.Reflection;
using SoltaNor.Model;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
	public class InPortPersistenceExt : IExtension<INode>, IStorable
	{
		#region Öffentliche Felder

		public const string EXT_ID = "DNCore:InPortPersistence";

		#endregion Öffentliche Felder

		#region Private Felder

		private INode node;

		#endregion Private Felder

		#region IExtension-Member

		public string Id
		{
			get { return EXT_ID; }
		}

		public void AfterAttaching(INode g)
		{
			node = g;
		}

		public void AfterDetaching(INode o)
		{
			if (node == o)
				node = null;
		}

		#endregion IExtension-Member

		#region IStorable-Member

		public void OnStore(IPropertyWriter writer)
		{
			// node is null before attaching as well, so nothing is written then either.
			if (node == null)
				return; // Knoten ist bereits detached
			foreach (InPort port in ((IParent<INode, IPort>)node).GetChildrenByType<InPort>())
			{
				if (!port.IsConnected())
				{
					Token token = port.ReadCopy;
					// Invalid tokens and null values are skipped, so such a port has no entries
					// and is left untouched on restore.
					if (token.State != TokenState.Invalid
						&& token.Value != null)
					{
						TryStoreToken(writer, port);
					}
				}
			}
		}

		private static void TryStoreToken(IPropertyWriter pw, InPort iP)
		{
			Token t = iP.ReadCopy;
			object o = t.Value;
			string n = iP.Name;
			// Example: a port named Gain holding 2.5 writes Gain_state, Gain_type = Double and
			// Gain_value = 2.5. StoreState runs only inside a matching branch, so a DateTime or
			// custom-class value writes no entries at all.
			if (o is Int64)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Int64");
				pw.WriteProperty(n + "_value", (Int64)o);
			}
			else if (o is Int32)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Int32");
				pw.WriteProperty(n + "_value", (Int32)o);
			}
			else if (o is Int16)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Int16");
				pw.WriteProperty(n + "_value", (Int16)o);
			}
			else if (o is Byte)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Byte");
				pw.WriteProperty(n + "_value", (Byte)o);
			}
			else if (o is Double)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Double");
				pw.WriteProperty(n + "_value", (Double)o);
			}
			else if (o is Single)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Single");
				pw.WriteProperty(n + "_value", (Single)o);
			}
			else if (o is Decimal)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Decimal");
				pw.WriteProperty(n + "_value", (Decimal)o);
			}
			else if (o is Boolean)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Boolean");
				pw.WriteProperty(n + "_value", (Boolean)o);
			}
			else if (o is String)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "String");
				pw.WriteProperty(n + "_value", (String)o);
			}
			else if (o is Enum)
			{
				StoreState(pw, iP);
				pw.WriteProperty(n + "_type", "Enum");
				// Assembly full name and type full name let OnRestore find the enum type again.
				pw.WriteProperty(n + "_enumAssembly", o.GetType().Assembly.FullName);
				pw.WriteProperty(n + "_enumType", o.GetType().FullName);
				pw.WritePropertyEnum(n + "_value", (Enum)o);
			}
		}

		private static void StoreState(IPropertyWriter pw, InPort iP)
		{
			pw.WritePropertyEnum(iP.Name + "_state", iP.ReadCopy.State);
		}
		
		public void OnRestore(IPropertyReader reader)
		{
			if (node == null)
				return; // Knoten ist bereits detached
			foreach (InPort port in ((IParent<INode, IPort>)node).GetChildrenByType<InPort>())
			{
				// Presence of <name>_value triggers a restore; connected ports are skipped even if
				// their entries exist.
				if (!port.IsConnected() && reader.ContainsProperty(port.Name + "_value"))
				{
					TryRestoreToken(reader, port);
				}
			}
		}

		private static void TryRestoreToken(IPropertyReader pr, InPort iP)
		{
			String n = iP.Name;

			// A partial set of keys leaves the port's token unchanged.
			if (!pr.ContainsProperty(n + "_state") ||
				!pr.ContainsProperty(n + "_type") ||
				!pr.ContainsProperty(n + "_value"))
			{ // vorhandene Daten unvollständig
				return;
			}

			// Wert auslesen
			TokenState tS = pr.ReadPropertyAsEnum<TokenState>(n + "_state", TokenState.Invalid);
			// The _type string selects the reader. Any name outside the cases below, including the
			// fallback "unknown", sets canRestore to false.
			string valueType = pr.ReadPropertyAsString(n + "_type", "unknown");
			object valueOut = null;
			bool canRestore = true;
			switch (valueType)
			{
				case "Int64":
					valueOut = pr.ReadPropertyAsInt64(n + "_value", 0);
					break;
				case "Int32":
					valueOut = pr.ReadPropertyAsInt32(n + "_value", 0);
					break;
				case "Int16":
					valueOut = pr.ReadPropertyAsInt16(n + "_value", 0);
					break;
				case "Byte":
					valueOut = pr.ReadPropertyAsByte(n + "_value", 0);
					break;
				case "Double":
					valueOut = pr.ReadPropertyAsDouble(n + "_value", 0);
					break;
				case "Single":
					valueOut = pr.ReadPropertyAsSingle(n + "_value", 0);
					break;
				case "Decimal":
					valueOut = pr.ReadPropertyAsDecimal(n + "_value", 0);
					break;
				case "Boolean":
					valueOut = pr.ReadPropertyAsBoolean(n + "_value", false);
					break;
				case "String":
					valueOut = pr.ReadPropertyAsString(n + "_value", "");
					break;
				case "Enum":
					if (!pr.ContainsProperty(n + "_enumAssembly") ||
						!pr.ContainsProperty(n + "_enumType"))
					{
						return;
					}

					string enumAssembly = pr.ReadPropertyAsString(n + "_enumAssembly", null);
					string enumType = pr.ReadPropertyAsString(n + "_enumType", null);
					if (enumAssembly != null && enumType != null)
					{
						Type eType = FindType(enumAssembly, enumType);
						if (eType != null)
						{
							// The enum's first declared value is the fallback passed to the
							// reader.
							valueOut = pr.ReadPropertyAsEnum(n + "_value", (Enum)Enum.GetValues(eType).GetValue(0), eType);
						}
						else
						{ // Der Enum-Typ ist nicht verfügbar
							canRestore = false;
						}
					}
					break;
				default:
					canRestore = false;
					break;
			}

			// The restored token keeps the stored state rather than being forced to Valid.
			if (canRestore)
				iP.UpdateToken(new Token(valueOut, tS));
		}

		private static Type FindType(string assemblyName, string typeName)
		{
			Assembly loadedAssembly = FindAssembly(assemblyName);
			return loadedAssembly == null ? null : loadedAssembly.GetType(typeName);
		}

		/// <summary>
		/// Only assemblies already loaded in the current AppDomain are searched; nothing is loaded,
		/// so an enum from an assembly not yet loaded is not restored.
		/// </summary>
		private static Assembly FindAssembly(string assemblyName)
		{
			AssemblyName testName = new AssemblyName(assemblyName);
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				AssemblyName loadedName = assembly.GetName();
				if (loadedName.Name.Equals(testName.Name) &&
					loadedName.Version.Major == testName.Version.Major &&
					loadedName.Version.Minor == testName.Version.Minor)
				{
					return assembly;
				}
			}
			return null;
		}

		public void AfterRestoring()
		{
		}

		public bool IsUsingStorage
		{
			// True, unlike the port extensions, because this extension writes and reads
			// properties.
			get { return true; }
		}

		#endregion IStorable-Member
	}
}
