using System.Diagnostics;
using System.IO;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>
	/// The console program (bin/SoltaNor.Service.exe) started as the README starts it; it reads
	/// its own command line, so it runs as a process.
	/// </summary>
	public class ServiceTests {
		static readonly string Workspace = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "soltanor-service-ws")).FullName;

		static string Run(string args) {
			var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(BinFolder.Path, "SoltaNor.Service.exe") + "\" -sp \"" + BinFolder.Path + "\" -wsp \"" + Workspace + "\" " + args) {
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
			};
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (var p = Process.Start(psi)) {
				var err = p.StandardError.ReadToEndAsync();
				var output = p.StandardOutput.ReadToEnd();
				Assert.True(p.WaitForExit(60000), "the program did not end");
				return output + err.Result;
			}
		}

		[Fact]
		public void HelpListsTheOptionsAndRunsNothing() {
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
			var output = Run("-ss -noMT -in count 5 -eo FLAG_VALID done graph.xml");
			Assert.Contains("Use Multi Threading: False", output);
			Assert.Contains("Exit On: FLAG_VALID", output);
			Assert.Contains("Exit Flag Name: done", output);
			Assert.Contains("Input 'count' = '5'", output);
			Assert.Contains("Program File: graph.xml", output);
		}

		[Theory]
		[InlineData("no-such-graph.xml", "The graph file was not found")]
		[InlineData("-bogus graph.xml", "Unknown option '-bogus'")]
		[InlineData("-exiton SOMETIME graph.xml", "Option -exiton needs")]
		public void MistakesAreReportedWithTheHelpOffer(string args, string report) {
			var output = Run(args);
			Assert.Contains(report, output);
			Assert.Contains("Start with -help", output);
		}
	}
}
