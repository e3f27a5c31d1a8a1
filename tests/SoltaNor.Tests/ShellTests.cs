/*
 * Hosts a PowerShell runspace built from DNShell's assembly over a runtime that holds graph "g"
 * with one flag node named "flag", and drives the runtime and the configuration through provider
 * cmdlets. The constructor builds the runtime, opens the runspace, passes the runtime in as
 * $runtime, runs boot.ps1, requires it to run without errors and changes location into the
 * runtime. Run executes one command and keeps that pipeline's error records in a field, so each
 * assertion on errors refers to the latest call. xUnit makes a new instance for each test, so no
 * test sees another test's changes.
 */
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading;
using SoltaNor.Core;
using SoltaNor.Core.Nodes;
using SoltaNor.Shell;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>
	/// The editor's core shell: a runspace from DNShell's assembly, $runtime set to a runtime built
	/// as the editor builds it, scripts/boot.ps1 run; then commands typed as in the shell.
	/// </summary>
	public class ShellTests {
		readonly DefaultConfiguration config;
		readonly Runtime runtime;
		readonly IGraph graph;
		readonly INode flag;
		readonly Runspace shell;
		/// <summary>
		/// Replaced by every Run call; it holds only the errors of the last pipeline.
		/// </summary>
		object[] errors;

		public ShellTests() {
			BinFolder.Init();
			config = new DefaultConfiguration(BinFolder.Path, null);
			config.CheckFixConfiguration(MessageBus.DefaultInstance);
			runtime = new Runtime(config, MessageBus.DefaultInstance);
			runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
			graph = new Graph();
			graph.Name = "g";
			runtime.Children.Add(graph);
			flag = runtime.NodeFactory.CreateNodeInstance(typeof(NFlag));
			flag.Name = "flag";
			flag.OnInitPortDefaults();
			graph.Children.Add(flag);

			// Creating the configuration from the assembly name loads that assembly's cmdlets and
			// providers, such as the DNRuntime: and DNConfiguration: drives.
			shell = RunspaceFactory.CreateRunspace(RunspaceConfiguration.Create(typeof(DNShell).Assembly.FullName));
			shell.Open();
			shell.SessionStateProxy.SetVariable("runtime", runtime);
			// With isScript false the path is invoked as a command, so the script file runs by its
			// path.
			Run(System.IO.Path.Combine(config.ScriptsPath, "boot.ps1"), false);
			Assert.Empty(errors);
			// Later relative paths such as g\flag resolve from the runtime. The quotes keep the
			// runtime's name as one argument.
			Run("cd '" + runtime.Name + "'");
		}

		object[] Run(string command, bool isScript = true) {
			Pipeline pipeline = shell.CreatePipeline();
			// isScript true parses the text as a script, so several statements separated by a
			// newline run in one pipeline.
			pipeline.Commands.Add(new Command(command, isScript, true));
			// Unwrapping the PSObject wrappers lets Assert.Same compare the runtime's own
			// instances.
			object[] result = pipeline.Invoke().Select(o => o.BaseObject).ToArray();
			errors = pipeline.Error.ReadToEnd().ToArray();
			return result;
		}

		[Fact]
		public void ListsGraphsNodesAndPorts() {
			Assert.Same(runtime, Run("Get-ChildItem DNRuntime:\\").Single());
			Assert.Same(graph, Run("Get-ChildItem").Single());
			Assert.Same(flag, Run("dir g").Single());
			Assert.Equal(new[] { "name", "flag" }, Run("Get-ChildItem g\\flag").Cast<IPort>().Select(p => p.Name));
			// Counted from the checks above: the runtime, graph g, the flag node and its two ports
			// make 5.
			Assert.Equal(5, Run("Get-ChildItem DNRuntime:\\ -Recurse").Length);
		}

		[Fact]
		public void NewItemCreatesANodeByTypeNameAndRemoveItemRemovesIt() {
			Run("New-Item g\\flag2 -ItemType NFlag");
			Assert.IsType<NFlag>(graph["flag2"]);
			Run("Remove-Item g\\flag2");
			Assert.Empty(errors);
			Assert.False(graph.ContainsChildWithName("flag2"));
		}

		[Fact]
		public void RenameItemRenamesANode() {
			// The newline makes two statements; after cd g the name "flag" resolves inside the
			// graph.
			Run("cd g\nRename-Item flag signal");
			Assert.Equal("signal", flag.Name);
			Assert.Same(flag, Run("Get-Item signal").Single());
		}

		[Fact]
		public void InvokeItemActivatesTheNode() {
			Run("Invoke-Item g\\flag");
			Assert.Empty(errors);
			// The flag name is polled up to 100 times 50 ms, about 5 seconds, before it is
			// checked.
			for (int i = 0; i < 100 && ((NFlag)flag).FlagName == null; i++) Thread.Sleep(50);
			Assert.StartsWith("Flag_", ((NFlag)flag).FlagName);
		}

		[Fact]
		public void ConfigurationEntriesAreListedReadAndSet() {
			Assert.Contains("HelpPath", Run("Get-ChildItem DNConfiguration:\\").Cast<ConfigurationEntry>().Select(e => e.Name));
			Assert.Equal(config.SystemPath, Run("Get-Content DNConfiguration:\\SystemPath").Single());
			Run("Set-Content DNConfiguration:\\HelpPath '" + BinFolder.Path + "'");
			Assert.Equal(BinFolder.Path, config.HelpPath);
		}

		[Fact]
		public void MissingItemsAndWrongRequestsGiveErrors() {
			// A missing item gives an empty result and an ObjectNotFound error record rather than
			// an exception.
			Assert.Empty(Run("Get-Item g\\nothing"));
			Assert.Equal(ErrorCategory.ObjectNotFound, errors.Cast<ErrorRecord>().Single().Category);
			Run("Get-Content DNConfiguration:\\NoEntry");
			Assert.Equal(ErrorCategory.ObjectNotFound, errors.Cast<ErrorRecord>().Single().Category);
			Run("New-Item g\\n -ItemType NoSuchNode");
			Assert.Contains("NoSuchNode", errors.Cast<ErrorRecord>().Single().Exception.Message);
			// The entry exists but cannot be set, and the error record carries a
			// NotSupportedException.
			Run("Set-Content DNConfiguration:\\HasWorkspace True");
			Assert.IsType<System.NotSupportedException>(errors.Cast<ErrorRecord>().Single().Exception);
		}
	}
}
