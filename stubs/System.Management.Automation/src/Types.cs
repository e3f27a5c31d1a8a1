// Stands in for Windows PowerShell (System.Management.Automation): the attributes, enums, error
// record and object wrapper that SoltaNor.Shell's providers use.
using System;

namespace System.Management.Automation
{
	[Flags]
	public enum ProviderCapabilities
	{
		None = 0
	}

	public enum ReturnContainers
	{
		ReturnMatchingContainers,
		ReturnAllContainers
	}

	public enum ErrorCategory
	{
		NotSpecified,
		InvalidArgument,
		InvalidOperation,
		ObjectNotFound
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CmdletProviderAttribute : Attribute
	{
		public CmdletProviderAttribute(string providerName, ProviderCapabilities providerCapabilities)
		{
			ProviderName = providerName;
			ProviderCapabilities = providerCapabilities;
		}

		public string ProviderName { get; private set; }
		public ProviderCapabilities ProviderCapabilities { get; private set; }
	}

	/// <summary>
	/// Marks a property of a dynamic parameter object; a mandatory one must be given on the command line.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class ParameterAttribute : Attribute
	{
		public bool Mandatory { get; set; }
	}

	public class ErrorRecord
	{
		public ErrorRecord(Exception exception, string errorId, ErrorCategory errorCategory, object targetObject)
		{
			Exception = exception;
			FullyQualifiedErrorId = errorId;
			Category = errorCategory;
			TargetObject = targetObject;
		}

		public Exception Exception { get; private set; }
		public string FullyQualifiedErrorId { get; private set; }
		public ErrorCategory Category { get; private set; }
		public object TargetObject { get; private set; }

		public override string ToString()
		{
			return Exception.Message;
		}
	}

	/// <summary>
	/// Wraps an object written to the pipeline.
	/// </summary>
	public class PSObject
	{
		public PSObject(object obj)
		{
			BaseObject = obj;
		}

		public object BaseObject { get; private set; }

		public override string ToString()
		{
			return BaseObject == null ? "" : BaseObject.ToString();
		}
	}

	/// <summary>
	/// A provider as the runspace started it.
	/// </summary>
	public class ProviderInfo
	{
		internal ProviderInfo(string name, Type implementingType)
		{
			Name = name;
			ImplementingType = implementingType;
		}

		protected ProviderInfo(ProviderInfo providerInfo) : this(providerInfo.Name, providerInfo.ImplementingType) { }

		public string Name { get; private set; }
		public Type ImplementingType { get; private set; }
	}

	/// <summary>
	/// A drive: a name, the provider that serves it and the provider's root.
	/// </summary>
	public class PSDriveInfo
	{
		internal PSDriveInfo(string name, ProviderInfo provider, string root)
		{
			Name = name;
			Provider = provider;
			Root = root;
		}

		protected PSDriveInfo(PSDriveInfo driveInfo) : this(driveInfo.Name, driveInfo.Provider, driveInfo.Root) { }

		public string Name { get; private set; }
		public ProviderInfo Provider { get; private set; }
		public string Root { get; private set; }

		public override string ToString()
		{
			return Name;
		}
	}
}
