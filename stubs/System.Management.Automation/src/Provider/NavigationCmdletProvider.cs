// Stands in for Windows PowerShell (System.Management.Automation.Provider): the provider base class
// and the content interfaces. The runner (CommandRunner) sets a provider's context and calls the
// overrides below.
using System;
using System.Collections;
using System.IO;

namespace System.Management.Automation.Provider
{
	public interface IContentReader : IDisposable
	{
		IList Read(long readCount);
		void Seek(long offset, SeekOrigin origin);
		void Close();
	}

	public interface IContentWriter : IDisposable
	{
		IList Write(IList content);
		void Seek(long offset, SeekOrigin origin);
		void Close();
	}

	public interface IContentCmdletProvider
	{
		IContentReader GetContentReader(string path);
		object GetContentReaderDynamicParameters(string path);
		IContentWriter GetContentWriter(string path);
		object GetContentWriterDynamicParameters(string path);
		void ClearContent(string path);
		object ClearContentDynamicParameters(string path);
	}

	/// <summary>
	/// A provider of a tree of items. Every item operation a provider does not override is not
	/// supported.
	/// </summary>
	public abstract class NavigationCmdletProvider
	{
		internal CommandRunner Runner;

		public ProviderInfo ProviderInfo { get; internal set; }
		public PSDriveInfo PSDriveInfo { get; internal set; }
		public object DynamicParameters { get; internal set; }

		public bool Stopping
		{
			get { return Runner.Stopping; }
		}

		/// <summary>
		/// The path and isContainer arguments are ignored in this stub; PowerShell attaches them to
		/// the written object as PSPath, PSIsContainer and related properties.
		/// </summary>
		public void WriteItemObject(object item, string path, bool isContainer)
		{
			Runner.Output.Add(item as PSObject ?? new PSObject(item));
		}

		public void WriteError(ErrorRecord errorRecord)
		{
			Runner.Errors.Add(errorRecord);
		}

		protected internal virtual ProviderInfo Start(ProviderInfo providerInfo)
		{
			return providerInfo;
		}

		protected internal virtual object NewDriveDynamicParameters()
		{
			return null;
		}

		protected internal virtual PSDriveInfo NewDrive(PSDriveInfo drive)
		{
			return drive;
		}

		protected internal virtual PSDriveInfo RemoveDrive(PSDriveInfo drive)
		{
			return drive;
		}

		/// <summary>
		/// Throws in this stub, where PowerShell's ItemCmdletProvider declares IsValidPath
		/// abstract, so a provider there must override it.
		/// </summary>
		protected internal virtual bool IsValidPath(string path)
		{
			throw new NotSupportedException();
		}

		protected internal virtual bool ItemExists(string path)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void GetItem(string path)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void SetItem(string path, object value)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void ClearItem(string path)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void InvokeDefaultAction(string path)
		{
			throw new NotSupportedException();
		}

		protected internal virtual bool HasChildItems(string path)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void GetChildItems(string path, bool recurse)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void GetChildNames(string path, ReturnContainers returnContainers)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void CopyItem(string path, string copyPath, bool recurse)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void MoveItem(string path, string destination)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void RenameItem(string path, string newName)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void NewItem(string path, string itemTypeName, object newItemValue)
		{
			throw new NotSupportedException();
		}

		protected internal virtual void RemoveItem(string path, bool recurse)
		{
			throw new NotSupportedException();
		}

		protected internal virtual bool IsItemContainer(string path)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Throws in this stub; PowerShell's NavigationCmdletProvider gives MakePath, GetParentPath
		/// and GetChildName default implementations that split and join paths at the backslash
		/// separator.
		/// </summary>
		protected internal virtual string MakePath(string parent, string child)
		{
			throw new NotSupportedException();
		}

		protected internal virtual string GetParentPath(string path, string root)
		{
			throw new NotSupportedException();
		}

		protected internal virtual string GetChildName(string path)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The path as seen from basePath: the part after basePath, or the path itself where it
		/// does not lie below basePath.
		/// </summary>
		protected internal virtual string NormalizeRelativePath(string path, string basePath)
		{
			if (!String.IsNullOrEmpty(basePath) && path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
				path = path.Substring(basePath.Length);
			return path.TrimStart('\\');
		}
	}
}
