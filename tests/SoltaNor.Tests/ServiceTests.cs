/*
 * Starts the service console program under mono as a child process and checks what it prints for
 * help, machine info, the parsed settings, a stored graph run to its end, and mistakes on the
 * command line. Run puts the system path and the shared workspace before each test's own
 * arguments, waits for the exit, requires exit code zero and returns standard output followed by
 * standard error. StoreTouchGraph builds a graph in an in-process runtime and stores it as XML in
 * that same workspace, so the program can load the graph from there. All tests share the one temp
 * workspace, and each test writes its files under its own name.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using SoltaNor.Core;
using SoltaNor.Core.Nodes;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>
	/// The console program (bin/SoltaNor.Service.exe) started as the README starts it; it reads
	/// its own command line, so it runs as a process.
	/// </summary>
	public class ServiceTests {
		/// <summary>
		/// Computed once for the class. CreateDirectory also returns a directory that already
		/// exists, so later runs reuse it and overwrite the files in it.
		/// </summary>
		static readonly string Workspace = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "soltanor-service-ws")).FullName;

		static string Run(string args) {
			// The bin folder goes to -sp and the workspace to -wsp, each quoted so that spaces
			// survive. The test's arguments are appended last, so a graph file name given by a
			// test stays the final argument.
			var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(BinFolder.Path, "SoltaNor.Service.exe") + "\" -sp \"" + BinFolder.Path + "\" -wsp \"" + Workspace + "\" " + args) {
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
			};
			// The Mono variable asks for path lookups to ignore case and accept either slash, so
			// Windows-style paths inside the stored graph still resolve.
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (var p = Process.Start(psi)) {
				// Both streams are read asynchronously before waiting, so a full pipe on either
				// one cannot block the child while the test waits for its exit.
				var output = p.StandardOutput.ReadToEndAsync();
				var err = p.StandardError.ReadToEndAsync();
				// One minute at most; on timeout the process is killed before the test is failed.
				if (!p.WaitForExit(60000)) {
					p.Kill();
					Assert.True(false, "the program did not end");
				}
				// Mistake reports also need exit code zero here. The whole output becomes the
				// failure message.
				Assert.True(p.ExitCode == 0, output.Result + err.Result);
				return output.Result + err.Result;
			}
		}

		[Fact]
		public void HelpListsTheOptionsAndRunsNothing() {
			// A graph file is given too, so the missing loading message shows that help stops
			// before running anything.
			var output = Run("-help graph.xml");
			foreach (var option in new[] { "-info", "-showsettings", "-systempath", "-input", "-exiton", "FLAG_NOT_SET", "-noMT" })
				Assert.Contains(option, output);
			Assert.DoesNotContain("Loading the graph", output);
		}

		[Fact]
		public void InfoShowsMachineAndVersions() {
			var output = Run("-info");
			Assert.Contains("Processors: ", output);
			Assert.Contains("SoltaNor.Service: 1.0.0.0", output);
		}

		[Fact]
		public void ShowSettingsShowsTheParsedCommandLine() {
			// The short forms -ss, -in and -eo are expected to give the same settings lines as the
			// long options that help lists. The second Run checks one input given without any
			// graph file.
			var output = Run("-ss -noMT -in count 5 -eo FLAG_VALID done graph.xml");
			Assert.Contains("Use Multi Threading: False", output);
			Assert.Contains("Exit On: FLAG_VALID", output);
			Assert.Contains("Exit Flag Name: done", output);
			Assert.Contains("Input 'count' = '5'", output);
			Assert.Contains("Program File: graph.xml", output);
			Assert.Contains("Input 'n' = '7'", Run("-ss -in n 7"));
		}

		/// <summary>
		/// A graph as the editor stores it: a shell command node (010) running the command (e.g.
		/// "touch") on its graph input "file", its process out-port into the flag "done".
		/// </summary>
		static string StoreTouchGraph(string command = "touch") {
			// The file is named after the command, so the touch graph and the failing-command
			// graph do not overwrite each other.
			var file = Path.Combine(Workspace, command + ".xml");
			using (var bus = new MessageBus("service-test"))
			using (var runtime = new Runtime(new DefaultConfiguration(BinFolder.Path, Workspace), bus)) {
				// Node types are registered first, because LoadNode below finds the shell node by
				// its type name.
				runtime.NodeFactory.RegisterAllAvailableNodes(new string[0], new string[0], true, false);
				var graph = new Graph();
				runtime.Children.Add(graph);
				INode shell = runtime.NodeFactory.LoadNode("SoltaNor.Lib.OS.NShellCommand"), flag = runtime.NodeFactory.LoadNode(typeof(NFlag));
				foreach (var node in new[] { shell, flag }) {
					node.OnInitPortDefaults();
					graph.Children.Add(node);
				}
				((InPort)shell["command"]).UpdateToken(new Token(command));
				((InPort)shell["trigger"]).UpdateToken(new Token(true));
				// Exposing args as the graph input "file" lets the program's "-input file <path>"
				// become the shell command's argument.
				shell["args"].IsSuperPort = true;
				shell["args"].SuperName = "file";
				((InPort)flag["name"]).UpdateToken(new Token("done"));
				// Saving waits for the graph's Death event, at most 10 seconds, so the flag's
				// activation has ended before the ports are connected and the graph is saved.
				var died = new ManualResetEvent(false);
				graph.Death += (s, e) => died.Set();
				flag.Activate(); // takes its name
				Assert.True(died.WaitOne(10000));
				// The shell node's process out-port drives the flag, so the flag becomes Valid
				// once the command has run. TryConnect returns false when the two ports cannot be
				// joined.
				Assert.True(shell["process"].TryConnect(flag["flag"]));
				new XmlGraphStorage(runtime, file).Store(graph);
			}
			return file;
		}

		[Theory]
		[InlineData("")]
		[InlineData("-exiton FLAG_VALID done")]
		public void AGraphFileRunsWithItsInputUntilTheExitCondition(string exitOn) {
			var graph = StoreTouchGraph();
			// The length keeps the two cases apart: an empty exitOn writes written0.txt, and
			// "-exiton FLAG_VALID done" (23 characters) writes written23.txt.
			var written = Path.Combine(Workspace, "written" + exitOn.Length + ".txt");
			// The file is deleted first, so its existence afterwards proves that this run created
			// it.
			File.Delete(written);
			var output = Run("-input file " + written + " " + exitOn + " " + graph);
			Assert.True(File.Exists(written), output);
			Assert.Contains("Flag changed: done = Valid", output);
			Assert.Contains("Shutting down", output);
		}

		/// <summary>The warning of a node whose command does not exist is printed.</summary>
		[Fact]
		public void ANodesWarningIsPrinted() {
			// The command cannot be started, yet Run still requires exit code zero, so the failure
			// must come back only as a printed warning.
			var output = Run("-input file x " + StoreTouchGraph("no-such-command"));
			Assert.Contains("[Warning]", output);
			Assert.Contains("Win32Exception", output);
		}

		[Theory]
		[InlineData("no-such-graph.xml", "The graph file was not found")]
		[InlineData("-bogus graph.xml", "Unknown option '-bogus'")]
		[InlineData("-exiton SOMETIME graph.xml", "Option -exiton needs")]
		public void MistakesAreReportedWithTheHelpOffer(string args, string report) {
			// Each mistake also needs exit code zero, because Run asserts it.
			var output = Run(args);
			Assert.Contains(report, output);
			Assert.Contains("Start with -help", output);
		}
	}
}
