using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SoltaNor.Core;
using SoltaNor.Core.Nodes;
using SoltaNor.Test;
using SoltaNor.WinApp;
using Xunit;

namespace SoltaNor.Tests {
	/// <summary>
	/// The editor's other screens, each through its own classes as the editor joins them, on the
	/// runtime of bin/ (its help folder, its node libraries).
	/// </summary>
	public class ScreensTests {
		public ScreensTests() {
			BinFolder.Init();
		}

		/// <summary>A node type whose constructor throws, for the test bench.</summary>
		public class NBroken : Node {
			public NBroken() {
				throw new InvalidOperationException("broken");
			}

			public override void Work() {
			}
		}

		[Fact]
		public void HelpListsTheShippedContentAndAGeneratedNodePage() {
			string dir = Path.Combine(Path.GetTempPath(), "help-" + Guid.NewGuid());
			Directory.CreateDirectory(dir);
			string content = File.ReadAllText(Path.Combine(BinFolder.Path, "help", "nodes", "content.xml"));
			File.WriteAllText(Path.Combine(dir, "content.xml"), content.Replace("<group caption=\"System\" description=\"index.html\"/>",
				"<group caption=\"System\" description=\"index.html\"><node>" + typeof(NFlag).FullName + "</node></group>"));
			new NodeHelpFileGenerator(typeof(NFlag)).WriteFile(Path.Combine(dir, typeof(NFlag).FullName + ".xml"));

			var reader = new HelpContentReader(dir);
			Assert.False(reader.Error);
			Assert.Equal(new[] { "Binary", "Logic", "Operators", "Trigonometry" },
				reader.Libraries.Single(l => l.Name == "SoltaNor.Lib").Groups.Single(g => g.Name == "Mathematics").Groups.Select(g => g.Name));
			NodeDescriptor node = reader.Libraries[0].Groups[0].Nodes.Single();
			Assert.Equal(NodeInfoAttribute.FromNode(typeof(NFlag)).Caption, node.Name);
			Assert.Equal(typeof(NFlag).FullName + ".xml", node.File);
		}

		[Fact]
		public void TestBenchRunsTheDefaultTestsAndReportsAThrowingTypeAsError() {
			var events = new List<TestEventArgs>();
			using (var bench = new TestBench(BinFolder.Path, null, null)) {
				bench.TestMessage += (s, e) => events.Add(e);
				bench.AddDefaultTestCases();
				bench.Test(typeof(NFlag));
				bench.Test(typeof(NBroken));
			}
			Assert.All(events.Where(e => e.NodeType == typeof(NFlag)), e => Assert.Equal(TestEventTyp.Info, e.EventType));
			TestEventArgs error = events.Single(e => e.EventType == TestEventTyp.Error);
			Assert.Equal(typeof(NBroken), error.NodeType);
			Assert.Equal("Instanz erzeugen", error.TestName);
		}
	}
}
