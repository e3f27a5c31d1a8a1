/*
 * Collects the application's startup options from the environment and the command line. The
 * constructor first sets default system and workspace paths and lets the two environment variables
 * replace them. It then walks the arguments with Parse, which applies one switch per call and
 * returns the index to continue from. Later settings override earlier ones, and the results are
 * exposed through read-only properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp
{
    internal class StartupSettings
    {
        #region fields

        private string systemPath;
        private string workspacePath;
        private bool noSystemLibs;
        private bool noUserLibs;
        private readonly string startupFile;
        private bool startupHelp;
        private bool startupTest;
        private bool log;
        private bool useShell;
        /// <summary>
        /// Filled in command-line order; duplicates are kept.
        /// </summary>
        private readonly List<string> addLibPaths = new List<string>();
        private readonly List<string> addLibs = new List<string>();
        /// <summary>
        /// On by default; only -ns or -nosplash turns it off.
        /// </summary>
        private bool splashForm = true;
        #endregion

        #region ctor

        internal StartupSettings(string[] args)
        {
            // Defaults are set before parsing, so environment values beat the executable folder
            // and command-line switches beat both.
            this.systemPath = Application.StartupPath;

            string envV = Environment.GetEnvironmentVariable(ENV_VAR_BASEPATH);
            if (envV != null)
                this.systemPath = envV;

            // The default workspace is a SoltaNors folder under the user's documents folder.
            this.workspacePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SoltaNors");

            envV = Environment.GetEnvironmentVariable(ENV_VAR_USERPATH);
            if (envV != null)
                this.workspacePath = envV;

            // With no arguments, startupFile stays null and all switches keep their defaults.
            if (args.Length == 0)
                return;

            // Each Parse call returns the next position. An argument without a leading dash makes
            // no progress: it is taken as the startup file and parsing goes on after it, so with
            // {"a.dn", "-log"} StartupFile = "a.dn" and the log switch applies. The last such
            // argument wins.
            int i, i2 = 0;
            string file = null;
            do
            {
                i = i2; 
                // A switch that needs a value but is the last argument returns args.Length, which
                // ends the loop. For {"-log", "-sp"}, the second call returns 2 and systemPath
                // keeps its earlier value.
                i2 = this.Parse(args, i2);
                if (i2 == i)
                    file = args[i2++];
            }
            while (i2 > i && i2 < args.Length);
            this.startupFile = file;
        }

        #region parse

        private int Parse(string[] args, int pos)
        {
            // Reads args[pos] with no bounds check. Callers only pass pos below args.Length, since
            // the loop tests i2 < args.Length and the first call runs only when args is non-empty.
            switch(args[pos])
            {
                case "-sp":
                case "-systempath":
                    pos++;
                    // Value-taking switches consume the next argument. Without one they break to
                    // the final return, with pos already moved past the switch.
                    if (args.Length > pos)
                    {
                        this.systemPath = args[pos];
                        return pos + 1;
                    }

                    break;

                case "-wsp":
                case "-workspacepath":
                    pos++;
                    if (args.Length > pos)
                    {
                        this.workspacePath = args[pos];
                        return pos + 1;
                    }
                    break;

                case "-nows":
                case "-noworkspace":
                    // Clears the workspace path, but a later -wsp sets it again: for {"-nows",
                    // "-wsp", "x"}, WorkspacePath ends as "x".
                    this.workspacePath = null;
                    return pos + 1;

                case "-alp":
                case "-addlibpath":
                    pos++;
                    if (args.Length > pos)
                    {
                        addLibPaths.Add(args[pos]);
                        return pos + 1;
                    }
                    break;

                case "-lib":
                case "-addlib":
                    pos++;
                    if (args.Length > pos)
                    {
                        addLibs.Add(args[pos]);
                        return pos + 1;
                    }
                    break;

                case "-nosl":
                case "-nosyslibs":
                    this.noSystemLibs = true;
                    return pos + 1;

                case "-nowsl":
                case "-noworkspacelibs":
                    this.noUserLibs = true;
                    return pos + 1;

                case "-h":
                case "-help":
                    this.startupHelp = true;
                    return pos + 1;

                case "-t":
                case "-test":
                    this.startupTest = true;
                    return pos + 1;

                case "-ns":
                case "-nosplash":
                    this.splashForm = false;
                    return pos + 1;

                case "-log":
                    this.log = true;
                    return pos + 1;

                case "-shell":
                    this.useShell = true;
                    return pos + 1;

                default:
                    // Unknown dash switches and null entries are skipped. Anything else is a
                    // positional argument.
                    if (args[pos] != null && !args[pos].StartsWith("-"))
                        return pos;
                    return pos + 1;
            }
            // Reached only by a value-taking switch at the end of args, where pos is then
            // args.Length.
            return pos;
        }
        #endregion

        #endregion

        #region const

        /// <summary>
        /// Names of the environment variables the constructor reads. When set, they replace the
        /// default system and workspace paths.
        /// </summary>
        public const string ENV_VAR_BASEPATH = "DN_BASE_PATH";
        public const string ENV_VAR_USERPATH = "DN_USER_PATH";

        #endregion

        #region properties

        public string SystemPath
        {
            get { return this.systemPath; }
        }

        public string WorkspacePath
        {
            // Null after -nows unless a later path switch sets it.
            get { return this.workspacePath; }
        }

        public string[] AdditionalLibPaths
        {
            // Returns a new array on each call, so callers cannot change the stored list.
            get { return this.addLibPaths.ToArray(); }
        }

        public string[] AdditionalLibs
        {
            get { return this.addLibs.ToArray(); }
        }

        public bool NoSystemLibs
        {
            get { return this.noSystemLibs; }
        }

        public bool NoUserLibs
        {
            get { return this.noUserLibs; }
        }

        public bool ShowSplashForm
        {
            get { return this.splashForm; }
        }

        public bool StartupHelp
        {
            get { return this.startupHelp; }
        }

        public bool StartupTest
        {
            get { return this.startupTest; }
        }

        /// <summary>
        /// Null when no positional argument was given.
        /// </summary>
        public string StartupFile
        {
            get { return this.startupFile; }
        }

        public bool Log
        {
            get { return this.log; }
        }

        public bool UseShell
        {
            get { return this.useShell; }
        }

        #endregion
    }
}
