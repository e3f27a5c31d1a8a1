using SoltaNor.Core;

// Node captions, groups and descriptions are read from this library's resources.
[assembly: NodeInfoResourceClass(typeof(SoltaNor.Lib.Cockpit.Properties.Resources))]
