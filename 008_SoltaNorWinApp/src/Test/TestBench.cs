/*
 * Runs a set of checks against a node type and reports each result through events. Type tests
 * receive the Type itself. Instance tests receive a node that the NodeFactory creates inside a
 * fresh Graph, which is attached to the bench's own Runtime. Every check goes through Run, which
 * turns a null result into an Info "Bestanden.", a string into a Warning and an exception into an
 * Error. AddDefaultTestCases has to be called before Test; otherwise Test only creates and removes
 * the instance, between its TestStart and TestFinished events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.Ext.Visual;

namespace SoltaNor.Test
{
	/// <summary>
	/// Art einer Testmeldung.
	/// </summary>
	public enum TestEventTyp
	{
		Info,
		Warning,
		Error
	}

	/// <summary>
	/// Beginn, Ende oder Meldung eines Tests.
	/// </summary>
	public class TestEventArgs : EventArgs
	{
		public TestEventArgs(string testName, Type nodeType, TestEventTyp eventType, string message, Exception exception)
		{
			TestName = testName;
			NodeType = nodeType;
			EventType = eventType;
			Message = message;
			Exception = exception;
		}

		public string TestName { get; private set; }
		public Type NodeType { get; private set; }
		public TestEventTyp EventType { get; private set; }
		public string Message { get; private set; }
		public Exception Exception { get; private set; }
	}

	/// <summary>
	/// Prüfstand für Knotentypen. Typentests prüfen den Typ selbst, Instanztests einen Knoten
	/// dieses Typs in einem Graph der eigenen Laufzeitumgebung. Ein Test, der eine Ausnahme
	/// wirft, wird als Fehler gemeldet.
	/// </summary>
	public class TestBench : IDisposable
	{
		/// <summary>
		/// May be null; the Bedienfeld test then passes without showing anything.
		/// </summary>
		private readonly Control visualTestPanel;
		private readonly NodeFactory factory;
		private readonly List<KeyValuePair<string, Func<Type, string>>> typeTests = new List<KeyValuePair<string, Func<Type, string>>>();
		private readonly List<KeyValuePair<string, Func<INode, string>>> instanceTests = new List<KeyValuePair<string, Func<INode, string>>>();

		public event EventHandler<TestEventArgs> TestStart;
		public event EventHandler<TestEventArgs> TestFinished;
		public event EventHandler<TestEventArgs> TestMessage;

		public TestBench(string basePath, string userPath, Control visualTestPanel)
		{
			this.visualTestPanel = visualTestPanel;
			// The bench builds its own Runtime on a new MessageBus named "TestBench", the factory
			// creates nodes for this runtime, and Dispose releases both.
			Runtime = new Runtime(new DefaultConfiguration(basePath, userPath), new MessageBus("TestBench"));
			factory = new NodeFactory(Runtime);
		}

		public Runtime Runtime { get; private set; }

		/// <summary>Anzahl der seit dem Start ausgeführten Typentests.</summary>
		public int CountTypeTestCases { get; private set; }

		/// <summary>Anzahl der seit dem Start ausgeführten Instanztests.</summary>
		public int CountInstanceTestCases { get; private set; }

		/// <summary>
		/// Ein Test liefert <c>null</c>, wenn er bestanden ist, sonst eine Warnung.
		/// </summary>
		private void AddTypeTestCase(string name, Func<Type, string> test)
		{
			typeTests.Add(new KeyValuePair<string, Func<Type, string>>(name, test));
		}

		private void AddInstanceTestCase(string name, Func<INode, string> test)
		{
			instanceTests.Add(new KeyValuePair<string, Func<INode, string>>(name, test));
		}

		public void AddDefaultTestCases()
		{
			// GetConstructor with Type.EmptyTypes finds only a public parameterless constructor,
			// so a type whose constructors all take arguments gets the warning.
			AddTypeTestCase("Konstruktor", t => t.GetConstructor(Type.EmptyTypes) == null
				? "Kein öffentlicher parameterloser Konstruktor." : null);
			AddTypeTestCase("Knoteninfo", t =>
			{
				NodeInfoAttribute info = NodeInfoAttribute.FromNode(t);
				// A missing attribute and an empty caption give the same warning.
				return info == null || string.IsNullOrEmpty(info.Caption) ? "Keine Beschriftung." : null;
			});
			AddInstanceTestCase("Anschlüsse", n =>
			{
				var names = n.Children.Select(p => p.Name).ToList();
				// The empty-name check comes before the duplicate check, so a node with two
				// unnamed ports reports the missing name. For example, the names In, In, Out give
				// 2 distinct of 3, which produces the duplicate warning.
				if (names.Any(string.IsNullOrEmpty)) return "Ein Anschluss hat keinen Namen.";
				return names.Distinct().Count() != names.Count ? "Zwei Anschlüsse haben denselben Namen." : null;
			});
			AddInstanceTestCase("Duplizieren", n =>
			{
				// Only the port count is compared, not the names; the copy is disposed before the
				// result is returned.
				INode copy = n.Duplicate();
				bool same = copy.Children.Count == n.Children.Count;
				copy.Dispose();
				return same ? null : "Die Kopie hat andere Anschlüsse.";
			});
			AddInstanceTestCase("Aktivieren", n =>
			{
				// Activate hands the work to the thread pool; the test waits for its end (AfterActivation).
				var done = new ManualResetEvent(false);
				// The handler is attached before Activate, so an activation that finishes at once
				// still sets the event.
				n.AfterActivation += (s, e) => done.Set();
				n.Activate();
				// After 10000 ms (10 s) the thrown TimeoutException reaches Run and is reported as
				// an Error.
				if (!done.WaitOne(10000)) throw new TimeoutException("Die Aktivierung endete nicht.");
				return null;
			});
			AddInstanceTestCase("Bedienfeld", n =>
			{
				// An extension under that id that is not a NodeControlPanelExtension becomes null
				// through the cast, and the test then passes.
				var cpe = n.HasExtension(NodeControlPanelExtension.EXT_ID)
					? n.GetExtension(NodeControlPanelExtension.EXT_ID) as NodeControlPanelExtension : null;
				if (cpe == null || visualTestPanel == null) return null;
				visualTestPanel.Controls.Add(cpe.Control);
				cpe.OnShow();
				// Lets the panel process pending window messages while the control is shown.
				// Afterwards the control is hidden and removed, so the panel is empty for the next
				// node.
				Application.DoEvents();
				cpe.OnHide();
				visualTestPanel.Controls.Remove(cpe.Control);
				return null;
			});
		}

		/// <summary>
		/// Führt alle Typentests und, wenn sich ein Knoten erzeugen lässt, alle Instanztests aus.
		/// </summary>
		public void Test(Type nodeType)
		{
			Raise(TestStart, "Test", nodeType, TestEventTyp.Info, "Test gestartet.", null);
			foreach (var test in typeTests)
			{
				// The counts grow per test run, not per type: two type tests over three types give
				// 6.
				CountTypeTestCases++;
				Run(test.Key, nodeType, () => test.Value(nodeType));
			}
			// Stays null when creation fails. The instance tests are then skipped, but the graph
			// is still removed.
			INode node = null;
			IGraph graph = new Graph();
			Runtime.Children.Add(graph);
			Run("Instanz erzeugen", nodeType, () =>
			{
				// The factory reports a failing constructor to the message bus and gives null.
				node = factory.CreateNodeInstance(nodeType);
				if (node == null) throw new InvalidOperationException("Der Knoten ließ sich nicht erzeugen.");
				graph.Children.Add(node);
				return null;
			});
			if (node != null)
			{
				foreach (var test in instanceTests)
				{
					CountInstanceTestCases++;
					Run(test.Key, nodeType, () => test.Value(node));
				}
			}
			Run("Entfernen", nodeType, () =>
			{
				Runtime.Children.Remove(graph);
				graph.Dispose();
				return null;
			});
			Raise(TestFinished, "Test", nodeType, TestEventTyp.Info, "Test beendet.", null);
		}

		/// <summary>
		/// Catches every exception, so one failing test never stops the rest. The Error message
		/// carries e.Message and the exception itself.
		/// </summary>
		private void Run(string name, Type nodeType, Func<string> test)
		{
			try
			{
				string warning = test();
				if (warning == null)
					Raise(TestMessage, name, nodeType, TestEventTyp.Info, "Bestanden.", null);
				else
					Raise(TestMessage, name, nodeType, TestEventTyp.Warning, warning, null);
			}
			catch (Exception e)
			{
				Raise(TestMessage, name, nodeType, TestEventTyp.Error, e.Message, e);
			}
		}

		private void Raise(EventHandler<TestEventArgs> handler, string name, Type nodeType, TestEventTyp typ, string message, Exception e)
		{
			if (handler != null)
				handler(this, new TestEventArgs(name, nodeType, typ, message, e));
		}

		public void Dispose()
		{
			// The runtime is released first, then the MessageBus it was built on.
			Runtime.Dispose();
			Runtime.MsgBus.Dispose();
		}
	}
}
