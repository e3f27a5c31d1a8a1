/*
 * Reads the command line once, in the constructor, into read-only settings for the console
 * service. Defaults come first: the system path is the current directory unless DN_SYSTEM is set,
 * and the workspace is a SoltaNors folder in the personal folder unless DN_WORKSPACE is set. Parse
 * reads the options from left to right, and each call returns the position after what it consumed.
 * Problems are collected as messages rather than thrown, and HasParseError reports whether any
 * were collected. When parsing stops before the end, the last argument becomes the startup file.
 */
using SoltaNor.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SoltaNor.Service
{
    /// <summary>
    /// DEATH ends the run when the graph dies; the FLAG_ values end it when the named flag reaches
    /// NotSet, Invalid or Valid.
    /// </summary>
    internal enum ExitCriteria
    {
        DEATH, FLAG_NOT_SET, FLAG_INVALID, FLAG_VALID
    }

    class StartupSettings
    {
        /// <summary>
        /// True once Parse has recorded at least one message; Program then skips the run.
        /// </summary>
        public bool HasParseError
        {
            get { return errors.Count > 0; }
        }

        /// <summary>
        /// Each collected message on its own line, in the order the messages were found.
        /// </summary>
        public String ParseErrorMsg
        {
            get
            {
                var b = new StringBuilder();
                foreach (var str in this.errors)
                {
                    b.AppendLine(str);
                }
                return b.ToString();
            }
        }

        /// <summary>
        /// Names of environment variables that replace the default system and workspace paths; -sp
        /// and -wsp, parsed afterwards, replace them again.
        /// </summary>
        public const string ENV_VAR_SYSTEM_PATH = "DN_SYSTEM";
        public const string ENV_VAR_WORKSPACE_PATH = "DN_WORKSPACE";

        private bool noUI = false;

        public bool NoUI
        {
            get { return noUI; }
        }

        private bool helptext = false;

        public bool HelpText
        {
            get { return helptext; }
        }

        private bool info = false;

        public bool Info
        {
            get { return info; }
        }

        private bool showSettings = false;

        public bool ShowSettings
        {
            get { return showSettings; }
        }

        /// <summary>
        /// Assigned only in the constructor; it stays null when no argument is left after the
        /// options, which Program treats as a reason not to run.
        /// </summary>
        private readonly String startupFile;

        public String StartupFile
        {
            get { return startupFile; }
        }

        private string systemPath;

        public string SystemPath
        {
            get { return systemPath; }
        }

        private string workspacePath;

        public string WorkspacePath
        {
            get { return workspacePath; }
        }

        /// <summary>
        /// Parse appends a message here for each problem instead of throwing.
        /// </summary>
        private readonly List<String> errors = new List<string>();

        private readonly List<String> addLibPaths = new List<string>();

        /// <summary>
        /// ToArray returns a new array on each read, so callers cannot change the stored list
        /// through it.
        /// </summary>
        public string[] AdditionalLibPaths
        {
            get { return this.addLibPaths.ToArray(); }
        }

        private readonly List<String> addLibs = new List<string>();

        public string[] AdditionalLibs
        {
            get { return this.addLibs.ToArray(); }
        }

        private bool noSystemLibs = false;

        public bool NoSystemLibs
        {
            get { return noSystemLibs; }
        }

        private bool noWorkspaceLibs = false;

        public bool NoWorkspaceLibs
        {
            get { return noWorkspaceLibs; }
        }

        /// <summary>
        /// DEATH by default, so without -exiton the run ends when the graph dies.
        /// </summary>
        private ExitCriteria exitCriteria = ExitCriteria.DEATH;

        public ExitCriteria ExitCriteria
        {
            get { return exitCriteria; }
        }

        /// <summary>
        /// Stays null unless -exiton names a FLAG_ criterion and a flag name follows it.
        /// </summary>
        private string exitFlagName = null;

        public string ExitFlagName
        {
            get { return exitFlagName; }
        }

        private bool logError = true;

        public bool LogError
        {
            get { return logError; }
        }

        private bool logWarning = true;

        public bool LogWarning
        {
            get { return logWarning; }
        }

        private bool logInfo = true;

        public bool LogInfo
        {
            get { return logInfo; }
        }

        /// <summary>
        /// Verbose is the only log level that is off by default.
        /// </summary>
        private bool logVerbose = false;

        public bool LogVerbose
        {
            get { return logVerbose; }
        }

        private bool multiThreading = true;

        public bool UseMultiThreading
        {
            get { return multiThreading; }
        }

        /// <summary>
        /// At least two: a single-processor machine gets 2, and an eight-processor machine gets 8.
        /// -threadpool replaces it with the parsed number as given.
        /// </summary>
        private int threadCount = Math.Max(2, Environment.ProcessorCount); 

        public int ThreadCount
        {
            get { return threadCount; }
        }


        /// <summary>
        /// Maps each super input name to its raw string value; ConsoleCore converts the value to
        /// the port's type later.
        /// </summary>
        private readonly Dictionary<String, String> superInput = new Dictionary<string, string>();

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<String, String> SuperInputs
        {
            get { return superInput; }
        }

        public StartupSettings()
        {
            // The arguments come from DefaultConfiguration rather than from Main's args parameter.
            String[] args = DefaultConfiguration.GetCommandLineArguments();
            systemPath = Environment.CurrentDirectory;

            var envsys = Environment.GetEnvironmentVariable(ENV_VAR_SYSTEM_PATH);
            if (envsys != null)
            {
                systemPath = envsys;
            }

            workspacePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            workspacePath = Path.Combine(workspacePath, "SoltaNors");

            var envWorkspace = Environment.GetEnvironmentVariable(ENV_VAR_WORKSPACE_PATH);
            if (envWorkspace != null)
            {
                workspacePath = envWorkspace;
            }

            // With no arguments, only the path defaults are set and StartupFile stays null.
            if (args.Length == 0)
                return;

            int startpos;
            int pos = 0;
            // The loop ends when a call consumes nothing (a token without a dash, or some options
            // missing their value) or when all arguments are used. For example, with [-noui, -i,
            // prog.xml] the position goes 0, 1, 2, then Parse(2) returns 2 and the loop stops.
            do
            {
                startpos = pos;
                pos = Parse(args, pos);
            } while (pos > startpos && pos < args.Length);

            // The startup file is taken from the last argument, not from the position where
            // parsing stopped, and arguments between that position and the end are not read as
            // options. Surrounding quotes and whitespace are trimmed.
            if (pos < args.Length)
            {
                startupFile = args[args.Length - 1];
                startupFile = startupFile.Trim(new char[] { '\'', '"', ' ', '\t', '\n', '\r' });
                // A leading @ points into the workspace projects folder: "@demo.xml" becomes the
                // workspace path combined with projects\demo.xml.
                if (startupFile.StartsWith("@"))
                {
                    startupFile = Path.Combine(workspacePath, "projects\\" + startupFile.Substring(1));
                }
            }
        }

        private void Error(String msg)
        {
            errors.Add(msg);
        }

        /// <summary>
        /// Reads the option at pos and returns the index after what it used. The switch compares
        /// exact strings, so case matters, and "-noerror" lands in the default branch. Options that
        /// take a value first step pos forward, so the check args.Length &gt; pos tests whether
        /// that value exists.
        /// </summary>
        private int Parse(string[] args, int pos)
        {
            switch (args[pos])
            {
                case "-noui":
                    noUI = true;
                    return pos + 1;

                case "-help":
                case "-h":
                case "-?":
                    helptext = true;
                    return pos + 1;

                case "-i":
                case "-info":
                    this.info = true;
                    return pos + 1;

                case "-ss":
                case "-showsettings":
                    showSettings = true;
                    return pos + 1;

                case "-sp":
                case "-systempath":
                    // A missing value returns the advanced pos, which equals args.Length here, so
                    // the constructor's loop ends without a startup file.
                    pos++;
                    if (args.Length > pos)
                    {
                        systemPath = args[pos];
                        return pos + 1;
                    }
                    else
                    {
                        Error(Properties.Resources.ERR_systempath_1);
                        return pos;
                    }
                case "-wsp":
                case "-workspacepath":
                    pos++;
                    if (args.Length > pos)
                    {
                        workspacePath = args[pos];
                        return pos + 1;
                    }
                    else
                    {
                        Error(Properties.Resources.ERR_workspacepath_1);
                        return pos;
                    }
                case "-alp":
                case "-addlibpath":
                    pos++;
                    if (args.Length > pos)
                    {
                        addLibPaths.Add(args[pos]);
                        return pos + 1;
                    }
                    else
                    {
                        Error(Properties.Resources.ERR_addlibpath_1);
                        return pos;
                    }
                case "-lib":
                case "-addlib":
                    pos++;
                    if (args.Length > pos)
                    {
                        addLibs.Add(args[pos]);
                        return pos + 1;
                    }
                    else
                    {
                        Error(Properties.Resources.ERR_addlib_1);
                        return pos;
                    }

                case "-nosl":
                case "-nosystemlibs":
                    this.noSystemLibs = true;
                    return pos + 1;

                case "-nowsl":
                case "-noworkspacelibs":
                    this.noWorkspaceLibs = true;
                    return pos + 1;

                case "-noERROR":
                    this.logError = false;
                    return pos + 1;

                case "-noWARNING":
                    this.logWarning = false;
                    return pos + 1;

                case "-noINFO":
                    this.logInfo = false;
                    return pos + 1;

                case "-verbose":
                    this.logVerbose = true;
                    return pos + 1;

                case "-noMT":
                    this.multiThreading = false;
                    return pos + 1;

                // On a non-numeric value, the error is recorded and the value's index is returned;
                // the next Parse call sees that value again, and a value without a dash then ends
                // the loop.
                case "-tp":
                case "-threadpool":
                    pos++;
                    if (args.Length > pos)
                    {
                        try
                        {
                            threadCount = int.Parse(args[pos]);
                            return pos + 1;
                        }
                        catch (FormatException)
                        {
                            Error(Properties.Resources.ERR_threadpool_1);
                            return pos;
                        }
                    }
                    else
                    {
                        Error(Properties.Resources.ERR_threadpool_1);
                        return pos;
                    }
                // Takes two following tokens, name then value, each with one matching pair of
                // outer quotes removed; args.Length > pos + 1 checks that both exist. An empty
                // name is an error, but both tokens are still skipped. Dictionary.Add throws
                // ArgumentException if the same name was given earlier.
                case "-in":
                case "-input":
                    pos++;
                    if (args.Length > pos + 1)
                    {
                        var name = TrimFirstQuote(args[pos]);
                        pos++;
                        var value = TrimFirstQuote(args[pos]);
                        if (name.Length > 0)
                        {
                            this.superInput.Add(name, value);
                            return pos + 1;
                        }
                        else
                        {
                            Error(Properties.Resources.ERR_input_1u2);
                            return pos + 1;
                        }
                    }
                    else
                    {
                        Error(Properties.Resources.ERR_input_1u2);
                        return pos + 1;
                    }

                // The criterion must match an ExitCriteria name exactly; Enum.Parse here is
                // case-sensitive, so "death" raises ArgumentException and records an error. FLAG_
                // criteria need one more token: "-eo FLAG_VALID done" sets the criterion and the
                // flag name "done" and returns the index after "done".
                case "-eo":
                case "-exiton":
                    pos++;
                    if (args.Length > pos)
                    {
                        var name = args[pos];
                        try
                        {
                            this.exitCriteria = (ExitCriteria)Enum.Parse(typeof(ExitCriteria), name);
                            if (this.exitCriteria == ExitCriteria.FLAG_VALID || this.exitCriteria == ExitCriteria.FLAG_INVALID || this.exitCriteria == ExitCriteria.FLAG_NOT_SET)
                            {
                                pos++;
                                if (args.Length > pos)
                                {
                                    this.exitFlagName = TrimFirstQuote(args[pos]);
                                    return pos + 1;
                                }
                                else
                                {
                                    Error(Properties.Resources.ERR_exiton_2);
                                    return pos;
                                }
                            }
                            else
                            {
                                return pos + 1;
                            }
                        }
                        catch (ArgumentException)
                        {
                            Error(Properties.Resources.ERR_exiton_1);
                            return pos + 1;
                        }
                    }
                    else
                    {
                        Error(Properties.Resources.ERR_exiton_1);
                        return pos;
                    }

                // An unknown dash token is recorded as an error and skipped; any other token
                // returns pos unchanged, which ends option parsing.
                default:
                    if (args[pos].StartsWith("-"))
                    {
                        Error(Properties.Resources.ERR_default + " '" + args[pos] + "'.");
                        return pos + 1;
                    }
                    else
                        return pos;
            }
        }

        /// <summary>
        /// Trims whitespace, then strips quotes only when the same quote character is at both ends:
        /// 'a b' becomes a b, while 'abc stays unchanged. Trim removes every repeated quote at each
        /// end, so ''x'' becomes x.
        /// </summary>
        private static string TrimFirstQuote(string value)
        {
            value = value.Trim();
            if (value.StartsWith("'") && value.EndsWith("'"))
            {
                value = value.Trim(new char[] { '\'' });
            }
            else if (value.StartsWith("\"") && value.EndsWith("\""))
            {
                value = value.Trim(new char[] { '"' });
            }
            return value;
        }

        /// <summary>
        /// Text dump of the effective settings for -ss. The negative switches are shown inverted,
        /// so NoUI true prints as Show UI: False. The flag name line appears only for FLAG_
        /// criteria, and one line is added for each extra library path, library and input.
        /// </summary>
        public override string ToString()
        {
            var b = new StringBuilder();

            b.Append("Show Help: ");
            b.Append(this.helptext);
            b.AppendLine();

            b.Append("Show Info: ");
            b.Append(this.info);
            b.AppendLine();


            b.Append("Show UI: ");
            b.Append(!this.noUI);
            b.AppendLine();

            b.Append("Show Messages: ");
            var bl = new List<string>();
            if (logError)
                bl.Add("ERROR");
            if (logWarning)
                bl.Add("WARNING");
            if (logInfo)
                bl.Add("INFO");
            if (logVerbose)
                bl.Add("VERBOSE");
            b.Append(string.Join(", ", bl.ToArray()));
            b.AppendLine();

            b.Append("Use Multi Threading: ");
            b.Append(multiThreading);
            b.AppendLine();

            b.Append("Thread Pool: ");
            b.Append(threadCount);
            b.AppendLine();

            b.Append("Exit On: ");
            b.Append(Enum.GetName(typeof(ExitCriteria), exitCriteria));
            b.AppendLine();

            if (this.exitCriteria == ExitCriteria.FLAG_VALID || this.exitCriteria == ExitCriteria.FLAG_INVALID || this.exitCriteria == ExitCriteria.FLAG_NOT_SET)
            {
                b.Append("Exit Flag Name: ");
                b.Append(exitFlagName);
                b.AppendLine();
            }


            b.Append("Base Path: ");
            b.Append(systemPath);
            b.AppendLine();

            b.Append("User Path: ");
            b.Append(workspacePath);
            b.AppendLine();

            b.Append("Program File: ");
            b.Append(startupFile);
            b.AppendLine();

            b.Append("Use System Libraries: ");
            b.Append(!noSystemLibs);
            b.AppendLine();

            b.Append("Use Workspace Libraries: ");
            b.Append(!noWorkspaceLibs);
            b.AppendLine();

            foreach (var s in this.addLibPaths)
            {
                b.Append("Additional Lib Path: ");
                b.Append(s);
                b.AppendLine();
            }

            foreach (var s in this.addLibs)
            {
                b.Append("Additional Library: ");
                b.Append(s);
                b.AppendLine();
            }

            foreach (var s in this.superInput)
            {
                b.AppendLine("Input '" + s.Key + "' = '" + s.Value + "'");
            }

            return b.ToString();
        }

    }

}
