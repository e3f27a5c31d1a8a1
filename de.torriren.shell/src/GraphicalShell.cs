/*
 * Hosts a PowerShell runspace in a WinForms control. Entered lines are echoed, kept in the history
 * and chained onto one Task, so they run one after another on pool threads. Output and prompt
 * changes go through Post, which holds them until the output box has a handle and then uses
 * BeginInvoke. StartShell must run first, because commands, SetVariable and the prompt all use its
 * runspace.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace de.torriren.shell
{
    /// <summary>
    /// A console for a PowerShell runspace: the output above, the prompt and the typed command line
    /// below. Commands run one after the other on a worker thread; 'exit' raises Exit, Ctrl+C stops
    /// the running command, Up and Down walk the typed lines.
    /// </summary>
    public class GraphicalShell : UserControl
    {
        private readonly RichTextBox output;
        private readonly Label prompt;
        private readonly TextBox input;
        private readonly List<string> history = new List<string>();
        /// <summary>
        /// Equal to history.Count when past the last entry, so the first Up shows the newest line.
        /// </summary>
        private int historyIndex;

        private readonly List<Action> pending = new List<Action>();
        private bool handleReady;

        private readonly object sync = new object();
        /// <summary>
        /// A completed task seeds the chain, so the first command starts at once.
        /// </summary>
        private Task last = Task.FromResult(0);
        private Runspace runspace;
        /// <summary>
        /// Set on the worker thread and read on the UI thread when Ctrl+C is pressed.
        /// </summary>
        private volatile Pipeline running;

        public event EventHandler Exit;

        public GraphicalShell()
        {
            Font font = new Font(FontFamily.GenericMonospace, 9f);
            output = new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, BackColor = Color.Black, ForeColor = Color.Gainsboro, Font = font, BorderStyle = BorderStyle.None };
            input = new TextBox { Dock = DockStyle.Fill, BackColor = Color.Black, ForeColor = Color.White, Font = font, BorderStyle = BorderStyle.None };
            prompt = new Label { Dock = DockStyle.Left, AutoSize = true, BackColor = Color.Black, ForeColor = Color.White, Font = font, Text = "PS> " };
            Panel line = new Panel { Dock = DockStyle.Bottom, Height = input.PreferredHeight, BackColor = Color.Black };
            line.Controls.Add(input);
            line.Controls.Add(prompt);
            Controls.Add(output);
            // The Fill control is added before the edge-docked one, so the bottom line takes its
            // edge first and the output fills the rest; prompt and input follow the same rule.
            Controls.Add(line);
            ActiveControl = input;
            input.KeyDown += Input_KeyDown;
            output.Click += (s, e) => input.Focus();
            prompt.Click += (s, e) => input.Focus();
            output.HandleCreated += Output_HandleCreated;
            // Posts queue again while the handle is gone, for example during handle recreation.
            output.HandleDestroyed += (s, e) => { lock (pending) handleReady = false; };
        }

        /// <summary>
        /// Opens a runspace with the configuration the assembly names.
        /// </summary>
        public void StartShell(Assembly assembly)
        {
            runspace = RunspaceFactory.CreateRunspace(RunspaceConfiguration.Create(assembly.FullName));
            runspace.Open();
            UpdatePrompt();
        }

        public void SetVariable(string name, object value)
        {
            runspace.SessionStateProxy.SetVariable(name, value);
        }

        /// <summary>
        /// Queues the command behind those already queued and writes what it gives.
        /// </summary>
        public void InvokeAsync(CommandInfo command)
        {
            lock (sync)
            {
                // The lock keeps concurrent callers chained in call order; ContinueWith runs
                // whatever the previous task's outcome was.
                last = last.ContinueWith(t => Invoke(command));
            }
        }

        public void WriteLine(string text)
        {
            Write(text + "\n", Color.Empty);
        }

        private void Invoke(CommandInfo command)
        {
            Pipeline pipeline = runspace.CreatePipeline();
            // Lines typed by the user arrive as script, so pipes and several statements work.
            pipeline.Commands.Add(new Command(command.Command, command.IsScript, command.UseLocalScope));
            running = pipeline;
            try
            {
                // All results are written after Invoke returns, then the error stream.
                foreach (PSObject result in pipeline.Invoke())
                    WriteLine(Format(result.BaseObject));
                foreach (object error in pipeline.Error.ReadToEnd())
                    Write(error + "\n", Color.Red);
            }
            catch (Exception e)
            {
                Write(e.Message + "\n", Color.Red);
            }
            // Cleared so that a Ctrl+C after the command finishes stops nothing.
            running = null;
            UpdatePrompt();
        }

        /// <summary>
        /// An object's own text, or for one that has none its simple property values.
        /// </summary>
        private static string Format(object item)
        {
            if (item == null) return "";
            // The declaring type of ToString is object only when no type in the chain overrides
            // it. An int prints "5"; a plain class prints, for example, "Name: a  Size: 3".
            if (item.GetType().GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object)) return item.ToString();
            List<string> values = new List<string>();
            foreach (PropertyInfo property in item.GetType().GetProperties())
            {
                if (property.GetIndexParameters().Length > 0) continue;
                object value = property.GetValue(item, null);
                // Only null, string, primitive and enum values are shown; decimal, nested objects
                // and indexed properties are left out.
                if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
                    values.Add(property.Name + ": " + value);
            }
            return String.Join("  ", values.ToArray());
        }

        private void UpdatePrompt()
        {
            // The prompt text is built here, off the UI thread, so the posted action never touches
            // the runspace.
            string text = "PS " + runspace.SessionStateProxy.GetVariable("PWD") + "> ";
            Post(() => prompt.Text = text);
        }

        private void Write(string text, Color color)
        {
            Post(() =>
            {
                // Selects just the appended text to colour it, then collapses the caret to the end
                // and scrolls.
                int start = output.TextLength;
                output.AppendText(text);
                output.Select(start, output.TextLength - start);
                output.SelectionColor = color.IsEmpty ? output.ForeColor : color;
                output.Select(output.TextLength, 0);
                output.ScrollToCaret();
            });
        }

        private void Post(Action action)
        {
            lock (pending)
            {
                // The check and the Add share one lock with the flush, so no action can slip in
                // between and be lost or run out of order.
                if (!handleReady)
                {
                    pending.Add(action);
                    return;
                }
            }
            BeginInvoke(action);
        }

        /// <summary>
        /// Writes wait until the output has its handle, then run in order on its thread.
        /// </summary>
        private void Output_HandleCreated(object sender, EventArgs e)
        {
            lock (pending)
            {
                // The buffered actions run synchronously before handleReady is set, so later posts
                // queue behind them.
                foreach (Action action in pending) action();
                pending.Clear();
                handleReady = true;
            }
        }

        private void Input_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                string text = input.Text;
                input.Clear();
                WriteLine(prompt.Text + text);
                // Blank lines are echoed but neither stored nor run.
                if (text.Trim().Length == 0) return;
                history.Add(text);
                historyIndex = history.Count;
                // A whole-line, case-insensitive 'exit' never reaches the runspace.
                if (text.Trim().Equals("exit", StringComparison.OrdinalIgnoreCase))
                {
                    if (Exit != null) Exit(this, EventArgs.Empty);
                }
                else InvokeAsync(new CommandInfo(text, true, false));
            }
            else if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) && history.Count > 0)
            {
                e.SuppressKeyPress = true;
                // With 3 entries and the index at 3, Up gives 2; Up at 0 and Down at 2 stay put,
                // so Down never goes past the last entry.
                historyIndex = Math.Max(0, Math.Min(history.Count - 1, historyIndex + (e.KeyCode == Keys.Up ? -1 : 1)));
                input.Text = history[historyIndex];
                input.SelectionStart = input.TextLength;
            }
            else if (e.Control && e.KeyCode == Keys.C && input.SelectionLength == 0)
            {
                // A local copy, because the worker may null the field between the check and Stop.
                Pipeline pipeline = running;
                if (pipeline != null) pipeline.Stop();
            }
        }
    }
}
