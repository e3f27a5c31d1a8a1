/*
 * Keeps a set of commands as mutually exclusive switches. Adding a command subscribes the group to
 * its Action event. Each action then goes through SwitchTo, which sets Switched on the acting
 * command, clears it on every other command and raises Switched.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace de.torriren.controls
{
    public class CommandSwitchGroup
    {

        public event EventHandler<CommandEventArgs> Switched;

        public Command ActiveCommand { get; private set; }

        private readonly List<Command> commands = new List<Command>();

        public CommandSwitchGroup()
        {
            ActiveCommand = null;
        }

        public void Add(Command command)
        {
            if (command == null) throw new ArgumentNullException("command");
            // Marks the command as a switch with AutoSwitch off. Its switched state is then set
            // here in SwitchTo.
            command.IsSwitch = true;
            command.AutoSwitch = false;
            command.Action += command_Action;
            commands.Add(command);
        }

        public void Remove(Command command)
        {
            command.Action -= command_Action;
            commands.Remove(command);
        }

        public bool Contains(Command command)
        {
            return commands.Contains(command);
        }

        private void command_Action(object sender, EventArgs e)
        {
            SwitchTo((Command)sender);
        }

        public void SwitchTo(Command command)
        {
            // Selecting the already active command does nothing and raises no event. Passing null,
            // or a command outside the group, clears the Switched flag of every member.
            if (ActiveCommand == command) return;
            foreach (Command c in commands)
            {
                c.Switched = (c == command);
            }
            ActiveCommand = command;
            if (Switched != null) Switched(this, new CommandEventArgs(command));
        }
    }
}
