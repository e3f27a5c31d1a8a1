// Stands in for Windows PowerShell (System.Management.Automation.Runspaces): a runspace with its
// variables, and pipelines of commands that CommandRunner carries out.
using System;
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
	public static class RunspaceFactory
	{
		public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration)
		{
			return new Runspace(runspaceConfiguration);
		}
	}

	public class Runspace : IDisposable
	{
		internal readonly CommandRunner Runner;

		internal Runspace(RunspaceConfiguration configuration)
		{
			RunspaceConfiguration = configuration;
			Runner = new CommandRunner();
			SessionStateProxy = new SessionStateProxy(Runner);
		}

		public RunspaceConfiguration RunspaceConfiguration { get; private set; }
		public SessionStateProxy SessionStateProxy { get; private set; }

		/// <summary>
		/// Starts the configuration's providers.
		/// </summary>
		public void Open()
		{
			Runner.Open(RunspaceConfiguration);
		}

		public Pipeline CreatePipeline()
		{
			return new Pipeline(Runner);
		}

		public Pipeline CreatePipeline(string command)
		{
			Pipeline pipeline = new Pipeline(Runner);
			pipeline.Commands.Add(new Command(command, true, false));
			return pipeline;
		}

		public void Close()
		{
			Runner.Drives.Clear();
		}

		public void Dispose()
		{
			Close();
		}
	}

	public class SessionStateProxy
	{
		private readonly CommandRunner runner;

		internal SessionStateProxy(CommandRunner runner)
		{
			this.runner = runner;
		}

		public void SetVariable(string name, object value)
		{
			lock (runner) runner.Variables[name] = value;
		}

		public object GetVariable(string name)
		{
			object value;
			lock (runner) return runner.Variables.TryGetValue(name, out value) ? value : null;
		}
	}

	/// <summary>
	/// A command: script text (run line by line), or a command name, which may be a script file.
	/// </summary>
	public class Command
	{
		public Command(string command, bool isScript, bool useLocalScope)
		{
			CommandText = command;
			IsScript = isScript;
			UseLocalScope = useLocalScope;
		}

		public string CommandText { get; private set; }
		public bool IsScript { get; private set; }

		/// <summary>
		/// Kept as given: the runner's commands set no variables, so there is no scope to keep.
		/// </summary>
		public bool UseLocalScope { get; private set; }
	}

	public class Pipeline
	{
		private readonly CommandRunner runner;

		internal Pipeline(CommandRunner runner)
		{
			this.runner = runner;
			Commands = new Collection<Command>();
			Error = new PipelineReader<object>();
		}

		public Collection<Command> Commands { get; private set; }

		/// <summary>
		/// The error records the last Invoke gave.
		/// </summary>
		public PipelineReader<object> Error { get; private set; }

		/// <summary>
		/// Runs the commands one after the other and returns what they wrote; errors go to Error.
		/// </summary>
		public Collection<PSObject> Invoke()
		{
			lock (runner)
			{
				runner.Begin();
				foreach (Command command in Commands)
				{
					if (command.IsScript) runner.RunScript(command.CommandText);
					else runner.RunCommand(command.CommandText);
				}
				foreach (ErrorRecord record in runner.Errors) Error.Items.Add(record);
				return new Collection<PSObject>(runner.Output);
			}
		}

		/// <summary>
		/// Asks the running commands to stop; providers see it in Stopping.
		/// </summary>
		public void Stop()
		{
			runner.Stopping = true;
		}
	}

	public class PipelineReader<T>
	{
		internal readonly Collection<T> Items = new Collection<T>();

		public int Count
		{
			get { return Items.Count; }
		}

		public Collection<T> ReadToEnd()
		{
			Collection<T> all = new Collection<T>(new System.Collections.Generic.List<T>(Items));
			Items.Clear();
			return all;
		}
	}
}
