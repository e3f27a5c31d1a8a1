using System;
using System.IO;
using System.Reflection;
using Xunit;

// The test classes share the program's static registries and WinForms; they run one at a time,
// as the program uses them.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoltaNor.Tests {
	/// <summary>
	/// The build's output folder (bin/, with the node libraries in bin/nodelibs/). Node libraries
	/// are referenced without a copy; they are resolved from bin/nodelibs as the program loads them.
	/// </summary>
	static class BinFolder {
		public static readonly string Path = System.IO.Path.GetFullPath(System.IO.Path.Combine(
			System.IO.Path.GetDirectoryName(new Uri(typeof(BinFolder).Assembly.CodeBase).LocalPath), "..", "..", "..", "bin"));

		public static readonly string NodeLibs = System.IO.Path.Combine(Path, "nodelibs");

		static BinFolder() {
			AppDomain.CurrentDomain.AssemblyResolve += (s, e) => {
				var file = System.IO.Path.Combine(NodeLibs, new AssemblyName(e.Name).Name + ".dll");
				return File.Exists(file) ? Assembly.LoadFrom(file) : null;
			};
		}

		public static void Init() {
		}
	}
}
