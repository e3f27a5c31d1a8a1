// Stands in for Windows PowerShell's command processor (System.Management.Automation): carries out
// Get-ChildItem, Get-Item, New-Item, Remove-Item, Rename-Item, Invoke-Item, Get-Content,
// Set-Content, Set-Location and New-PSDrive against a provider's drive by calling the provider's
// overrides. A script is run line by line as such commands. No script language beyond that: an
// argument is a word, a quoted text, or a variable ($name, $name.Property).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation.Provider;
using System.Management.Automation.Runspaces;
using System.Reflection;

namespace System.Management.Automation
{
	internal class CommandRunner
	{
		private static readonly Dictionary<string, string> aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
			{ "gci", "Get-ChildItem" }, { "ls", "Get-ChildItem" }, { "dir", "Get-ChildItem" }, { "gi", "Get-Item" },
			{ "ni", "New-Item" }, { "ri", "Remove-Item" }, { "rm", "Remove-Item" }, { "del", "Remove-Item" },
			{ "rni", "Rename-Item" }, { "ren", "Rename-Item" }, { "ii", "Invoke-Item" }, { "gc", "Get-Content" },
			{ "cat", "Get-Content" }, { "type", "Get-Content" }, { "sc", "Set-Content" }, { "cd", "Set-Location" },
			{ "sl", "Set-Location" }, { "ndr", "New-PSDrive" } };
		private static readonly string[] commands = { "get-childitem", "get-item", "new-item", "remove-item", "rename-item",
			"invoke-item", "get-content", "set-content", "set-location", "new-psdrive" };
		private static readonly string[] switches = { "Recurse", "Force" };
		private static readonly char[] separators = { '\\', '/' };

		internal readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, PSDriveInfo> Drives = new Dictionary<string, PSDriveInfo>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, ProviderInfo> providers = new Dictionary<string, ProviderInfo>(StringComparer.OrdinalIgnoreCase);
		internal List<PSObject> Output = new List<PSObject>();
		internal List<ErrorRecord> Errors = new List<ErrorRecord>();
		internal volatile bool Stopping;

		/// <summary>
		/// The current location, drive-qualified ("Drive:\a\b"); null until Set-Location.
		/// </summary>
		private string location;

		private class Args
		{
			public readonly List<object> Positional = new List<object>();
			public readonly Dictionary<string, object> Named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

			public object Get(string name, int position)
			{
				object value;
				if (Named.TryGetValue(name, out value)) return value;
				return position >= 0 && position < Positional.Count ? Positional[position] : null;
			}

			public string Text(string name, int position)
			{
				object value = Get(name, position);
				return value == null ? null : value.ToString();
			}
		}

		internal void Open(RunspaceConfiguration configuration)
		{
			foreach (ProviderConfigurationEntry entry in configuration.Providers)
				providers[entry.Name] = CreateProvider(entry.ImplementingType, null).Start(new ProviderInfo(entry.Name, entry.ImplementingType));
		}

		internal void Begin()
		{
			Output = new List<PSObject>();
			Errors = new List<ErrorRecord>();
			Stopping = false;
		}

		internal void RunScript(string script)
		{
			foreach (string line in script.Split('\n'))
			{
				if (Stopping) return;
				RunLine(line.Trim());
			}
		}

		/// <summary>
		/// A command name that is a file is run as a script file.
		/// </summary>
		internal void RunCommand(string command)
		{
			if (File.Exists(command)) RunScript(File.ReadAllText(command));
			else RunLine(command.Trim());
		}

