/*
 * Event data that carries one Command, as raised by CommandSwitchGroup.Switched.
 */
using System;

namespace de.torriren.controls
{
    public class CommandEventArgs : EventArgs
    {
        public Command Command { get; private set; }

        public CommandEventArgs(Command value)
        { Command = value; }
    }
}
