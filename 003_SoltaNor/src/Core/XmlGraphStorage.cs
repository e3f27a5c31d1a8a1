/*
 * Saves a graph with its nodes, ports, extension data and port connections to an XML file, and
 * loads it back into a runtime. Store writes a project element holding a dependency list, then the
 * graph and each node with its in-ports and out-ports. Each object writes its own properties
 * through a property writer. Restore first validates the file against the registered schema and
 * checks the format version and assembly dependencies. It then creates the nodes, keyed by their
 * stored ids, and links ports in repeated passes. The public RestoreXxxExtensions methods re-read
 * the file later to fill in extensions that are attached after loading.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Globalization;

using SoltaNor.Model;
using SoltaNor.Persistence;
using SoltaNor.Properties;

namespace SoltaNor.Core
{
    /// <summary>
    /// Class to store graphs in XML files.
    /// </summary>
    public class XmlGraphStorage
        : IGraphStorage
    {
        /// <summary>
        /// Written into every stored file; a file whose version attribute is lower than this value
        /// is refused by CheckDependencies, and a higher one is accepted.
        /// </summary>
        public const float FORMAT_VERSION = 2.1f;

        /// <summary>
        /// Restored graphs are added to this runtime's children, and its node factory creates nodes
        /// from the stored type names.
        /// </summary>
        private readonly IRuntime runtime;
        /// <summary>
        /// The same path is used for writing and for every read, so each RestoreXxxExtensions call
        /// re-opens and re-validates the file.
        /// </summary>
        private readonly String file;
        /// <summary>
        /// Maps stored node ids to the restored nodes; it exists only while Restore runs so that
        /// RestoreNodeConnection can resolve both ends of a connection, and it is null otherwise.
        /// </summary>
        private Dictionary<Int32, INode> idToNode;
        /// <summary>
        /// Set by ValidationEventHandler during parsing; GetDocRoot resets it before each read and
        /// discards the parsed document if it was set.
        /// </summary>
        private bool xmlReadFailed;

        /// <summary>
        /// Creates an xml store/restore object
        /// </summary>
        /// <param name="runtime">The runtime environment to create the graph in, objects will be added to the runtime.</param>
        /// <param name="file">The file to store/restore based on.</param>
        public XmlGraphStorage(IRuntime runtime, String file)
        {
            // Nothing is read or written here; the file is first touched by Store, Restore or a
            // RestoreXxxExtensions call.
            this.runtime = runtime;
            this.file = file;
        }

        #region Store

        /// <summary>
        /// Stores the extensions.
        /// </summary>
        /// <typeparam name="T">node, port, or graph type.</typeparam>
        /// <param name="w">The w.</param>
        /// <param name="o">The o.</param>
        private static void StoreExtensions<T>(XmlWriter w, IExtensible<T> o)
        {
            foreach (var extension in o.GetAllExtensions())
            {
                // Extensions that do not use storage leave no element at all, so on restore they
                // keep whatever state they had on attach.
                if (!extension.IsUsingStorage) continue;

                w.StartEl("extension");
                    // The id and type written here are the two keys RestoreStaticExtensions and
                    // RestoreGraphExtension match against; both must be equal for the data to be
                    // read back.
                    w.Attr("extensionID", extension.Id); // extension id
                    w.Attr("type", extension.GetType().FullName); // fully qualified extension class

                    var eProp = new XmlPropertyWriter();
                    extension.OnStore(eProp);
                    eProp.WriteToXml(w);
                w.EndEl();
            }
        }

        public void Store(IGraph graph)
        {
            var xws = new XmlWriterSettings();
            xws.Indent = true;
            xws.IndentChars = "  ";
            // With CloseOutput set, closing the writer also closes the file stream that
            // XmlWriter.Create opened for the path.
            xws.CloseOutput = true;

            var w = XmlWriter.Create(file, xws);
            if (w == null) throw new InvalidOperationException(String.Format(Resources.XmlGraphStorage_Store_FileNotWriteable, file));

            w.WriteStartDocument();
            w.StartEl("project"); // start <project>
                w.Attr("version", FORMAT_VERSION);
                // The dependency list is written before the graph so that CheckDependencies can
                // reject a file before any node is created.
                WriteDependencies(w, graph.Children);

                w.StartEl("graph"); // start <graph>
                    w.El("name", graph.Name);
                    w.El("description", graph.Description);

                    w.StartEl("properties"); // start <properties>
                        var gProp = new XmlPropertyWriter();
                        graph.OnStore(gProp);
                        gProp.WriteToXml(w);
                    w.EndEl(); // end </properties>

                    StoreExtensions(w, graph);

                    // store all nodes
                    foreach (var node in graph.Children)
                        StoreNode(w, node);

                w.EndEl(); // end </graph>
            w.EndEl(); // end </project>
            w.WriteEndDocument();
            w.Close();

            // The graph counts as saved only after the document is fully written and closed; an
            // exception on the way leaves Dirty and GraphStorage unchanged.
            graph.Dirty = false;
            graph.GraphStorage = this;
        }

        /// <summary>
        /// Despite its name, the second parameter is the sequence of nodes; only their runtime
        /// types are used, to collect the assemblies that define them.
        /// </summary>
        private static void WriteDependencies(XmlWriter w, IEnumerable<INode> graph)
        {
            w.StartEl("dependencies"); // start <dependencies>
            // The assembly holding Runtime is recorded separately as the core and is checked
            // against the running core's version when the file is loaded.
            w.El("core", typeof(Runtime).Assembly.GetName().FullName);

            var assemblies = new List<Assembly>();
            foreach (var node in graph)
            {
                var nodeType = node.GetType();
                var assembly = nodeType.Assembly;
                // Several nodes from the same assembly produce a single entry.
                if (!assemblies.Contains(assembly))
                    assemblies.Add(assembly);
            }
            // Sorting by simple name keeps the order of the assembly list stable for the same set
            // of node types; for example, assemblies named "B" and "A" are written as A, then B.
            assemblies.Sort((a1, a2) => a1.GetName().Name.CompareTo(a2.GetName().Name));

            foreach (var assembly in assemblies)
                w.El("assembly", assembly.GetName().FullName);
            w.EndEl(); // end </dependencies>
        }

        /// <summary>
        /// Stores a node.
        /// </summary>
        /// <param name="w">The w.</param>
        /// <param name="n">The n.</param>
        private static void StoreNode(XmlWriter w, INode n)
        {
            w.StartEl("node"); // start <node>
                w.Attr("nodeID", n.Id); // [int id]
                // The full type name is what the runtime's node factory later receives in
                // RestoreNode to create an instance of the same class.
                w.Attr("type", n.GetType().FullName); // [fully qualified node class]
                w.El("name", n.Name);
                w.El("description", n.Description);

                w.StartEl("properties");
                    var nProp = new XmlPropertyWriter();
                    n.OnStore(nProp);
                    nProp.WriteToXml(w);
                w.EndEl();

                // store extensions
                StoreExtensions(w, n);
                
                // store input ports
                StoreInPorts(w, n);
                // store output ports
                StoreOutPorts(w, n);
            w.EndEl(); // end </node>
        }

        /// <summary>
        /// Stores the in-ports of a node.
        /// </summary>
        /// <param name="w">The w.</param>
        /// <param name="n">The n.</param>
        private static void StoreInPorts(XmlWriter w, INode n)
        {
            // store input ports
            foreach (var inPort in n.GetChildrenByType<InPort>())
            {
                w.StartEl("inPort"); // begin <inPort>
                    // Ports are identified by name, not by an id, and RestoreNode looks them up by
                    // this name.
                    w.Attr("portId", inPort.Name);
                    var outPort = inPort.ConnectedOutPort;
                    if (outPort != null)
                    {
                        // The id of the node owning the connected out-port is written as
                        // targetNode; RestoreNodeConnections reads it back as the second node id.
                        var sourceId = outPort.Parent.Id;
                        w.StartEl("connection");
                            w.Attr("targetNode", sourceId);
                            w.Attr("outPort", outPort.Name);
                        w.EndEl();
                    }
                    w.StartEl("properties");
                        var pProp = new XmlPropertyWriter();
                        inPort.OnStore(pProp);
                        pProp.WriteToXml(w);
                    w.EndEl();
                    
                    StoreExtensions(w, inPort);
                w.EndEl(); // end </inPort>
            }
        }

        /// <summary>
        /// Stores the out ports of a node.
        /// </summary>
        /// <param name="w">The w.</param>
        /// <param name="n">The n.</param>
        private static void StoreOutPorts(XmlWriter w, INode n)
        {
            // Out-ports carry no connection element; only their properties and extensions are
            // stored.
            foreach (var outPort in n.GetChildrenByType<OutPort>())
            {
                w.StartEl("outPort"); // begin <outPort>
                    w.Attr("portId", outPort.Name);
                    w.StartEl("properties");
                        var pProp = new XmlPropertyWriter();
                        outPort.OnStore(pProp);
                        pProp.WriteToXml(w);
                    w.EndEl();

                    StoreExtensions(w, outPort);
                w.EndEl(); // end </outPort>
            }
        }
        #endregion

        #region Restore
        /// <summary>
        /// Restores the extensions.
        /// </summary>
        /// <typeparam name="T">node/port/graph type.</typeparam>
        /// <param name="nav">The nav.</param>
        /// <param name="o">The o.</param>
        private static void RestoreStaticExtensions<T>(XPathNavigator nav, IExtensible<T> o)
        {
            // Matches only extension elements that are direct children of the given node, port or
            // graph element.
            var nIt = Xml.Select(nav, "dn:extension");
            while (nIt.MoveNext())
            {
                var id = nIt.Current.SelectSingle("@extensionID").Value;
                var type = nIt.Current.SelectSingle("@type").Value; // fully qualified extension class

                // Stored extensions that the object does not currently have are skipped, so their
                // data is lost unless restored later through the dynamic restore methods.
                if (!o.HasExtension(id)) continue;

                var extension = o.GetExtension(id);
                // The class name must also match, so an extension with the same id but a different
                // implementation keeps its defaults instead of reading foreign data.
                if (!extension.GetType().FullName.Equals(type)) continue;

                var prop = new XmlPropertyReader();
                prop.ReadFromXml(nIt.Current);
                extension.OnRestore(prop);
            }
        }

        /// <summary>
        /// Restores extensions that are attached after loading, found by class name; for each
        /// matching element the stored extension id selects which attached extension receives the
        /// data.
        /// </summary>
        private static void RestoreDynamicExtensions<T>(XPathNavigator nav, IExtensible<T> o, IEnumerable<Type> extensionTypes)
        {
            foreach (var extensionType in extensionTypes)
            {
                var select = "dn:extension[@type='" + extensionType.FullName + "']";
                var nIt = Xml.Select(nav, select);
                while (nIt.MoveNext())
                {
                    var type = nIt.Current.SelectSingle("@extensionID").Value; 
                    
                    var extension = o.GetExtension(type);
                    if (extension == null) continue;

                    var prop = new XmlPropertyReader();
                    prop.ReadFromXml(nIt.Current);
                    extension.OnRestore(prop);
                }
            }
        }

        /// <summary>
        /// Same as the type-based overload, but looks up one element per extension id; ids the
        /// object has no extension for, or that have no stored element, are skipped.
        /// </summary>
        private static void RestoreDynamicExtensions<T>(XPathNavigator nav, IExtensible<T> o, IEnumerable<String> extensionIds)
        {
            foreach (var extensionId in extensionIds)
            {
                var extension = o.GetExtension(extensionId);
                if (extension == null) continue;

                var select = "dn:extension[@extensionID='" + extensionId + "']";
                var nIt = nav.SelectSingle(select);
                if (nIt == null) continue;

                var prop = new XmlPropertyReader();
                prop.ReadFromXml(nIt);
                extension.OnRestore(prop);
            }
        }

        /// <summary>
        /// Returns a navigator over the validated file, or null when the schema for the namespace
        /// is not registered, the XML is malformed, or validation reported any issue.
        /// </summary>
        private XPathNavigator GetDocRoot()
        {
            // Without the schema the reader could not validate, so reading is refused outright
            // rather than loading an unchecked file.
            if (!Xml.Schemas.Contains(Xml.NS))
            {
                CoreTrace.Error(121, Resources.XmlGraphStorage_NoSchemaFound + "\n" + Resources.Namespace + ": " + Xml.NS);
                return null;
            }

            var xrs = new XmlReaderSettings();
            xrs.ConformanceLevel = ConformanceLevel.Document;
            xrs.ValidationType = ValidationType.Schema;
            xrs.Schemas = Xml.Schemas;
            // Validation problems are reported through this handler instead of exceptions, so
            // parsing continues and the outcome is only known through xmlReadFailed afterwards.
            xrs.ValidationEventHandler += ValidationEventHandler;
            xrs.CloseInput = true;
                
            XmlReader r = null;
            // Reset before each read, since the same instance may read the file several times.
            xmlReadFailed = false;
            try
            {
                r = XmlReader.Create(file, xrs);
                var doc = new XPathDocument(r);
                r.Close();
                // Cleared so the catch block does not close a reader that has already been closed.
                r = null;
                var nav = doc.CreateNavigator();
                
                // The whole document is parsed even when validation fails; the navigator is then
                // dropped so callers only see null.
                return xmlReadFailed ? null : nav;
            }
            catch (XmlException ex)
            {
                xmlReadFailed = false;
                CoreTrace.Error(122, Resources.XmlGraphStorage_XmlException, ex);
                if (r != null)
                    r.Close();
                return null;
            }
        }

        /// <summary>
        /// Restores a graph from an xml file.
        /// </summary>
        /// <param name="extensions">The graph extensions.</param>
        /// <returns></returns>
        public IGraph Restore(params IExtension<IGraph>[] extensions)
        {
            IGraph retVal;
            // A null navigator covers a missing schema, a malformed file and a failed validation
            // alike; callers of Restore receive null in each case.
            var nav = GetDocRoot();
            if (nav == null) return null;
            

            // check dependencies
            if (!CheckDependencies(nav)) return null;

            // The descendant search takes the first graph element in document order.
            var graphNav = nav.SelectSingle("//dn:graph");
            if (graphNav != null)
            {
                retVal = new Graph();
                // Activations stay blocked while nodes, properties and connections are loaded, and
                // are released only at the end once the graph is complete.
                retVal.BlockActivations = true;
            }
            else
                return null;

            // The graph is added to the runtime before its contents are restored; a later
            // exception leaves a partly filled graph in the runtime.
            this.runtime.Children.Add(retVal);
            retVal.Name = graphNav.SelectSingle("dn:name").Value;
            retVal.Description = graphNav.SelectSingle("dn:description").Value;

            var gProp = new XmlPropertyReader();
            gProp.ReadFromXml(graphNav.SelectSingle("dn:properties"));
            retVal.OnRestore(gProp);

            this.idToNode = new Dictionary<Int32, INode>();
            // All nodes must exist before connections are made, because a connection may point to
            // a node that appears later in the file.
            RestoreNodes(graphNav, retVal);
            RestoreNodeConnections(graphNav);
            // Dropped after use so the restored node references are not kept by the storage
            // object.
            this.idToNode = null;

            retVal.GraphStorage = this;

            // attach extensions
            foreach (var extension in extensions)
                retVal.AttachExtension(extension);

            // Restoring properties and connections may mark the graph changed; it is reset so a
            // freshly loaded graph reads as saved.
            retVal.Dirty = false;
            retVal.BlockActivations = false;
            return retVal;
        }

        /// <summary>
        /// Checks dependencies.
        /// Checks:
        /// version of core library,
        /// all assemblies the graph refers to.
        /// </summary>
        private bool CheckDependencies(XPathNavigator rootNav)
        {
            // check file version
            var verAttrib = rootNav.SelectSingle("//dn:project/@version");
            // Parsed with the en-US number format so a file written as "2.1" reads the same on
            // machines whose culture uses a comma as the decimal separator.
            var verStr = verAttrib.Value;
            var nbrFormat = CultureInfo.GetCultureInfo("en-US").NumberFormat;
            var fileVersion = float.Parse(verStr, nbrFormat);
            // For example, a file marked 2.0 is refused because 2.0 is lower than 2.1, while 2.2
            // passes this check.
            if (fileVersion < FORMAT_VERSION)
            {
                CoreTrace.Warning(123, String.Format(nbrFormat, Resources.XmlGraphStorage_FileFormatErr, fileVersion, FORMAT_VERSION));
                return false;
            }

            // check core library
            var coreNav = rootNav.SelectSingle("//dn:project/dn:dependencies/dn:core");
            AssemblyName assNamCore;
            try
            {
                // An unparsable core entry is reported and ends the check; the file's core version
                // could not be compared.
                assNamCore = new AssemblyName(coreNav.Value);
            }
            catch
            {
                CoreTrace.Warning(124, Resources.XmlGraphStorage_WrongDNCoreDescription + "\n" + coreNav.Value);
                return false;
            }
            var crtAssNamCore = typeof(Runtime).Assembly.GetName();
            // The stored name is passed as required and the running core as found, so the running
            // core must match major and minor and have at least the stored major revision.
            if (!CheckAssemblyCompatibility(assNamCore, crtAssNamCore))
            {
                CoreTrace.Warning(125, String.Format(Resources.XmlGraphStorage_WrongDNCoreVersion, assNamCore.Version, crtAssNamCore.Version));
                return false;
            }
            
            // check node libraries
            var missingAssemblies = new List<AssemblyName>();
            // Only assemblies already loaded into the current application domain count as present;
            // nothing is loaded here.
            var crtAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            var assNode = Xml.Select(rootNav, "//dn:project/dn:dependencies/dn:assembly"); 
            var assInconsistent = false;
            while (assNode.MoveNext())
            {
                AssemblyName assNam = null;
                try { assNam = new AssemblyName(assNode.Current.Value); }
                catch
                {
                    CoreTrace.Warning(126, Resources.XmlGraphStorage_WrongNodeLibDescription + "\n" + assNode.Current.Value);
                    // A bad entry does not stop the loop, so every remaining entry is still
                    // checked and reported before the method returns false.
                    assInconsistent = true;
                }
                if (assNam != null)
                {
                    var containsAssembly = false;
                    foreach (var crtAss in crtAssemblies)
                    {
                        var crtAssNam = crtAss.GetName();
                        // One compatible loaded assembly is enough for an entry to be satisfied.
                        if (CheckAssemblyCompatibility(assNam, crtAssNam))
                        {
                            containsAssembly = true;
                            break;
                        }
                    }
                    // Each unsatisfied name is added once, so it is reported only once even if the
                    // same entry appears several times in the file.
                    if (!containsAssembly && !missingAssemblies.Contains(assNam))
                        missingAssemblies.Add(assNam);
                }
            }
            foreach (var missingAss in missingAssemblies)
                CoreTrace.Warning(127, Resources.XmlGraphStorage_RequiredNodeLibMissing + "\n" + missingAss);
            // Fails when any entry could not be parsed or any required assembly is missing.
            return !assInconsistent && missingAssemblies.Count == 0;
        }

        /// <summary>
        /// Names must be equal; major and minor versions must be equal; the major revision found
        /// must be at least the one required. For example, 1.2 against 1.3 fails on the minor
        /// version, and build numbers are not compared.
        /// </summary>
        private static bool CheckAssemblyCompatibility(AssemblyName required, AssemblyName found)
        {
            if (!required.Name.Equals(found.Name)) return false;
            var crtVer = required.Version;
            var fileVer = found.Version;
            if (crtVer.Major != fileVer.Major) return false;
            if (crtVer.Minor != fileVer.Minor) return false;
            if (crtVer.MajorRevision > fileVer.MajorRevision) return false;
            return true;
        }


        public void RestoreGraphExtension(IGraph graph, IExtension<IGraph> extension)
        {
            var nav = GetDocRoot();
            if (nav == null) return;

            // Selects the graph-level extension element whose id and class name both equal those
            // of the given extension.
            var select = "//dn:graph/dn:extension[@extensionID='" + extension.Id + "' and @type='"
                + extension.GetType().FullName + "']";
            var extNav = nav.SelectSingle(select);
            // With no stored element the extension keeps its current state.
            if (extNav == null) return;
            var xpRd = new XmlPropertyReader();
            xpRd.ReadFromXml(extNav);
            extension.OnRestore(xpRd);
        }

        /// <summary>
        /// Restores extensions that were attached to the loaded graph's nodes after loading; nodes
        /// are matched to stored elements by id.
        /// </summary>
        public void RestoreNodeExtensions(IGraph graph, params string[] nodeExtensionIds)
        {
            var nav = GetDocRoot();
            if (nav == null) return;

            foreach (var node in graph.Children)
            {
                var select = "//dn:node[@nodeID='" + node.Id + "']";
                var nodeNav = nav.SelectSingle(select);
                // Nodes without a stored element, such as ones added after loading, are skipped.
                if (nodeNav == null) continue;
                RestoreDynamicExtensions(nodeNav, node, nodeExtensionIds);
            }
        }

        /// <summary>
        /// Type-based counterpart of the id-based overload; nodes are matched by id in the same
        /// way.
        /// </summary>
        public void RestoreNodeExtensions(IGraph graph, params Type[] nodeExtensionTypes)
        {
            var nav = GetDocRoot();
            if (nav == null) return;

            foreach (var node in graph.Children)
            {
                var select = "//dn:node[@nodeID='" + node.Id + "']";
                var nodeNav = nav.SelectSingle(select);
                if (nodeNav == null) continue;
                RestoreDynamicExtensions(nodeNav, node, nodeExtensionTypes);
            }
        }
        
        private void RestoreNodes(XPathNavigator nav, IGraph graph)
        {
            var nodeNavs = Xml.Select(nav, "dn:node");
            while (nodeNavs.MoveNext())
                RestoreNode(nodeNavs.Current, graph);
        }

        private void RestoreNode(XPathNavigator nav, IGraph graph)
        {
            // The stored id is kept so that connections and later extension lookups, which refer
            // to nodes by id, still find this node.
            var id = nav.SelectSingle("@nodeID").ValueAsInt; // [int]
            var type = nav.SelectSingle("@type").Value; // [fully qualified node class]
            var n = runtime.NodeFactory.LoadNode(type);
            // A node whose type the factory cannot create is reported and skipped; since it is not
            // put in idToNode, any connection to or from it fails later.
            if (n == null)
            {
                CoreTrace.Warning(128, Resources.XmlGraphStorage_NodeInitFailed + "\nNode-ID: " + id + ", Type: " + type);
                return;
            }

            n.Name = nav.SelectSingle("dn:name").Value;
            n.Description = nav.SelectSingle("dn:description").Value;
            graph.AddNodeWithId(n, id);
            // Dictionary.Add throws if two nodes end up with the same id.
            this.idToNode.Add(n.Id, n);

            // Port defaults first, as Node.Duplicate does, so the stored values overwrite them.
            n.OnInitPortDefaults();
            var nProp = new XmlPropertyReader();
            nProp.ReadFromXml(nav.SelectSingle("dn:properties"));
            n.OnRestore(nProp);

            RestoreStaticExtensions(nav, n);

            foreach (var inPort in n.GetChildrenByType<InPort>())
            {
                // Ports are matched by name; a port the node has but the file lacks keeps its
                // defaults, and stored ports the node no longer has are ignored.
                var portNav = nav.SelectSingle("dn:inPort[@portId='" + inPort.Name + "']");
                if (portNav != null)
                    RestorePort(portNav, inPort);
            }

            foreach (var outPort in n.GetChildrenByType<OutPort>())
            {
                var portNav = nav.SelectSingle("dn:outPort[@portId='" + outPort.Name + "']");
                if (portNav != null)
                    RestorePort(portNav, outPort);
            }
        }

        /// <summary>
        /// Shared by in-ports and out-ports: reads the port's properties first, then its stored
        /// extensions.
        /// </summary>
        private static void RestorePort(XPathNavigator nav, Port p)
        {
            var pProp = new XmlPropertyReader();
            pProp.ReadFromXml(nav.SelectSingle("dn:properties"));
            p.OnRestore(pProp);

            RestoreStaticExtensions(nav, p);
        }

        /// <summary>
        /// Walks every child of every node and restores, by extension id, extensions attached to
        /// those ports after loading.
        /// </summary>
        public void RestorePortExtensions(IGraph graph, params string[] portExtensionIds)
        {
            var nav = GetDocRoot();
            if (nav == null) return;
            
            foreach (var node in graph.Children)
                foreach (var port in node.Children)
                    RestoreDynamicPortExtensions(nav, port, portExtensionIds);
        }

        private static void RestoreDynamicPortExtensions(XPathNavigator navRoot, IPort p, string[] extensionIds)
        {
            foreach (var extensionId in extensionIds)
            {
                // Ports that do not have an extension with this id are skipped before the file is
                // searched.
                var extension = p.GetExtension(extensionId);
                if (extension == null) continue;

                var select = "//dn:node[@nodeID='" + p.Parent.Id + "']" +
                             "/dn:extension[@extensionID='" + extensionId + "']";
                var nav = navRoot.SelectSingle(select);
                if (nav == null) continue;

                var prop = new XmlPropertyReader();
                prop.ReadFromXml(nav);
                extension.OnRestore(prop);
            }
        }

        /// <summary>
        /// Type-based counterpart of the id-based port overload; the stored element is looked up
        /// from the port's owning node, found by id.
        /// </summary>
        public void RestorePortExtensions(IGraph graph, params Type[] portExtensionTypes)
        {
            var nav = GetDocRoot();
            if (nav == null) return;
            
            foreach (var node in graph.Children)
                foreach (var port in node.Children)
                {
                    var select = "//dn:node[@nodeID='" + port.Parent.Id + "']";
                    var nodeNav = nav.SelectSingle(select);
                    if (nodeNav == null) continue;
                    RestoreDynamicExtensions(nodeNav, port, portExtensionTypes);                    
                }
        }

        private void RestoreNodeConnections(XPathNavigator nav)
        {
            // Pass by pass, stored connections are retried until a pass connects nothing, so a
            // link whose check fails in one pass can succeed once others have been made.
            int restoredConnections;
            do
            {
                restoredConnections = 0;
                var nIt = Xml.Select(nav, "dn:node");
                while (nIt.MoveNext())
                {
                    var nId1 = nIt.Current.SelectSingle("@nodeID").ValueAsInt;
                    var ipIt = Xml.Select(nIt.Current, "dn:inPort");
                    while (ipIt.MoveNext())
                    {
                        var cons = ipIt.Current.SelectSingle("dn:connection");
                        // Unconnected in-ports have no connection element and are skipped.
                        if (cons == null) continue;
                        
                        var toIP = ipIt.Current.SelectSingle("@portId").Value;

                        var nId2 = cons.SelectSingle("@targetNode").ValueAsInt;
                        var fromOP = cons.SelectSingle("@outPort").Value;
                        // The in-port's owning node and port are passed first, the out-port's node
                        // and port second, matching the parameter order of RestoreNodeConnection.
                        if (RestoreNodeConnection(nId1, nId2, toIP, fromOP))
                            restoredConnections++;
                    }
                }
            } 
            while (restoredConnections > 0);
        }

        /// <summary>
        /// Returns true only when a new link was made; a missing node or port, an in-port that is
        /// already connected, or a failed compatibility check all return false, which also stops
        /// later passes from counting links made earlier.
        /// </summary>
        private bool RestoreNodeConnection(int nId1, int nId2, string fromIP, string toOP)
        {
            var n1 = idToNode.ContainsKey(nId1) ? idToNode[nId1] : null;
            var n2 = idToNode.ContainsKey(nId2) ? idToNode[nId2] : null;
            if (n1 == null || n2 == null) return false;

            // The first name is looked up on the first node and used as the in-port, the second on
            // the second node as the out-port.
            var ip = (InPort)n1[fromIP];
            var op = (OutPort)n2[toOP];

            if (ip == null || op == null) return false;
            // This check keeps the pass loop in RestoreNodeConnections finite for links that
            // already exist: once connected, an in-port is never counted again.
            if (ip.IsConnected()) return false; // already connected

            Type typeIfConnected = null;
            // An out-port without a supported type is not tried at all; otherwise IsConnectableTo
            // also returns the type that Connect uses for the link.
            var canConnect = op.SupportedType != null && op.IsConnectableTo(ip, out typeIfConnected);
            if (canConnect)
            {
                op.Connect(ip, typeIfConnected);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Every validation event sets the failure flag, whatever its severity, so GetDocRoot
        /// discards the document after any reported issue.
        /// </summary>
        private void ValidationEventHandler(Object sender, ValidationEventArgs e)
        {
            CoreTrace.Warning(129, e.Message, e.Exception);
            xmlReadFailed = true;
        }
    }
}
