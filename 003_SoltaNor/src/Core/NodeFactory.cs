/*
 * Finds node types by loading assemblies and keeps them in a registry, then creates node instances
 * from a type name or a Type. RegisterAllAvailableNodes first fills the assembly map, which is
 * keyed by simple assembly name, from configured directories, extra directories and extra files.
 * It then runs each library's initializer, which may call back into RegisterNode, and registers
 * every public non-abstract INode type. The registry is a list of wrappers with no duplicate Type.
 * The nested XmlRegistry saves it as assembly/class pairs and feeds those pairs back through
 * RegisterNode(string, string) on read. A static ticket table, shared by all instances, hands a
 * custom factory from one caller to a later one that takes it out exactly once.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Reflection;
using System.Collections.Generic;
using SoltaNor.Core.Nodes;
using SoltaNor.Persistence;
using SoltaNor.Properties;

namespace SoltaNor.Core {
	public class NodeFactory {
		/// <summary>
		/// Incremented on every registration and never reset, so tickets are unique per process;
		/// the format pads to five digits, so the first ticket ends in 00001.
		/// </summary>
		static int factoryTicketCounter;
		/// <summary>
		/// Shared by all factory instances; an entry lives from RegisterCustomFactory until
		/// UseCustomFactory removes it.
		/// </summary>
		static readonly Dictionary<string, ICustomNodeFactory> customFactories = new Dictionary<string, ICustomNodeFactory>();

		readonly IRuntime runtime;
		/// <summary>
		/// Wrappers in registration order; RegisterNode keeps at most one wrapper per Type.
		/// </summary>
		readonly List<NodeTypeWrapper> list = new List<NodeTypeWrapper>();
		/// <summary>
		/// Keyed by simple assembly name; the first assembly with a given name stays, and later
		/// ones with that name are only logged as collisions.
		/// </summary>
		readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();

		/// <summary>
		/// The third call in a process, for example, stores the factory under and returns
		/// "FactoryTicket_00003".
		/// </summary>
		public static string RegisterCustomFactory(ICustomNodeFactory factory) {
			factoryTicketCounter++;
			String ticket = String.Format("FactoryTicket_{0:00000}", factoryTicketCounter);
			customFactories.Add(ticket, factory);
			return ticket;
		}

		/// <summary>
		/// One-shot lookup: the entry is removed on success, so a second call with the same ticket,
		/// or an unknown ticket, returns null.
		/// </summary>
		public static ICustomNodeFactory UseCustomFactory(string ticket) {
			if (!customFactories.ContainsKey(ticket)) {
				return null;
			}
			ICustomNodeFactory factory = customFactories[ticket];
			customFactories.Remove(ticket);
			return factory;
		}

		public NodeFactory(IRuntime runtime) {
			this.runtime = runtime;
		}

		/// <summary>
		/// Full type names in registration order; these are the IDs LoadNode(string) matches
		/// against.
		/// </summary>
		public string[] NodeIDs {
			get {
				string[] ids = new string[list.Count];
				for (int i = 0; i < list.Count; i++) {
					ids[i] = list[i].Type.FullName;
				}
				return ids;
			}
		}

		public NodeTypeWrapper[] NodeTypeWrappers {
			get {
				return list.ToArray();
			}
		}

		/// <summary>
		/// Distinct Group values in order of first appearance; unlike NodeIDsByGroup, a null group
		/// is kept as null here.
		/// </summary>
		public string[] GroupNames {
			get {
				List<string> groups = new List<string>();
				foreach (NodeTypeWrapper ntw in list) {
					if (!groups.Contains(ntw.Group)) {
						groups.Add(ntw.Group);
					}
				}
				string[] result = new string[groups.Count];
				groups.CopyTo(result);
				return result;
			}
		}

		/// <summary>
		/// Built fresh on each call. A null group is filed under "Standard", together with types
		/// whose wrapper defaulted to that group.
		/// </summary>
		public IDictionary<string, List<Type>> NodeIDsByGroup {
			get {
				Dictionary<string, List<Type>> byGroup = new Dictionary<string, List<Type>>();
				foreach (NodeTypeWrapper ntw in list) {
					String group = ntw.Group ?? "Standard";
					if (!byGroup.ContainsKey(group)) {
						byGroup.Add(group, new List<Type>());
					}
					byGroup[group].Add(ntw.Type);
				}
				foreach (KeyValuePair<string, List<Type>> entry in byGroup) {
					// Types without a NodeInfoAttribute sort before those with one; two such
					// attributes are ordered by NodeInfoAttribute.CompareTo.
					entry.Value.Sort(delegate(Type t1, Type t2) {
						NodeInfoAttribute info1 = NodeInfoAttribute.FromNode(t1);
						NodeInfoAttribute info2 = NodeInfoAttribute.FromNode(t2);
						if (info1 == null && info2 != null) {
							return -1;
						}
						if (info1 != null && info2 == null) {
							return 1;
						}
						if (info1 == null && info2 == null) {
							return 0;
						}
						return info1.CompareTo(info2);
					});
				}
				return byGroup;
			}
		}

		/// <summary>
		/// The core assembly is added with Dictionary.Add before anything else, so a second call on
		/// the same instance throws and this runs once per instance; addPaths and addLibs must be
		/// non-null for the foreach loops.
		/// </summary>
		public void RegisterAllAvailableNodes(string[] addPaths, string[] addLibs, bool sysLibs, bool userLibs) {
			CoreTrace.Verbose(102, "Knotensuche beginnt.");
			// Seeding the map with the core assembly makes its node types register and makes a
			// library with the same simple name count as a collision.
			Assembly coreAssembly = typeof(IRuntime).Assembly;
			assemblies.Add(coreAssembly.GetName().Name, coreAssembly);

			List<DirectoryInfo> dirs = new List<DirectoryInfo>();
			// Each configured directory is used only when its flag is set and its path is
			// non-null; a directory that doesn't exist is skipped silently, while a DirectoryInfo
			// constructor exception is logged.
			if (sysLibs && runtime.Configuration.SystemNodeLibraryPath != null) {
				try {
					DirectoryInfo sysDir = new DirectoryInfo(runtime.Configuration.SystemNodeLibraryPath);
					if (sysDir.Exists) {
						dirs.Add(sysDir);
					}
				} catch (Exception ex) {
					CoreTrace.Warning(103, Resources.NodeFactory_PathNotFound + "\n\"" + runtime.Configuration.SystemNodeLibraryPath + "\"", ex);
				}
			}
			if (userLibs && runtime.Configuration.WorkspaceNodeLibraryPath != null) {
				try {
					DirectoryInfo userDir = new DirectoryInfo(runtime.Configuration.WorkspaceNodeLibraryPath);
					if (userDir.Exists) {
						dirs.Add(userDir);
					}
				} catch (Exception ex) {
					CoreTrace.Warning(103, Resources.NodeFactory_PathNotFound + "\n\"" + runtime.Configuration.WorkspaceNodeLibraryPath + "\"", ex);
				}
			}
			foreach (string path in addPaths) {
				try {
					DirectoryInfo dir = new DirectoryInfo(path);
					if (dir.Exists) {
						dirs.Add(dir);
					}
				} catch (Exception ex) {
					// Problems with extra paths go to the runtime message bus rather than only the
					// trace.
					runtime.MsgBus.SendWarning(103, Resources.NodeFactory_PathNotFound + "\n\"" + path + "\"", new object[] { ex });
				}
			}

			foreach (DirectoryInfo dir in dirs) {
				// Only .dll files directly in each directory are loaded; subdirectories are not
				// searched.
				FileInfo[] files = dir.GetFiles("*.dll", SearchOption.TopDirectoryOnly);
				foreach (FileInfo file in files) {
					Assembly asm = LoadAssembly(file.FullName);
					if (asm != null) {
						if (assemblies.ContainsKey(asm.GetName().Name)) {
							CoreTrace.Warning(104, Resources.NodeFactory_AssemblyNameCollision + "\n" + file.FullName);
						} else {
							assemblies.Add(asm.GetName().Name, asm);
						}
					}
				}
			}

			// An extra library file that doesn't exist is skipped without a message; one that
			// fails to load is logged by LoadAssembly.
			foreach (string lib in addLibs) {
				FileInfo file = new FileInfo(lib);
				if (file.Exists) {
					Assembly asm = LoadAssembly(file.FullName);
					if (asm != null) {
						if (assemblies.ContainsKey(asm.GetName().Name)) {
							CoreTrace.Warning(104, Resources.NodeFactory_AssemblyNameCollision + "\n" + file.FullName);
						} else {
							assemblies.Add(asm.GetName().Name, asm);
						}
					}
				}
			}

			// Counts every matching type passed to RegisterNode, including types already in the
			// list, so it can exceed the number of new entries.
			int count = 0;
			foreach (Assembly asm in assemblies.Values) {
				try {
					// GetTypes runs before the initializer, so an assembly that throws
					// ReflectionTypeLoadException gets neither initialization nor registration;
					// other exception types are not caught here.
					Type[] types = asm.GetTypes();
					object[] descriptors = asm.GetCustomAttributes(typeof(NodeLibDescriptorAttribute), false);
					// Initialization runs only when exactly one descriptor attribute is present.
					if (descriptors.Length == 1) {
						InitializeNodeLibrary(asm, (NodeLibDescriptorAttribute)descriptors[0]);
					}
					foreach (Type type in types) {
						if (type.IsPublic && !type.IsAbstract && typeof(INode).IsAssignableFrom(type)) {
							RegisterNode(type);
							count++;
						}
					}
				} catch (ReflectionTypeLoadException ex) {
					CoreTrace.Warning(105, "Fehler beim Durchsuchen eines Assembly.\n" + Resources.Assembly + ": " + asm.GetName().Name, ex);
					// Each loader exception is logged with its position, numbered 0, 1, 2 and so
					// on.
					int index = 0;
					foreach (Exception loaderEx in ex.LoaderExceptions) {
						CoreTrace.Warning(105, Convert.ToString(index++), loaderEx);
					}
				}
			}
			CoreTrace.Verbose(106, "Kontensuche abgeschlossen. [{0}]", new object[] { count });
		}

		/// <summary>
		/// Looks up the public static method named by the descriptor on its DescriptorType. The
		/// method must take exactly one NodeFactory parameter and is invoked with this factory so
		/// the library can register nodes itself. Every failure is logged and returns without
		/// throwing.
		/// </summary>
		void InitializeNodeLibrary(Assembly asm, NodeLibDescriptorAttribute descriptor) {
			MethodInfo method;
			try {
				method = descriptor.DescriptorType.GetMethod(descriptor.InitializeMethod, BindingFlags.Static | BindingFlags.Public);
			} catch (AmbiguousMatchException ex) {
				CoreTrace.Error(107, "Die Methode für die Initialisierung der Knotenbibliothek '" + asm.GetName().Name + "' konnte nicht eindeutig identifiziert werden.", ex);
				return;
			}
			ParameterInfo[] parameters = method != null ? method.GetParameters() : null;
			if (parameters == null || parameters.Length != 1 || parameters[0].ParameterType != typeof(NodeFactory)) {
				CoreTrace.Error(108, "Die Methode für die Initialisierung der Knotenbibliothek '" + asm.GetName().Name + "' hat eine ungültige Signatur.");
				return;
			}
			try {
				method.Invoke(null, new object[] { this });
			} catch (Exception ex) {
				CoreTrace.Error(109, "Beim Aufruf der Initialisierungsmethode der Knotenbibliothek '" + descriptor.DescriptorType.Assembly.GetName().Name + "' wurde eine Ausnahme ausgelöst:", ex);
				return;
			}
			CoreTrace.Verbose(110, "Knotenbibliothek '" + asm.GetName().Name + "' wurde initialisiert.");
		}

		/// <summary>
		/// The assembly argument may be a simple name already in the map, or a file path. A path is
		/// loaded by CheckAssembly and then found under the simple name that
		/// AssemblyName.GetAssemblyName reads from the file.
		/// </summary>
		public void RegisterNode(string assembly, string typeName) {
			if (!CheckAssembly(assembly)) {
				throw new ArgumentException("Kann das Assembly '" + assembly + "' nicht laden.");
			}
			Assembly asm;
			if (!assemblies.TryGetValue(assembly, out asm)) {
				asm = assemblies[AssemblyName.GetAssemblyName(assembly).Name];
			}
			// With throwOnError false, an unknown type name gives null, which is turned into an
			// ArgumentException here.
			Type type = asm.GetType(typeName, false);
			if (type == null) {
				throw new ArgumentException("Kann den Typnamen '" + typeName + "' nicht auflösen.");
			}
			RegisterNode(type);
		}

		/// <summary>
		/// Returns true when the name is already a key; otherwise it treats the name as a file
		/// path, loads it and adds it under its simple name.
		/// </summary>
		bool CheckAssembly(string name) {
			if (assemblies.ContainsKey(name)) {
				return true;
			}
			Assembly asm = LoadAssembly(name);
			if (asm != null) {
				assemblies.Add(asm.GetName().Name, asm);
				return true;
			}
			return false;
		}

		/// <summary>
		/// NodeTypeWrapper throws ArgumentException for a type that is not an INode; a Type already
		/// in the list is ignored.
		/// </summary>
		public void RegisterNode(Type type) {
			NodeTypeWrapper wrapper = new NodeTypeWrapper(type);
			if (!list.Exists(delegate(NodeTypeWrapper w) { return w.Equals(wrapper); })) {
				list.Add(wrapper);
			}
		}

		/// <summary>
		/// NSubGraph and NFlag are created even when they are not in the registry; any other name
		/// must match a registered full type name, otherwise a warning is logged and null returned.
		/// </summary>
		public INode LoadNode(string type) {
			if (type.Equals(typeof(NSubGraph).FullName)) {
				return CreateNodeInstance(typeof(NSubGraph));
			}
			if (type.Equals(typeof(NFlag).FullName)) {
				return CreateNodeInstance(typeof(NFlag));
			}
			NodeTypeWrapper wrapper = NodeTypeWrapperByName(type);
			if (wrapper != null) {
				return CreateNodeInstance(wrapper.Type);
			}
			return null;
		}

		/// <summary>
		/// The wrapper here only checks that the type is an INode and is not added to the registry;
		/// a non-INode type returns null.
		/// </summary>
		public INode LoadNode(Type type) {
			try {
				NodeTypeWrapper wrapper = new NodeTypeWrapper(type);
				return CreateNodeInstance(wrapper.Type);
			} catch (ArgumentException) {
				return null;
			}
		}

		/// <summary>
		/// Assembly.LoadFile needs an absolute path; any failure is logged and turned into null.
		/// </summary>
		public Assembly LoadAssembly(string path) {
			try {
				Assembly asm = Assembly.LoadFile(path);
				CoreTrace.Verbose(111, Resources.NodeFactory_LoadAssembly_OK + "\n" + LogTools.Format(asm));
				return asm;
			} catch (Exception ex) {
				CoreTrace.Error(112, Resources.NodeFactory_LoadAssembly_Failed + "\n" + Resources.Path + ": " + path, ex);
				return null;
			}
		}

		/// <summary>
		/// Linear search comparing full type names.
		/// </summary>
		NodeTypeWrapper NodeTypeWrapperByName(string id) {
			foreach (NodeTypeWrapper ntw in list) {
				if (ntw.Equals(id)) {
					return ntw;
				}
			}
			CoreTrace.Warning(113, Resources.NodeFactory_NodeTypeWrapperByName_Failed + "\nID: " + id);
			return null;
		}

		/// <summary>
		/// GetConstructor with an empty type array finds only a public parameterless constructor.
		/// The result is cast to Node, so an INode that doesn't derive from Node fails the cast
		/// inside the try and yields null like a throwing constructor.
		/// </summary>
		public INode CreateNodeInstance(Type nodeType) {
			ConstructorInfo ctor = nodeType.GetConstructor(new Type[0]);
			if (ctor == null) {
				CoreTrace.Error(114, Resources.NodeFactory_NoConstructor + "\n" + Resources.Node + ": " + nodeType.FullName);
				return null;
			}
			try {
				return (Node)ctor.Invoke(new object[0]);
			} catch (Exception ex) {
				CoreTrace.Error(115, Resources.NodeFactory_ConstructorInvokeException + "\n" + Resources.Node + ": " + nodeType.FullName, ex);
				return null;
			}
		}

		public void WriteToXmlFile(string file) {
			XmlRegistry registry = new XmlRegistry(this, file);
			registry.Write();
		}

		/// <summary>
		/// A schema failure is logged with the validation message and registers nothing; exceptions
		/// from RegisterNode propagate and leave the entries registered before them in place.
		/// </summary>
		public void ReadFromXmlFile(string file) {
			XmlRegistry registry = new XmlRegistry(this, file);
			if (!registry.Read()) {
				CoreTrace.Error(116, Resources.NodeFactory_ReadFromXmlFile_Failed + "\n" + Resources.File + ": " + file + "\n" + registry.ValidationMessage);
			}
		}

		/// <summary>
		/// Holds a node Type with the caption, group and description from its NodeInfoAttribute.
		/// Without that attribute it uses the full type name, "Standard" and a fixed description.
		/// </summary>
		public class NodeTypeWrapper {
			readonly Type type;
			readonly string caption;
			readonly string group;
			readonly string description;

			public NodeTypeWrapper(Type type) {
				this.type = type;
				if (!typeof(INode).IsAssignableFrom(type)) {
					throw new ArgumentException("Implementiert nicht die Schnittstelle INode.");
				}
				NodeInfoAttribute info = NodeInfoAttribute.FromNode(type);
				if (info != null) {
					caption = info.Caption;
					group = info.Group;
					description = info.Description;
				} else {
					caption = type.FullName;
					group = "Standard";
					description = "Keine Beschreibung.";
				}
			}

			/// <summary>
			/// Neither Equals overload overrides object.Equals or GetHashCode; RegisterNode and
			/// NodeTypeWrapperByName call them explicitly.
			/// </summary>
			public bool Equals(string typeName) {
				return type.FullName.Equals(typeName);
			}

			public bool Equals(NodeTypeWrapper ntw) {
				return Type == ntw.Type;
			}

			public Type Type {
				get {
					return type;
				}
			}

			public string Caption {
				get {
					return caption;
				}
			}

			public string Group {
				get {
					return group;
				}
			}

			public string Description {
				get {
					return description;
				}
			}

			/// <summary>
			/// A type without NodeInfoAttribute, for example, prints as "Standard: " followed by
			/// its full type name.
			/// </summary>
			public override string ToString() {
				return Group + ": " + Caption;
			}
		}

		/// <summary>
		/// Single-use helper bound to one factory and one file. Read resets and then sets the
		/// validation state.
		/// </summary>
		class XmlRegistry {
			readonly NodeFactory loader;
			readonly string file;
			bool validationFailed;
			string validationMessage;

			public XmlRegistry(NodeFactory loader, string file) {
				this.loader = loader;
				this.file = file;
			}

			public string ValidationMessage {
				get {
					return validationMessage;
				}
			}

			/// <summary>
			/// Parses the whole file into an XPathDocument and validates it against Xml.Schemas.
			/// Any validation error returns false before registering anything. Otherwise each
			/// nodeType element is passed to RegisterNode. Parse and registration exceptions
			/// propagate.
			/// </summary>
			public bool Read() {
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.None;
				settings.CloseInput = true;
				XmlReader reader = XmlReader.Create(file);
				XPathDocument doc = new XPathDocument(reader);
				XPathNavigator nav = doc.CreateNavigator();
				validationFailed = false;
				validationMessage = null;
				// Validation errors arrive through the handler; validationMessage ends up holding
				// the last one.
				nav.CheckValidity(Xml.Schemas, new ValidationEventHandler(ValidationEventHandler));
				if (validationFailed) {
					reader.Close();
					return false;
				}
				XPathNodeIterator it = Xml.Select(nav, "//dn:registry/dn:nodeTypes/dn:nodeType");
				while (it.MoveNext()) {
					// Write stores simple assembly names, so on read-back CheckAssembly finds them
					// only if they are already in the map (for example after
					// RegisterAllAvailableNodes). Otherwise the name is tried as a file path, and
					// failure raises ArgumentException.
					String assembly = Xml.SelectSingle(it.Current, "@assembly").Value;
					String className = Xml.SelectSingle(it.Current, "@class").Value;
					loader.RegisterNode(assembly, className);
				}
				reader.Close();
				return true;
			}

			/// <summary>
			/// Overwrites the file with registry/nodeTypes/nodeType elements, indented by two
			/// spaces, in registration order; each element carries the simple assembly name and the
			/// full class name.
			/// </summary>
			public void Write() {
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.IndentChars = "  ";
				settings.CloseOutput = true;
				XmlWriter w = XmlWriter.Create(file, settings);
				w.WriteStartDocument();
				Xml.StartEl(w, "registry");
				Xml.StartEl(w, "nodeTypes");
				foreach (NodeTypeWrapper ntw in loader.NodeTypeWrappers) {
					Xml.StartEl(w, "nodeType");
					Xml.Attr(w, "assembly", ntw.Type.Assembly.GetName().Name);
					Xml.Attr(w, "class", ntw.Type.FullName);
					Xml.EndEl(w);
				}
				Xml.EndEl(w);
				Xml.EndEl(w);
				w.Close();
			}

			/// <summary>
			/// Also prints to the console; each further error replaces the stored message.
			/// </summary>
			void ValidationEventHandler(object sender, ValidationEventArgs e) {
				Console.WriteLine("NodeFactory.ValidationEventHandler: " + e.Message);
				validationFailed = true;
				validationMessage = e.Message;
			}
		}
	}
}
