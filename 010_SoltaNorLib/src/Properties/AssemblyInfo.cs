using SoltaNor.Core;

// Captions, groups and descriptions of the nodes come from the library's resources; the
// descriptor registers the library's type converters when the NodeFactory loads it.
[assembly: NodeInfoResourceClass(typeof(SoltaNor.Lib.Properties.Resources))]
[assembly: NodeLibDescriptor(typeof(SoltaNor.Lib.NodeLibDescriptor), "InitializeNodeLib")]
