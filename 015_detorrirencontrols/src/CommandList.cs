using System;

namespace de.torriren.controls {

    /// <summary>
    /// Erweitert die allgemeine Auflistbarkeit um Ereignisse bezogen auf die <see cref="Command">Befehle</see> der Liste.
    /// </summary>
    public class CommandList : ObservableList<Command> {

        #region Ereignisse

        /// <summary>
        /// Diese Ereignis tritt auf, wenn irgendein <see cref="Command"/> aus dieser Liste ausgelöst wird.
        /// </summary>
        public event EventHandler<CommandEventArgs> CommandAction;
        /// <summary>
        /// Diese Ereignis tritt auf, wenn irgendein <see cref="Command"/> aus dieser Liste den an- oder ausgeschalten Zustand wechselt.
        /// </summary>
        public event EventHandler<CommandEventArgs> CommandSwitchedChanged;
        /// <summary>
        /// Diese Ereignis tritt auf, wenn irgendein <see cref="Command"/> aus dieser Liste seine Verfügbarkeit wechselt.
        /// </summary>
        public event EventHandler<CommandEventArgs> CommandEnabledChanged;
        /// <summary>
        /// Diese Ereignis tritt auf, wenn irgendein <see cref="Command"/> aus dieser Liste seine Sichtbarkeit wechselt.
        /// </summary>
        public event EventHandler<CommandEventArgs> CommandVisibleChanged;

        /// <summary>
        /// Löst das Ereigins <see cref="CommandAction"/> aus.
        /// </summary>
        /// <param name="command">Verweis auf den <see cref="Command">Befehl</see>, der die jeweilige Aktion aufgelöst hat.</param>
        protected void OnCommandAction(Command command) {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null dereference.
            EventHandler<CommandEventArgs> d = CommandAction;
            if (d != null) d(this, new CommandEventArgs(command));
        }
        /// <summary>
        /// Löst das Ereigins <see cref="CommandSwitchedChanged"/> aus.
        /// </summary>
        /// <param name="command">Verweis auf den <see cref="Command">Befehl</see>, der die jeweilige Aktion aufgelöst hat.</param>
        protected void OnCommandSwitched(Command command) {
            EventHandler<CommandEventArgs> d = CommandSwitchedChanged;
            if (d != null) d(this, new CommandEventArgs(command));
        }
        /// <summary>
        /// Löst das Ereigins <see cref="CommandEnabledChanged"/> aus.
        /// </summary>
        /// <param name="command">Verweis auf den <see cref="Command">Befehl</see>, der die jeweilige Aktion aufgelöst hat.</param>
        protected void OnCommandEnabledChanged(Command command) {
            EventHandler<CommandEventArgs> d = CommandEnabledChanged;
            if (d != null) d(this, new CommandEventArgs(command));
        }
        /// <summary>
        /// Löst das Ereigins <see cref="CommandVisibleChanged"/> aus.
        /// </summary>
        /// <param name="command">Verweis auf den <see cref="Command">Befehl</see>, der die jeweilige Aktion aufgelöst hat.</param>
        protected void OnCommandVisibleChanged(Command command) {
            EventHandler<CommandEventArgs> d = CommandVisibleChanged;
            if (d != null) d(this, new CommandEventArgs(command));
        }

        /// <summary>
        /// Behandelt die Ereignisse von allen Mitgliedern der Liste.
        /// </summary>
        /// <param name="sender">Verweist auf den Sender des Ereignisses.</param>
        /// <param name="e">Verweist auf die Ereignisdaten.</param>
        private void Command_Action(object sender, EventArgs e) {
            // The cast assumes each command raises its events with itself as the sender; any other
            // sender throws here.
            OnCommandAction((Command)sender);
        }
        /// <summary>
        /// Behandelt die Ereignisse von allen Mitgliedern der Liste.
        /// </summary>
        /// <param name="sender">Verweist auf den Sender des Ereignisses.</param>
        /// <param name="e">Verweist auf die Ereignisdaten.</param>
        private void Command_SwitchedChanged(object sender, EventArgs e) {
            OnCommandSwitched((Command)sender);
        }
        /// <summary>
        /// Behandelt die Ereignisse von allen Mitgliedern der Liste.
        /// </summary>
        /// <param name="sender">Verweist auf den Sender des Ereignisses.</param>
        /// <param name="e">Verweist auf die Ereignisdaten.</param>
        private void Command_EnabledChanged(object sender, EventArgs e) {
            OnCommandEnabledChanged((Command)sender);
        }
        /// <summary>
        /// Behandelt die Ereignisse von allen Mitgliedern der Liste.
        /// </summary>
        /// <param name="sender">Verweist auf den Sender des Ereignisses.</param>
        /// <param name="e">Verweist auf die Ereignisdaten.</param>
        private void Command_VisibleChanged(object sender, EventArgs e) {
            OnCommandVisibleChanged((Command)sender);
        }
        
        #endregion
        #region Methoden

        /// <summary>
        /// Registriert sich als Beobachter der Ereignisse <see cref="Command.Action"/>, <see cref="Command.SwitchedChanged"/>, <see cref="Command.EnabledChanged"/> und <see cref="Command.VisibleChanged"/>.
        /// </summary>
        /// <param name="command">Verweis auf das Objekt, auf dem die Beobachtung stattfindet.</param>
        protected override void OnAdded(Command command) {
            // Each call subscribes again, so a command passed here twice forwards every change
            // twice until OnRemoved runs as often. These four lines must stay in step with
            // OnRemoved.
            command.Action += Command_Action;
            command.SwitchedChanged += Command_SwitchedChanged;
            command.EnabledChanged += Command_EnabledChanged;
            command.VisibleChanged += Command_VisibleChanged;
        }
        /// <summary>
        /// Entfernt sich als Beobachter der Ereignisse <see cref="Command.Action"/>, <see cref="Command.SwitchedChanged"/>, <see cref="Command.EnabledChanged"/> und <see cref="Command.VisibleChanged"/>.
        /// </summary>
        /// <param name="command">Verweis auf das Objekt, auf dem die Beobachtung stattfindet.</param>
        protected override void OnRemoved(Command command) {
            // Without this, a removed command would keep raising the list's events, and its
            // handlers would keep the list reachable for as long as the command lives.
            command.Action -= Command_Action;
            command.SwitchedChanged -= Command_SwitchedChanged;
            command.EnabledChanged -= Command_EnabledChanged;
            command.VisibleChanged -= Command_VisibleChanged;
        }

        #endregion
        #region Hilfsmethoden

        /// <summary>
        /// Index counts separators from 1, so 1 inserts before the first separator. Zero, a
        /// negative index or one larger than the number of separators matches none and appends at
        /// the end. Example: in [A, Sep, B, Sep, C], index 2 stops at position 3, giving [A, Sep,
        /// B, new, Sep, C].
        /// </summary>
        public void InsertBeforeSeparator(int index, Command command) {
            int i = 0;
            int j = 0;
            while (i < Count) {
                if (this[i] is CommandSeparator) {
                    // Only separators advance the count, so ordinary commands between them never
                    // shift which separator is chosen.
                    j++;
                    if (j == index) break;
                }
                i++;
            }
            // The loop leaves i equal to Count exactly when no separator matched.
            if (i < Count) Insert(i, command);
            else Add(command);
        }

        #endregion

    }
}
