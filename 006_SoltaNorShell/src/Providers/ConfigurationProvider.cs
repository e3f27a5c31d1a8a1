/*
 * Exposes a fixed set of nine properties of an IConfiguration object as leaf items of a flat
 * PowerShell drive, with the drive root as the only container. Each drive carries its own
 * configuration, passed through the mandatory dynamic parameter that NewDrive checks and stores in
 * a ConfigurationDriveInfo. Item and content operations parse the path with ShellPath and use only
 * the first path part as the entry name. They then wrap that name in a fresh ConfigurationEntry,
 * which reads and writes the property by reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Provider;


namespace SoltaNor.Shell.Providers
{
	/// <summary>
	/// Stellt einen Provider zum Zugriff auf die Konfiguration der Shell dar.
	/// </summary>
	[CmdletProvider("DNConfiguration", ProviderCapabilities.None)]
	public class ConfigurationProvider : NavigationCmdletProvider, IContentCmdletProvider
	{
		#region ConfigurationProviderInfo

		internal class ConfigurationProviderInfo : ProviderInfo
		{
			public ConfigurationProviderInfo(ProviderInfo providerInfo) : base(providerInfo) { }
		}

		#endregion

		#region ConfigurationDriveInfo

		/// <summary>
		/// Holds the configuration that Cfg reads, so item operations only work on drives that
		/// NewDrive has created.
		/// </summary>
		internal class ConfigurationDriveInfo : PSDriveInfo
		{
			public SoltaNor.Core.IConfiguration Configuration { get; private set; }


			public ConfigurationDriveInfo(PSDriveInfo driveInfo, SoltaNor.Core.IConfiguration configuration) 
				: base(driveInfo)
			{
				Configuration = configuration;
			}
		}

		#endregion


		#region NewDriveParameters

		/// <summary>
		/// Returned by NewDriveDynamicParameters; PowerShell fills Configuration before NewDrive
		/// reads it back through DynamicParameters.
		/// </summary>
		internal class NewDriveParameters
		{
			[Parameter(Mandatory = true)]
			public SoltaNor.Core.IConfiguration Configuration { get; set; }
		}

		#endregion

		#region ConfigurationReader

		/// <summary>
		/// Presents the entry's value as content holding exactly one item; notRead is true while
		/// the reader is positioned before that item.
		/// </summary>
		internal class ConfigurationReader : IContentReader
		{
			private bool disposed;
			private readonly ConfigurationEntry entry;
			private bool notRead;


			public ConfigurationReader(ConfigurationEntry entry)
			{
				this.entry = entry;

				notRead = true;
			}


			public void  Dispose()
			{
 				if (disposed) return;
				disposed = true;

				GC.SuppressFinalize(this);
			}


			/// <summary>
			/// readCount is ignored. The first call returns a one-element list and later calls
			/// return null, which tells the caller there is no more content.
			/// </summary>
			public IList Read(long readCount)
			{
				if (disposed) throw new ObjectDisposedException(GetType().Name);
				if (!notRead) return null;

				notRead = false;

				ArrayList list = new ArrayList();

				list.Add(new PSObject(entry.Value));
				
				return list;
			}

			/// <summary>
			/// Only moves across the single item are allowed. Begin with 0 rewinds, and Current
			/// with +1 or -1 steps over or back. For example, Seek(-1, Current) after a Read makes
			/// the next Read return the value again. Any other combination, such as Begin with 1,
			/// throws ArgumentException.
			/// </summary>
			public void Seek(long offset, SeekOrigin origin)
			{
				if (disposed) throw new ObjectDisposedException(GetType().Name);

				if (origin == SeekOrigin.Begin && offset == 0) {
					notRead = true;
				} 
				else if (origin == SeekOrigin.Current) {
					if (notRead && offset ==  1) notRead = false;
					else if (!notRead && offset == -1) notRead = true;
					else throw new ArgumentException();
				}
				else throw new ArgumentException();
			}

			public void Close()
			{
				if (disposed) throw new ObjectDisposedException(GetType().Name);

				Dispose(); 
			}
		}

		#endregion

		#region ConfigurationWriter

		internal class ConfigurationWriter : IContentWriter
		{
			private bool disposed;
			private readonly ConfigurationEntry entry;


			public ConfigurationWriter(ConfigurationEntry entry)
			{
				this.entry = entry;
			}


			public void  Dispose()
			{
 				if (disposed) return;
				disposed = true;

				GC.SuppressFinalize(this);
			}


			/// <summary>
			/// The writability check runs before content is looked at, so read-only entries throw
			/// even for empty input. Only the last element is stored: writing {1, 2, 3} sets the
			/// entry to 3 and returns a list holding 3. A PSObject is unwrapped so the property
			/// gets the underlying value.
			/// </summary>
			public IList Write(IList content)
			{
				if (disposed) throw new ObjectDisposedException(GetType().Name);

				if (!entry.IsWriteable) throw new NotSupportedException();

				if (content.Count < 1) return new ArrayList();

				object result = content[content.Count - 1];

				if (result is PSObject) entry.Value = ((PSObject)result).BaseObject;
				else entry.Value = result;

				ArrayList list = new ArrayList();
		
				list.Add(result);

				return list;
			}

			/// <summary>
			/// The writer has no position, so seeking only checks for disposal.
			/// </summary>
			public void Seek(long offset, System.IO.SeekOrigin origin)
			{
				if (disposed) throw new ObjectDisposedException(GetType().Name);
			}

			public void Close()
			{
				if (disposed) throw new ObjectDisposedException(GetType().Name);
				
				Dispose(); 
			}
		}

		#endregion


		private const string PATH_SEPARATOR = "\\";


		/// <summary>
		/// These names must match public properties of the configuration's runtime type, because
		/// ConfigurationEntry looks them up by name.
		/// </summary>
		private static readonly List<string> entryNames;


		static ConfigurationProvider()
		{
			entryNames = new List<string>();

			entryNames.AddRange(new [] { 
				"SystemPath",
				"WorkspacePath",
				"SettingsPath",
				"SystemNodeLibraryPath",
				"HelpPath",
				"SubGraphLibraryPath",
				"ProjectsPath",
				"ScriptsPath", 
				"HasWorkspace" });
		}


		private ConfigurationProviderInfo ProvInfo
		{
			get { return (ConfigurationProviderInfo)ProviderInfo; }
		}

		private ConfigurationDriveInfo ConfDrive
		{
			get { return (ConfigurationDriveInfo)PSDriveInfo; }
		}


		private SoltaNor.Core.IConfiguration Cfg
		{
			get { return ConfDrive.Configuration; }
		}


		#region CmdletProvider Members

		protected override ProviderInfo Start(ProviderInfo providerInfo)
		{
			return new ConfigurationProviderInfo(providerInfo);
		}

		#endregion

		#region DriveCmdletProvider Members

		protected override object NewDriveDynamicParameters()
		{
			return new NewDriveParameters();
		}

		/// <summary>
		/// Checks run in order: the drive, the dynamic parameters, the configuration, then the
		/// root. The first failure writes an error record and returns null instead of a drive.
		/// </summary>
		protected override PSDriveInfo NewDrive(PSDriveInfo drive)
		{
			if (drive == null) {
				WriteError(new ErrorRecord(new ArgumentNullException("drive"), "NullDrive", 
					ErrorCategory.InvalidArgument, null));

				return null;
			}

			NewDriveParameters dyn = DynamicParameters as NewDriveParameters;

			if (dyn == null) {
				WriteError(new ErrorRecord(new InvalidOperationException("Die dynamischen Parameter wurden nicht übergeben."),
					"NoDynamicParameters", ErrorCategory.InvalidOperation, null));

				return null;
			}

			if (dyn.Configuration == null) {
				WriteError(new ErrorRecord(new NullReferenceException("Die übergebene Konfiguration ist null."), 
					"NoConfiguration", ErrorCategory.InvalidArgument, null));

				return null;
			}

			if (String.IsNullOrEmpty(drive.Root)) {
				WriteError(new ErrorRecord(new NullReferenceException("Die übergebene Wurzel ist null oder leer."), 
					"NoRoot", ErrorCategory.InvalidArgument, null));

				return null;
			}

			return new ConfigurationDriveInfo(drive, dyn.Configuration);
		}

		protected override PSDriveInfo RemoveDrive(PSDriveInfo drive)
		{
			return drive;
		}

		#endregion

		#region ItemCmdletProvider Members

		/// <summary>
		/// Beyond ShellPath's own check, any drive qualifier must name the current drive and any
		/// provider qualifier must be DNConfiguration.
		/// </summary>
		protected override bool IsValidPath(string path)
		{
			if (path == null) return false;

			ShellPath sp = new ShellPath(path);

			return sp.IsValid(true, false, 1) &&
					(!sp.IsDriveQualified || sp.Drive.Equals(PSDriveInfo.Name)) &&
					(!sp.IsProviderQualified || sp.Provider.Equals("DNConfiguration"));
		}

		/// <summary>
		/// The root, with an empty provider path, exists; otherwise only the first path part is
		/// compared with the known names.
		/// </summary>
		protected override bool ItemExists(string path)
		{
			ShellPath sp = new ShellPath(path);

			return sp.ProviderPath == "" || entryNames.Contains(sp.ProviderPathParts[0]);
		}


		/// <summary>
		/// A drive-qualified root yields the drive info itself as a container. A known name yields
		/// a new ConfigurationEntry, and an unknown name writes nothing.
		/// </summary>
		protected override void GetItem(string path)
		{
			ShellPath sp = new ShellPath(path);

			if (sp.IsDriveQualified && sp.ProviderPath == "") {
				WriteItemObject(PSDriveInfo, path, true);

				return;
			}

			string name = sp.ProviderPathParts[0];

			if (entryNames.Contains(name)) {
				WriteItemObject(new ConfigurationEntry(Cfg, name), path, false);
			}
		}

		protected override void ClearItem(string path)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A ConfigurationEntry passed as the value is replaced by its Value, so one item can be
		/// assigned to another. Unknown names are ignored without an error. For a read-only entry,
		/// an error record is written with the current value as its target.
		/// </summary>
		protected override void SetItem(string path, object value)
		{
			ShellPath sp = new ShellPath(path);

			if (sp.IsDriveQualified && sp.ProviderPath == "") {
				throw new NotSupportedException();
			}
			
			string name = sp.ProviderPathParts[0];

			if (!entryNames.Contains(name)) return;

			ConfigurationEntry entry = new ConfigurationEntry(this.Cfg, name);

			if (entry.IsWriteable) {
				if (value is ConfigurationEntry) value = ((ConfigurationEntry)value).Value;

				entry.Value = value;
			}
			else WriteError(new ErrorRecord(new NotSupportedException("Dieser Eintrag kann nicht geschrieben werden."), 
				"ReadOnlyEntry", ErrorCategory.InvalidOperation, entry.Value));
		}

		/// <summary>
		/// Only the root has children; recurse has no effect because every entry is a leaf.
		/// </summary>
		protected override void GetChildItems(string path, bool recurse)
		{
			ShellPath sp = new ShellPath(path);

			if (sp.ProviderPath != "") {
				return;
			}

			foreach (string name in entryNames)  WriteItemObject(new ConfigurationEntry(Cfg, name), path, false);
		}

		protected override void GetChildNames(string path, ReturnContainers returnContainers)
		{
			ShellPath sp = new ShellPath(path);

			if (sp.ProviderPath != "") {
				return;
			}

			// Each name is paired with a drive-qualified path of the form drive:name.
			foreach (string name in entryNames) WriteItemObject(name, PSDriveInfo.Name + ":" + name, false);
		}

		protected override void CopyItem(string path, string copyPath, bool recurse)
		{
			throw new NotSupportedException();
		}

		protected override void InvokeDefaultAction(string path)
		{
			throw new NotSupportedException();
		}

		protected override void RenameItem(string path, string newName)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region NavigationCmdletProvider Members

		protected override bool IsItemContainer(string path)
		{
			return new ShellPath(path).ProviderPath == "";
		}

		/// <summary>
		/// Returns an empty string when Level is zero or below, and otherwise the part at index
		/// Level - 1.
		/// </summary>
		protected override string GetChildName(string path)
		{
			ShellPath sp = new ShellPath(path);

			if (sp.Level <= 0) return "";

			return sp.ProviderPathParts[sp.Level - 1];
		}

		/// <summary>
		/// The root's parent is the given root or, if that is null, the drive name followed by a
		/// colon and a backslash. Other paths are rebuilt by BuildPath with one level fewer,
		/// clamped at zero.
		/// </summary>
		protected override string GetParentPath(string path, string root)
		{
			ShellPath sp = new ShellPath(path);

			if (sp.ProviderPath == "") {
				return root != null ? root : PSDriveInfo.Name + ":" + PATH_SEPARATOR;
			}
			else {		
				return sp.BuildPath(root, Math.Max(0, sp.Level - 1));
			}
		}

		/// <summary>
		/// Backslashes are trimmed on both sides of the join so exactly one separator remains. For
		/// example, parent "Conf:\" and child "\HelpPath" become "Conf:" and "HelpPath", giving
		/// "Conf:\HelpPath".
		/// </summary>
		protected override string MakePath(string parent, string child)
		{
			child = child.TrimStart(new char[] { '\\' });
			parent = parent.TrimEnd(new char[] { '\\' });

			return parent + '\\' + child;
		}

		protected override void MoveItem(string path, string destination)
		{
			throw new NotSupportedException();
		}

		protected override void NewItem(string path, string itemTypeName, object newItemValue)
		{
			throw new NotSupportedException();
		}

		protected override void RemoveItem(string path, bool recurse)
		{
			throw new NotSupportedException();
		}

		protected override string NormalizeRelativePath(string path, string basePath)
		{
			return base.NormalizeRelativePath(path, basePath);
		}

		#endregion

		#region IContentCmdletProvider Members

		/// <summary>
		/// The root throws NotSupportedException and an unknown name throws ArgumentException. Each
		/// reader gets its own entry, so reading state is never shared between readers.
		/// </summary>
		public IContentReader GetContentReader(string path)
		{
			ShellPath sp = new ShellPath(path);
			
			if (sp.IsDriveQualified && sp.ProviderPath == "") {
				throw new NotSupportedException();
			}

			string name = sp.ProviderPathParts[0];

			if (!entryNames.Contains(name))  {
				throw new ArgumentException();
			}

			return new ConfigurationReader(new ConfigurationEntry(Cfg, name));
		}

		public object GetContentReaderDynamicParameters(string path)
		{
			return null;
		}

		/// <summary>
		/// Follows the same path rules as GetContentReader, but returns a writer that stores values
		/// into the named property.
		/// </summary>
		public IContentWriter GetContentWriter(string path)
		{
			ShellPath sp = new ShellPath(path);
			
			if (sp.IsDriveQualified && sp.ProviderPath == "") {
				throw new NotSupportedException();
			}

			string name = sp.ProviderPathParts[0];

			if (!entryNames.Contains(name))  {
				throw new ArgumentException();
			}

			return new ConfigurationWriter(new ConfigurationEntry(Cfg, name));
		}

		public object GetContentWriterDynamicParameters(string path)
		{
			return null;
		}

		public void ClearContent(string path) { }

		public object ClearContentDynamicParameters(string path)
		{
			return null;
		}

		#endregion
	}
}
