// Stands in for Windows PowerShell (System.Management.Automation.Runspaces): the configuration of
// a runspace, that is the providers it starts and the type and format files it names.
using System;
using System.Collections.ObjectModel;
using System.Reflection;

namespace System.Management.Automation.Runspaces
{
	public abstract class RunspaceConfiguration
	{
		protected RunspaceConfiguration()
		{
			Providers = new RunspaceConfigurationEntryCollection<ProviderConfigurationEntry>();
			Types = new RunspaceConfigurationEntryCollection<TypeConfigurationEntry>();
			Formats = new RunspaceConfigurationEntryCollection<FormatConfigurationEntry>();
		}

		public abstract string ShellId { get; }

		public RunspaceConfigurationEntryCollection<ProviderConfigurationEntry> Providers { get; private set; }

		/// <summary>
		/// Type and format files are named only; this runner formats no output by them.
		/// </summary>
		public RunspaceConfigurationEntryCollection<TypeConfigurationEntry> Types { get; private set; }
		public RunspaceConfigurationEntryCollection<FormatConfigurationEntry> Formats { get; private set; }

		/// <summary>
		/// Creates the configuration that the assembly names by its RunspaceConfigurationType attribute.
		/// </summary>
		public static RunspaceConfiguration Create(string assemblyName)
		{
			Assembly assembly = Assembly.Load(assemblyName);
			foreach (RunspaceConfigurationTypeAttribute a in assembly.GetCustomAttributes(typeof(RunspaceConfigurationTypeAttribute), false))
				return (RunspaceConfiguration)Activator.CreateInstance(assembly.GetType(a.RunspaceConfigurationType, true));
			throw new ArgumentException("The assembly '" + assemblyName + "' names no runspace configuration.");
		}
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class RunspaceConfigurationTypeAttribute : Attribute
	{
		public RunspaceConfigurationTypeAttribute(string runspaceConfigurationType)
		{
			RunspaceConfigurationType = runspaceConfigurationType;
		}

		public string RunspaceConfigurationType { get; private set; }
	}

	public class RunspaceConfigurationEntryCollection<T> : Collection<T>
	{
		/// <summary>
		/// Adds the entry at once in this stub; in PowerShell, appended entries stay pending until
		/// Update is called on the collection.
		/// </summary>
		public void Append(T item)
		{
			Add(item);
		}
	}

	public class ProviderConfigurationEntry
	{
		public ProviderConfigurationEntry(string name, Type implementingType, string helpFileName)
		{
			Name = name;
			ImplementingType = implementingType;
			HelpFileName = helpFileName;
		}

		public string Name { get; private set; }
		public Type ImplementingType { get; private set; }
		public string HelpFileName { get; private set; }
	}

	public class TypeConfigurationEntry
	{
		public TypeConfigurationEntry(string name, string fileName)
		{
			Name = name;
			FileName = fileName;
		}

		public string Name { get; private set; }
		public string FileName { get; private set; }
	}

	public class FormatConfigurationEntry
	{
		public FormatConfigurationEntry(string name, string fileName)
		{
			Name = name;
			FileName = fileName;
		}

		public string Name { get; private set; }
		public string FileName { get; private set; }
	}
}
