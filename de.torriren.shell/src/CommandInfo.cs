namespace de.torriren.shell
{
    /// <summary>
    /// A command for the shell: script text, or a command name (a script file's path is one).
    /// </summary>
    public class CommandInfo
    {
        public CommandInfo(string command, bool isScript, bool useLocalScope)
        {
            Command = command;
            IsScript = isScript;
            UseLocalScope = useLocalScope;
        }

        public string Command { get; private set; }

        public bool IsScript { get; private set; }

        public bool UseLocalScope { get; private set; }
    }
}