		private void RunLine(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) return;
			try
			{
				List<string> words = new List<string>();
				List<bool> quoted = new List<bool>();
				for (int i = 0; i < line.Length; )
				{
					if (Char.IsWhiteSpace(line[i])) { i++; continue; }
					bool isQuoted = line[i] == '"' || line[i] == '\'';
					int end = isQuoted ? line.IndexOf(line[i], i + 1) : i;
					if (end < 0) end = line.Length;
					while (!isQuoted && end < line.Length && !Char.IsWhiteSpace(line[end])) end++;
					words.Add(isQuoted ? line.Substring(i + 1, end - i - 1) : line.Substring(i, end - i));
					quoted.Add(isQuoted);
					i = isQuoted ? end + 1 : end;
				}
				// The script runs with this runner's variables and location, as if dot-sourced;
				// PowerShell gives a script that is called by name its own scope.
				if (!quoted[0] && words[0].EndsWith(".ps1", StringComparison.OrdinalIgnoreCase) && File.Exists(words[0]))
				{
					RunScript(File.ReadAllText(words[0]));
					return;
				}

				Args args = new Args();
				for (int k = 1; k < words.Count; k++)
				{
					// Parameter names must be written in full here, while PowerShell accepts any
					// unambiguous prefix such as -Rec. Only Recurse and Force are switches, so any
					// other dash word, -WhatIf for one, takes the next word as its value.
					if (!quoted[k] && words[k].Length > 1 && words[k][0] == '-' && Char.IsLetter(words[k][1]))
					{
						string name = words[k].Substring(1).TrimEnd(':');
						if (Array.Exists(switches, s => s.Equals(name, StringComparison.OrdinalIgnoreCase))) args.Named[name] = true;
						else if (k + 1 < words.Count) { k++; args.Named[name] = Value(words[k], quoted[k]); }
						else throw new ArgumentException("Missing an argument for parameter '" + name + "'.");
					}
					else args.Positional.Add(Value(words[k], quoted[k]));
				}

				string command;
				if (!aliases.TryGetValue(words[0], out command)) command = words[0];
				Run(command.ToLowerInvariant(), args);
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Errors.Add(new ErrorRecord(e, e.GetType().Name, ErrorCategory.NotSpecified, line));
			}
		}

		private object Value(string word, bool quoted)
		{
			// Quoted text is taken literally: unlike PowerShell, a double-quoted string here does
			// not expand $variables.
			if (quoted || !word.StartsWith("$")) return word;
			string[] names = word.Substring(1).Split('.');
			object value;
			Variables.TryGetValue(names[0], out value);
			for (int i = 1; i < names.Length && value != null; i++)
				value = value.GetType().GetProperty(names[i]).GetValue(value, null);
			return value;
		}

		private void Run(string command, Args args)
		{
			// An unknown command becomes an ArgumentException here, where PowerShell raises
			// CommandNotFoundException.
			if (Array.IndexOf(commands, command) < 0)
				throw new ArgumentException("The term '" + command + "' is not recognized as the name of a command or script file.");
			if (command == "new-psdrive")
			{
				NewDrive(args);
				return;
			}

			NavigationCmdletProvider provider;
			string path = Resolve(args.Text("Path", 0) ?? ".", out provider);
			if (command != "new-item" && command != "set-content" && !provider.ItemExists(path))
			{
				Errors.Add(new ErrorRecord(new ArgumentException("Cannot find path '" + path + "' because it does not exist."),
					"PathNotFound", ErrorCategory.ObjectNotFound, path));
				return;
			}

			switch (command)
			{
				case "get-childitem":
					provider.GetChildItems(path, args.Get("Recurse", -1) != null);
					break;
				case "get-item":
					provider.GetItem(path);
					break;
				case "new-item":
					// -Name is not read, so the item is made at the path alone, where New-Item
					// would join -Name to -Path.
					provider.NewItem(path, args.Text("ItemType", -1) ?? args.Text("Type", -1), args.Get("Value", -1));
					break;
				case "remove-item":
					provider.RemoveItem(path, args.Get("Recurse", -1) != null);
					break;
				case "rename-item":
					provider.RenameItem(path, args.Text("NewName", 1));
					break;
				case "invoke-item":
					provider.InvokeDefaultAction(path);
					break;
				case "get-content":
					IContentReader reader = Content(provider).GetContentReader(path);
					try
					{
						IList items;
						while ((items = reader.Read(1)) != null && items.Count > 0)
							foreach (object item in items) Output.Add(item as PSObject ?? new PSObject(item));
					}
					finally { reader.Close(); }
					break;
				case "set-content":
					IContentWriter writer = Content(provider).GetContentWriter(path);
					try { writer.Write(new ArrayList { args.Get("Value", 1) }); }
					finally { writer.Close(); }
					break;
				case "set-location":
					if (!provider.IsItemContainer(path)) throw new ArgumentException("'" + path + "' is not a container.");
					location = path;
					// $PWD holds the path as a string here; in PowerShell it is a PathInfo object.
					Variables["PWD"] = path;
					break;
			}
		}

		private static IContentCmdletProvider Content(NavigationCmdletProvider provider)
		{
			IContentCmdletProvider content = provider as IContentCmdletProvider;
			if (content == null) throw new NotSupportedException("The provider '" + provider.ProviderInfo.Name + "' has no content.");
			return content;
		}

		/// <summary>
		/// Makes a path drive-qualified ("Drive:\a\b"), relative paths against the current location,
		/// and gives a provider set up for that drive.
		/// </summary>
		private string Resolve(string path, out NavigationCmdletProvider provider)
		{
			string drive;
			List<string> parts = new List<string>();
			int colon = path.IndexOf(':');
			if (colon > 0)
			{
				drive = path.Substring(0, colon);
				path = path.Substring(colon + 1);
			}
			else
			{
				// PowerShell always has a current location from the start of a session; here a
				// relative path fails until Set-Location has run.
				if (location == null) throw new InvalidOperationException("There is no current location: name a drive, as in 'Drive:\\'.");
				drive = location.Substring(0, location.IndexOf(':'));
				if (path.IndexOfAny(separators) != 0) parts.AddRange(location.Substring(drive.Length + 1).Split(separators, StringSplitOptions.RemoveEmptyEntries));
			}
			foreach (string part in path.Split(separators, StringSplitOptions.RemoveEmptyEntries))
			{
				if (part == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); }
				else if (part != ".") parts.Add(part);
			}

			PSDriveInfo info;
			if (!Drives.TryGetValue(drive, out info)) throw new ArgumentException("A drive with the name '" + drive + "' does not exist.");
			provider = CreateProvider(info.Provider.ImplementingType, info);
			return info.Name + ":\\" + String.Join("\\", parts.ToArray());
		}

		private NavigationCmdletProvider CreateProvider(Type type, PSDriveInfo drive)
		{
			NavigationCmdletProvider provider = (NavigationCmdletProvider)Activator.CreateInstance(type);
			provider.Runner = this;
			provider.PSDriveInfo = drive;
			provider.ProviderInfo = drive != null ? drive.Provider : null;
			return provider;
		}

		/// <summary>
		/// New-PSDrive [-Name] name [-PSProvider] provider [-Root] root, and the provider's dynamic
		/// parameters by name.
		/// </summary>
		private void NewDrive(Args args)
		{
			string name = args.Text("Name", 0), providerName = args.Text("PSProvider", 1);
			ProviderInfo info;
			if (name == null || providerName == null || !providers.TryGetValue(providerName, out info))
				throw new ArgumentException("Cannot find a provider with the name '" + providerName + "'.");

			NavigationCmdletProvider provider = CreateProvider(info.ImplementingType, null);
			provider.ProviderInfo = info;
			object parameters = provider.NewDriveDynamicParameters();
			if (parameters != null)
			{
				foreach (PropertyInfo property in parameters.GetType().GetProperties())
				{
					object value = args.Get(property.Name, -1);
					ParameterAttribute attribute = (ParameterAttribute)Attribute.GetCustomAttribute(property, typeof(ParameterAttribute));
					if (value == null && attribute != null && attribute.Mandatory)
						throw new ArgumentException("The mandatory parameter '" + property.Name + "' is missing.");
					if (value != null && !property.PropertyType.IsInstanceOfType(value))
						value = Convert.ChangeType(value, property.PropertyType);
					property.SetValue(parameters, value, null);
				}
			}
			provider.DynamicParameters = parameters;

			PSDriveInfo drive = provider.NewDrive(new PSDriveInfo(name, info, args.Text("Root", 2)));
			if (drive != null)
			{
				Drives[drive.Name] = drive;
				Output.Add(new PSObject(drive));
			}
		}
	}
}
