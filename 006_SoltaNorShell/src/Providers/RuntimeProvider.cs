/*
 * Exposes one IRuntime, handed to New-PSDrive through the Runtime dynamic parameter, as a
 * PowerShell navigation tree with four levels below the drive root: runtime, graph, node and port.
 * Each override parses its path into a ShellPath and uses the segment count (Level) to pick a
 * NavNodeType. It then walks down through the chained Get* helpers, where each level's lookup
 * first resolves its ancestors and returns null as soon as one name is not found. The drive object
 * built in NewDrive carries the runtime, so each member that reads the Runtime property relies on
 * the current drive having been created by this provider.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Provider;
using SoltaNor.Core;

namespace SoltaNor.Shell.Providers
{
    /// <summary>
    /// Der Provider für die Laufzeitumgebung.
    /// </summary>
    [CmdletProvider("DNRuntime", ProviderCapabilities.None)]
    public class RuntimeProvider : NavigationCmdletProvider
    {
        /// <summary>
        /// Wraps the ProviderInfo that PowerShell passes to Start and adds no members of its own.
        /// </summary>
        private class RuntimeProviderInfo : ProviderInfo
        {
            public RuntimeProviderInfo(ProviderInfo providerInfo) : base(providerInfo) { }
        }

        /// <summary>
        /// Drive type returned by NewDrive. It pairs the standard drive data with the runtime this
        /// drive navigates, which the Runtime property below reads back.
        /// </summary>
        private class RuntimeDriveInfo : PSDriveInfo
        {
            public IRuntime Runtime { get; private set; }

            public RuntimeDriveInfo(PSDriveInfo driveInfo, IRuntime runtime) : base(driveInfo)
            {
                Runtime = runtime;
            }
        }

        /// <summary>
        /// Dynamic parameter set that New-PSDrive offers for this provider. PowerShell binds
        /// Runtime from the command line and requires it because of the Mandatory flag.
        /// </summary>
        private class NewDriveParameters
        {
            [Parameter(Mandatory = true)]
            public IRuntime Runtime { get; set; }
        }

        /// <summary>
        /// Kind of item a path names, derived only from its segment count in GetNavNodeType. Zero
        /// segments is Root, one to four map to Runtime through Port, and anything deeper is
        /// Invalid.
        /// </summary>
        private enum NavNodeType
        {
            Root,
            Runtime,
            Graph,
            Node,
            Port,
            Invalid
        }

        private RuntimeProviderInfo ProvInfo
        {
            get { return (RuntimeProviderInfo)this.ProviderInfo; }
        }

        /// <summary>
        /// The cast holds only for drives built by NewDrive, which always returns RuntimeDriveInfo.
        /// </summary>
        private RuntimeDriveInfo RuntimeDrive
        {
            get { return (RuntimeDriveInfo)PSDriveInfo; }
        }

        /// <summary>
        /// The single runtime of the current drive; GetRuntime(string) compares the first path
        /// segment against its Name.
        /// </summary>
        private IRuntime Runtime
        {
            get { return RuntimeDrive.Runtime; }
        }

        /// <summary>
        /// Replaces the provider info PowerShell created with the wrapper type, so the cast in
        /// ProvInfo succeeds.
        /// </summary>
        protected override ProviderInfo Start(ProviderInfo providerInfo)
        {
            return new RuntimeProviderInfo(providerInfo);
        }

        /// <summary>
        /// PowerShell binds the extra New-PSDrive arguments to this object and hands it back
        /// through DynamicParameters, which NewDrive reads.
        /// </summary>
        protected override object NewDriveDynamicParameters()
        {
            return new NewDriveParameters();
        }

        /// <summary>
        /// Checks the drive, the bound dynamic parameters, the runtime and the root, in that order.
        /// The first failure is reported as a non-terminating error and null is returned, so no
        /// drive is created. On success the drive is rebuilt as a RuntimeDriveInfo that holds the
        /// runtime.
        /// </summary>
        protected override PSDriveInfo NewDrive(PSDriveInfo drive)
        {
            if (drive == null)
            {
                WriteError(new ErrorRecord(new ArgumentNullException("drive"), "NullDrive", ErrorCategory.InvalidArgument, null));
                return null;
            }

            NewDriveParameters dynamicParams = DynamicParameters as NewDriveParameters;
            if (dynamicParams == null)
            {
                WriteError(new ErrorRecord(new InvalidOperationException("Die dynamischen Parameter wurden nicht übergeben."), "NoDynamicParameters",
                                           ErrorCategory.InvalidOperation, null));
                return null;
            }

            if (dynamicParams.Runtime == null)
            {
                WriteError(new ErrorRecord(new NullReferenceException("Die übergebene Laufzeitumgebung ist null."), "NoConfiguration", ErrorCategory.InvalidArgument, null));
                return null;
            }

            if (string.IsNullOrEmpty(drive.Root))
            {
                WriteError(new ErrorRecord(new NullReferenceException("Die übergebene Wurzel ist null oder leer."), "NoRoot", ErrorCategory.InvalidArgument, null));
                return null;
            }

            return new RuntimeDriveInfo(drive, dynamicParams.Runtime);
        }

        /// <summary>
        /// Returns the drive unchanged, which lets PowerShell remove it without touching the
        /// runtime.
        /// </summary>
        protected override PSDriveInfo RemoveDrive(PSDriveInfo drive)
        {
            return drive;
        }

        protected override bool IsValidPath(string path)
        {
            // null ist kein gültiger Pfad
            if (path == null)
                return false;

            // Die Syntax des Pfads muss stimmen, der Pfad darf weder DirectPath sein, noch eine Drive, die nicht unsere ist.
            ShellPath shellPath = new ShellPath(path);
            // The 3 caps the segment count, so "R:\rt\g\n" passes and "R:\rt\g\n\p" fails. A path
            // with neither a drive nor a segment fails the syntax check inside IsValid.
            if (shellPath.IsValid(true, false, 3))
            {
                // Drive and provider names are compared with case-sensitive String.Equals. A path
                // that carries neither qualifier passes.
                if (!shellPath.IsDriveQualified || shellPath.Drive.Equals(PSDriveInfo.Name))
                    return !shellPath.IsProviderQualified || shellPath.Provider.Equals("DNRuntime");
            }

            return false;
        }

        /// <summary>
        /// Resolves the path one segment at a time, returning false at the first name that does not
        /// resolve and true once every segment has matched. Paths deeper than four segments never
        /// exist.
        /// </summary>
        protected override bool ItemExists(string path)
        {
            ShellPath shellPath = new ShellPath(path);

            string[] parts = shellPath.ProviderPathParts;

            if (shellPath.Level == 0)
                return true; // "\\" existiert immer

            // Each drive has only one runtime, so this succeeds only when the first segment
            // exactly equals its Name.
            IRuntime runtime = GetRuntime(parts[0]);
            if (runtime == null)
                return false;

            if (shellPath.Level == 1)
                return true; // "Runtime" existiert, wenn sie gefunden wird.

            IGraph graph = GetGraph(runtime, parts[1]);
            if (graph == null)
                return false;

            if (shellPath.Level == 2)
                return true; // "Runtime\Graph" existiert, wenn sie gefunden wird.

            INode node = GetNode(graph, parts[2]);
            if (node == null)
                return false;

            if (shellPath.Level == 3)
                return true; // "Runtime\Graph\Node" existiert, wenn sie gefunden wird.

            IPort port = GetPort(node, parts[3]);
            if (port == null)
                return false;

            if (shellPath.Level == 4)
                return true; // "Runtime\Graph\Node\Port" existiert, wenn sie gefunden wird.

            return false;
        }

        /// <summary>
        /// Writes the item the path names, with ports as leaf items and runtime, graph and node as
        /// containers. Root and over-deep paths match no case, so nothing is written for them.
        /// </summary>
        protected override void GetItem(string path)
        {
            ShellPath sp = new ShellPath(path);
            NavNodeType navNodeType = GetNavNodeType(sp);

            switch (navNodeType)
            {
                case NavNodeType.Runtime:
                    WriteItemObject(GetRuntime(sp), sp.Path, isContainer: true);
                    break;
                case NavNodeType.Graph:
                    WriteItemObject(GetGraph(sp), sp.Path, isContainer: true);
                    break;
                case NavNodeType.Node:
                    WriteItemObject(GetNode(sp), sp.Path, isContainer: true);
                    break;
                case NavNodeType.Port:
                    WriteItemObject(GetPort(sp), sp.Path, isContainer: false);
                    break;
            }
        }

        protected override void SetItem(string path, object value)
        {
            throw new NotSupportedException();
        }

        protected override void ClearItem(string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A graph path activates all nodes of that graph, and a node path activates only that
        /// node. A path whose item is not found does nothing, and every other level throws
        /// NotSupportedException.
        /// </summary>
        protected override void InvokeDefaultAction(string path)
        {
            ShellPath sp = new ShellPath(path);
            NavNodeType navNodeType = GetNavNodeType(sp);

            switch (navNodeType)
            {
                case NavNodeType.Graph:
                    IGraph graph = GetGraph(sp);
                    if (graph != null)
                    {
                        graph.ActivateNodes();
                    }
                    break;
                case NavNodeType.Node:
                    INode node = GetNode(sp);
                    if (node != null)
                    {
                        node.Activate();
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Root always reports children because it holds the runtime. Runtime, graph and node
        /// report whether their Children collection is non-empty, while ports and missing items
        /// report none.
        /// </summary>
        protected override bool HasChildItems(string path)
        {
            ShellPath sp = new ShellPath(path);
            NavNodeType navNodeType = GetNavNodeType(sp);

            switch (navNodeType)
            {
                case NavNodeType.Root:
                    return true;
                case NavNodeType.Runtime:
                    IRuntime runtime = GetRuntime(sp);
                    if (runtime == null)
                        return false;
                    return runtime.Children.Count > 0;

                case NavNodeType.Graph:
                    IGraph graph = GetGraph(sp);
                    if (graph == null)
                        return false;
                    return graph.Children.Count > 0;
                case NavNodeType.Node:
                    INode node = GetNode(sp);
                    if (node == null)
                        return false;
                    return node.Children.Count > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Emits the direct children of the path. With recurse it descends by calling itself with
        /// each child's path string, which is parsed again on entry.
        /// </summary>
        protected override void GetChildItems(string path, bool recurse)
        {
            // Checked on entry to every recursive call, so a stopped pipeline ends the walk before
            // the next level is listed.
            if (Stopping)
            {
                return;
            }

            ShellPath sp = new ShellPath(path);
            NavNodeType navNodeType = GetNavNodeType(sp);

            switch (navNodeType)
            {
                // The root has exactly one child, the drive's runtime, whose path is built by
                // appending its Name; for example, root "R:\" gives "R:\rt".
                case NavNodeType.Root:
                    string nPath = sp.AppendChild(Runtime.Name).Path;
                    WriteItemObject(Runtime, nPath, true);
                    if (recurse)
                    {
                        GetChildItems(nPath, true);
                    }
                    break;

                // Requires the runtime named by the path to exist, since its Children are read
                // directly; the graph and node cases below have the same requirement.
                case NavNodeType.Runtime:
                    IRuntime runtime = GetRuntime(sp);
                    foreach (IGraph graph in runtime.Children)
                    {
                        string gPath = sp.AppendChild(graph.Name).Path;
                        WriteItemObject(graph, gPath, true);
                        if (recurse)
                        {
                            GetChildItems(gPath, true);
                        }
                    }
                    break;

                case NavNodeType.Graph:
                    IGraph graphV = GetGraph(sp);
                    foreach (INode node in graphV.Children)
                    {
                        string nodeP = sp.AppendChild(node.Name).Path;
                        WriteItemObject(node, nodeP, true);
                        if (recurse)
                        {
                            GetChildItems(nodeP, true);
                        }
                    }
                    break;
                // Ports are leaves: they are written as non-containers, and recursion stops at
                // this level.
                case NavNodeType.Node:
                    INode nodeV = GetNode(sp);
                    foreach (IPort port in nodeV.Children)
                    {
                        string portP = sp.AppendChild(port.Name).Path;
                        WriteItemObject(port, portP, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the Name of the runtime, graph or node in place. Missing items are skipped, and
        /// ports or the root throw NotSupportedException.
        /// </summary>
        protected override void RenameItem(string path, string newName)
        {
            ShellPath sp = new ShellPath(path);
            NavNodeType navNodeType = GetNavNodeType(sp);

            switch (navNodeType)
            {
                case NavNodeType.Runtime:
                    IRuntime runtime = GetRuntime(sp);
                    if (runtime != null)
                    {
                        runtime.Name = newName;
                    }
                    break;
                case NavNodeType.Graph:
                    IGraph graph = GetGraph(sp);
                    if (graph != null)
                    {
                        graph.Name = newName;
                    }
                    break;
                case NavNodeType.Node:
                    INode node = GetNode(sp);
                    if (node != null)
                    {
                        node.Name = newName;
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Accepts only a node-level path. Its first two segments locate the graph and its third
        /// becomes the new node's name, so "rt\g\Sum" with type "Adder" adds an Adder node named
        /// Sum to graph g. If the graph is not found, nothing is added.
        /// </summary>
        protected override void NewItem(string path, string itemTypeName, object newItemValue)
        {
            ShellPath sp = new ShellPath(path);
            NavNodeType navNodeType = GetNavNodeType(sp);

            switch (navNodeType)
            {
                case NavNodeType.Node:
                    IGraph graph = GetGraph(sp);
                    if (graph != null)
                    {
                        INode node = CreateNodeFromTypeName(itemTypeName);
                        if (node != null)
                        {
                            node.Name = sp.ProviderPathParts[2];

                            graph.Children.Add(node);
                        }
                        else
                        {
                            throw new ArgumentException("Es wurde kein Kontentyp mit der Bezeichnung '" + itemTypeName + "' gefunden.");
                        }
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Scans the factory's wrappers in their listed order and creates an instance of the first
        /// one whose full type name, short type name or caption equals typeName by case-sensitive
        /// comparison. Null means no match, which NewItem turns into an ArgumentException.
        /// </summary>
        private INode CreateNodeFromTypeName(string typeName)
        {
            foreach (var wrapper in Runtime.NodeFactory.NodeTypeWrappers)
            {
                if (wrapper.Type.FullName.Equals(typeName) || wrapper.Type.Name.Equals(typeName) || wrapper.Caption.Equals(typeName))
                {
                    return Runtime.NodeFactory.CreateNodeInstance(wrapper.Type);
                }
            }

            return null;
        }

        /// <summary>
        /// Detaches a graph or node from its parent's Children collection without reading recurse.
        /// Missing items are skipped, and the runtime, ports or root throw NotSupportedException.
        /// </summary>
        protected override void RemoveItem(string path, bool recurse)
        {
            ShellPath sp = new ShellPath(path);
            NavNodeType navNodeType = GetNavNodeType(sp);

            switch (navNodeType)
            {
                case NavNodeType.Graph:
                    IGraph graph = GetGraph(sp);
                    if (graph != null)
                    {
                        graph.Parent.Children.Remove(graph);
                    }
                    break;
                case NavNodeType.Node:
                    INode node = GetNode(sp);
                    if (node != null)
                    {
                        node.Parent.Children.Remove(node);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Root is always a container. A runtime, graph or node path counts as one only if it
        /// resolves; an unresolved one throws NullReferenceException rather than returning false.
        /// Ports and over-deep paths are not containers.
        /// </summary>
        protected override bool IsItemContainer(string path)
        {
            ShellPath shellPath = new ShellPath(path);

            NavNodeType navNodeType = GetNavNodeType(shellPath);

            switch (navNodeType)
            {
                case NavNodeType.Root:
                    return true;
                case NavNodeType.Runtime:
                    {
                        if (GetRuntime(shellPath) == null)
                        {
                            throw new NullReferenceException();
                        }

                        return true;
                    }
                case NavNodeType.Graph:
                    {
                        if (GetGraph(shellPath) == null)
                        {
                            throw new NullReferenceException();
                        }
                        return true;
                    }
                case NavNodeType.Node:
                    {
                        if (GetNode(shellPath) == null)
                        {
                            throw new NullReferenceException();
                        }
                        return true;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Joins through ShellPath.AppendChild, so a parent without segments keeps its prefix as
        /// typed; for example, "R:\" and "rt" give "R:\rt".
        /// </summary>
        protected override string MakePath(string parent, string child)
        {
            ShellPath sp = new ShellPath(parent);
            return sp.AppendChild(child).Path;
        }

        /// <summary>
        /// The root argument is not used; ShellPath rebuilds the prefix from the parsed path and
        /// throws NotSupportedException for a path without segments.
        /// </summary>
        protected override string GetParentPath(string path, string root)
        {
            string result = new ShellPath(path).GetParentPath();

            return result;
        }

        /// <summary>
        /// Returns the last segment, or an empty string for a path without segments.
        /// </summary>
        protected override string GetChildName(string path)
        {
            ShellPath sp = new ShellPath(path);
            string result = sp.GetChildName();

            return result;
        }

        // =========================================================================================
        // UTILS

        private NavNodeType GetNavNodeType(ShellPath path)
        {
            // Level counts non-empty segments only, so "R:\rt\g" has two and maps to Graph.
            switch (path.Level)
            {
                case 0:
                    return NavNodeType.Root;
                case 1:
                    return NavNodeType.Runtime;
                case 2:
                    return NavNodeType.Graph;
                case 3:
                    return NavNodeType.Node;
                case 4:
                    return NavNodeType.Port;
                default:
                    return NavNodeType.Invalid;
            }
        }

        /// <summary>
        /// Because the drive holds one runtime, lookup is an exact comparison with its Name rather
        /// than a search.
        /// </summary>
        private IRuntime GetRuntime(string name)
        {
            if (!name.Equals(Runtime.Name))
                return null;

            return Runtime;
        }

        /// <summary>
        /// Requires at least one segment, or indexing the parts throws; the path overloads of
        /// GetGraph, GetNode and GetPort likewise need segments up to their own level.
        /// </summary>
        private IRuntime GetRuntime(ShellPath path)
        {
            return GetRuntime(path.ProviderPathParts[0]);
        }

        /// <summary>
        /// ContainsChildWithName is checked before the indexer, so an unknown name returns null
        /// without the indexer being used; GetNode and GetPort follow the same pattern.
        /// </summary>
        private IGraph GetGraph(IRuntime runtime, string name)
        {
            if (!runtime.ContainsChildWithName(name))
                return null;

            return runtime[name];
        }

        private IGraph GetGraph(IRuntime runtime, ShellPath path)
        {
            return GetGraph(runtime, path.ProviderPathParts[1]);
        }

        /// <summary>
        /// Resolves the runtime first and returns null if it is missing, so the segment-1 lookup
        /// runs only under an existing runtime; GetNode and GetPort chain the same way.
        /// </summary>
        private IGraph GetGraph(ShellPath path)
        {
            IRuntime runtime = GetRuntime(path);
            if (runtime == null)
                return null;

            return GetGraph(runtime, path);
        }

        private INode GetNode(IGraph graph, string name)
        {
            if (!graph.ContainsChildWithName(name))
                return null;

            return graph[name];
        }

        private INode GetNode(IGraph graph, ShellPath path)
        {
            return GetNode(graph, path.ProviderPathParts[2]);
        }

        private INode GetNode(ShellPath path)
        {
            IGraph graph = GetGraph(path);
            if (graph == null)
                return null;

            return GetNode(graph, path);
        }

        private IPort GetPort(INode node, string name)
        {
            if (!node.ContainsChildWithName(name))
                return null;

            return node[name];
        }

        private IPort GetPort(INode node, ShellPath path)
        {
            return GetPort(node, path.ProviderPathParts[3]);
        }

        /// <summary>
        /// Full chain for a port: runtime, graph, node, then port, returning null at the first
        /// missing level.
        /// </summary>
        private IPort GetPort(ShellPath path)
        {
            INode node = GetNode(path);
            if (node == null)
                return null;

            return GetPort(node, path);
        }
    }
}
