/*
 * Builds the program's folder layout from a system path and an optional workspace path, checks it
 * against the disk, and keeps the user-changeable paths across sessions. The constructor derives
 * every folder. CheckFixConfiguration then verifies the system folders and creates the workspace
 * folder, and CheckVariableConfiguration checks the help folder and creates the workspace
 * subfolders. Failures are reported on the MessageBus with a number, and most of them also set a
 * path to null. Call the two checks in that order: a workspace that cannot be created nulls
 * workspacePath, so HasWorkspace turns false and the subfolders are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SoltaNor.Persistence;

namespace SoltaNor.Core
{
    public class DefaultConfiguration : IConfiguration, IStorable
    {
        /// <summary>
        /// OnStore writes and OnRestore reads the four variable paths under these property keys, so
        /// renaming one means values stored under the old key are no longer found.
        /// </summary>
        private const string HELP = "Configuration_Help";
        private const string WORKSPACE_NODE_LIBRARY = "Configuration_WorkspaceNodeLibrary";
        private const string PROJECTS = "Configuration_Projects";
        private const string SUB_GRAPH_LIBRARY = "Configuration_SubGraphLibrary";

        private readonly string systemPath;
        private string workspacePath;
        private string settingsPath;
        private readonly string systemNodeLibraryPath;
        private string scriptsPath;

        /// <summary>
        /// Each default field holds the path the constructor derived and is readonly. Its
        /// non-default partner holds the current value, which may have been restored, set or
        /// nulled.
        /// </summary>
        private readonly string defaultWorkspaceNodeLibraryPath;
        private string workspaceNodeLibraryPath;

        private readonly string defaultHelpPath;
        private string helpPath;

        private readonly string defaultProjectsPath;
        private string projectsPath;

        private readonly string defaultSubGraphLibraryPath;
        private string subGraphLibraryPath;

        public DefaultConfiguration(string systemPath, string workspacePath)
        {
            this.systemPath = systemPath;
            this.workspacePath = workspacePath;

            this.systemNodeLibraryPath = Path.Combine(systemPath, "nodelibs");
            this.scriptsPath = Path.Combine(systemPath, "scripts");
            this.helpPath = this.defaultHelpPath = Path.Combine(systemPath, "help");

            // Without a workspace, all workspace-based paths stay null and so do their default
            // fields. The variable getters then return null for them.
            if (this.workspacePath != null)
            {
                this.settingsPath = Path.Combine(workspacePath, "settings");
                this.workspaceNodeLibraryPath = this.defaultWorkspaceNodeLibraryPath = Path.Combine(workspacePath, "nodelibs");
                this.projectsPath = this.defaultProjectsPath = Path.Combine(workspacePath, "projects");
                // The subgraph library is a folder nested inside the projects folder;
                // DirectoryInfo.Create later builds both levels if they are missing.
                this.subGraphLibraryPath = this.defaultSubGraphLibraryPath = Path.Combine(workspacePath, "projects\\modules");
            }
            else
            {
                this.settingsPath = null;
                this.workspaceNodeLibraryPath = null;
                this.projectsPath = null;
                this.subGraphLibraryPath = null;
            }
        }

        /// <summary>
        /// Returns value unless it is null or empty, otherwise defValue. For example, a helpPath
        /// nulled by CheckVariableConfiguration still reads back as defaultHelpPath.
        /// </summary>
        private static string GetSaveProperty(string value, string defValue)
        {
            if (!string.IsNullOrEmpty(value)) return value;
            else return defValue;
        }

        /// <summary>
        /// Verifies the folders the program needs in order to run. A missing system folder throws,
        /// while a missing scripts or node library folder is only reported.
        /// </summary>
        public void CheckFixConfiguration(MessageBus msgBus)
        {
            DirectoryInfo di;

            di = Dir(this.systemPath, msgBus);
            // di is null only when Dir could not parse the path, which it has already warned
            // about. So only a valid path that is absent on disk throws here.
            if (di != null && !di.Exists)
            {
                throw new FileNotFoundException(Properties.Resources.Configuration_SystemPathNotFound, this.systemPath);
            }

            di = Dir(this.scriptsPath, msgBus);
            if (di == null || !di.Exists)
            {
                msgBus.SendError(204, Properties.Resources.Configuration_ScriptsPathNotFound, this.scriptsPath);
                // From here on ScriptsPath returns null.
                this.scriptsPath = null;
            }

            di = Dir(this.systemNodeLibraryPath, msgBus);
            if (di == null || !di.Exists)
            {
                msgBus.SendError(206, Properties.Resources.Configuration_SysNodeLibPathNotFound, this.systemNodeLibraryPath);
                this.helpPath = null;
            }

            if (HasWorkspace)
            {
                // The workspace folder is created rather than required. If creation fails, nulling
                // workspacePath makes HasWorkspace false for every later check.
                di = Dir(this.workspacePath, msgBus);
                if (di != null && !di.Exists)
                {
                    try
                    {
                        di.Create();
                    }
                    catch (Exception e)
                    {
                        msgBus.SendError(202, Properties.Resources.Configuration_WorkspaceDirCreationFailed, di.FullName, e);
                        this.workspacePath = null;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the folders the user may relocate. A missing help folder is only reported, while
        /// each absent workspace subfolder is created. A subfolder that cannot be created is
        /// reported with its own number (207 to 210) and its field is nulled, so its property then
        /// yields the default, except SettingsPath, which returns null. Paths that Dir cannot parse
        /// are left unchanged.
        /// </summary>
        public void CheckVariableConfiguration(MessageBus msgBus)
        {
            DirectoryInfo di;

            di = Dir(this.helpPath, msgBus);
            if (di == null || !di.Exists)
            {
                msgBus.SendError(205, Properties.Resources.Configuration_HelpPathNotFound, this.helpPath);
                this.helpPath = null;
            }

            if (HasWorkspace)
            {
                di = Dir(this.settingsPath, msgBus);
                if (di != null && !di.Exists)
                {
                    try
                    {
                        di.Create();
                    }
                    catch (Exception e)
                    {
                        msgBus.SendError(207, Properties.Resources.Configuration_SettingsPathCreationFailed, di.FullName, e);
                        this.settingsPath = null;
                    }
                }

                di = Dir(this.workspaceNodeLibraryPath, msgBus);
                if (di != null && !di.Exists)
                {
                    try
                    {
                        di.Create();
                    }
                    catch (Exception e)
                    {
                        msgBus.SendError(208, Properties.Resources.Configuration_WorkspaceNodeLibPathCreationFailed, di.FullName, e);
                        this.workspaceNodeLibraryPath = null;
                    }
                }

                di = Dir(this.projectsPath, msgBus);
                if (di != null && !di.Exists)
                {
                    try
                    {
                        di.Create();
                    }
                    catch (Exception e)
                    {
                        msgBus.SendError(209, Properties.Resources.Configuration_ProjektPathCreationFailed, di.FullName, e);
                        this.projectsPath = null;
                    }
                }

                di = Dir(this.subGraphLibraryPath, msgBus);
                if (di != null && !di.Exists)
                {
                    try
                    {
                        di.Create();
                    }
                    catch (Exception e)
                    {
                        msgBus.SendError(210, Properties.Resources.Configuration_SubGraphLibraryPathCreationFailed, di.FullName, e);
                        this.subGraphLibraryPath = null;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the DirectoryInfo constructor, which throws on a null, empty or malformed path.
        /// Such a path produces warning 101 (only when a bus is given) and a null result. Callers
        /// either skip the folder on null or, for scripts and help, report it as missing.
        /// </summary>
        private static DirectoryInfo Dir(string path, MessageBus msgBus)
        {
            try
            {
                return new DirectoryInfo(path);
            }
            catch (Exception e)
            {
                if (msgBus != null) msgBus.SendWarning(101, Properties.Resources.Runtime_InvalidPath, e);
                return null;
            }
        }

        #region IConfiguration Members

        /// <summary>
        /// The workspace counts as present exactly while workspacePath is non-null, which is
        /// decided by the constructor and by CheckFixConfiguration.
        /// </summary>
        public bool HasWorkspace
        {
            get { return this.workspacePath != null; }
        }

        public string SystemPath
        {
            get { return this.systemPath; }
        }

        public string WorkspacePath
        {
            get { return this.workspacePath; }
        }

        public string SettingsPath
        {
            get { return this.settingsPath; }
        }

        public string SystemNodeLibraryPath
        {
            get { return this.systemNodeLibraryPath; }
        }

        public string ScriptsPath
        {
            get { return this.scriptsPath; }
        }

        #endregion

        #region IVariableConfiguration Members

        /// <summary>
        /// Each variable path is read through GetSaveProperty, so a null or empty field yields the
        /// constructor's default. The setters store the value as given, null included.
        /// </summary>
        public string HelpPath
        {
            get { return GetSaveProperty(this.helpPath, this.defaultHelpPath); }
            set { this.helpPath = value; }
        }

        public string WorkspaceNodeLibraryPath
        {
            get { return GetSaveProperty(this.workspaceNodeLibraryPath, this.defaultWorkspaceNodeLibraryPath); }
            set { this.workspaceNodeLibraryPath = value; }
        }

        public string ProjectsPath
        {
            get { return GetSaveProperty(this.projectsPath, this.defaultProjectsPath); }
            set { this.projectsPath = value; }
        }

        public string SubGraphLibraryPath
        {
            get { return GetSaveProperty(this.subGraphLibraryPath, this.defaultSubGraphLibraryPath); }
            set { this.subGraphLibraryPath = value; }
        }

        #endregion

        #region IStorable Members

        /// <summary>
        /// The raw fields are passed, not the getters, so a path that was nulled is passed as null
        /// rather than replaced by its default.
        /// </summary>
        public void OnStore(IPropertyWriter pw)
        {
            pw.WriteProperty(WORKSPACE_NODE_LIBRARY, this.workspaceNodeLibraryPath);
            pw.WriteProperty(HELP, this.helpPath);
            pw.WriteProperty(PROJECTS, this.projectsPath);
            pw.WriteProperty(SUB_GRAPH_LIBRARY, this.subGraphLibraryPath);
        }

        /// <summary>
        /// Each read passes the constructor's default as the fallback, and the results overwrite
        /// whatever the checks set earlier. Restored paths are only checked on disk by a
        /// CheckVariableConfiguration call that follows.
        /// </summary>
        public void OnRestore(IPropertyReader pr)
        {
            this.workspaceNodeLibraryPath = pr.ReadPropertyAsString(WORKSPACE_NODE_LIBRARY, this.defaultWorkspaceNodeLibraryPath);
            this.helpPath = pr.ReadPropertyAsString(HELP, this.defaultHelpPath);
            this.projectsPath = pr.ReadPropertyAsString(PROJECTS, this.defaultProjectsPath);
            this.subGraphLibraryPath = pr.ReadPropertyAsString(SUB_GRAPH_LIBRARY, this.defaultSubGraphLibraryPath);
        }

        #endregion

        /// <summary>
        /// Splits the process command line into arguments, honouring single and double quotes, and
        /// drops the first entry. Example: for app.exe -a "b c", the spaces after app.exe and -a
        /// close those words. The double quote opens a string that the next unescaped double quote
        /// closes, giving b c. After app.exe is removed, the result is [-a, b c].
        /// </summary>
        public static string[] GetCommandLineArguments()
        {
            string cmd = Environment.CommandLine;
            List<string> args = new List<string>();
            int lastStart = -1;
            char lastChar = '\0';
            bool stringMode = false;
            char stringChar = '\0';
            for (int i = 0; i < cmd.Length; i++)
            {
                // Inside quotes, only the matching quote character ends the argument, and only
                // when no backslash precedes it. The backslash itself stays in the text.
                if (stringMode)
                {
                    if (cmd[i] == stringChar && lastChar != '\\')
                    {
                        args.Add(cmd.Substring(lastStart + 1, i - lastStart - 1));
                        lastStart = -1;
                        stringMode = false;
                    }
                }
                else
                {
                    if (cmd[i] == '\'' || cmd[i] == '\"')
                    {
                        lastStart = i;
                        stringChar = cmd[i];
                        stringMode = true;
                    }
                    else if (cmd[i] == ' ' && lastChar != ' ' && lastChar != '\'' && lastChar != '\"')
                    {
                        // Reached only for a space that follows a word character. Spaces after a
                        // space, or right after a closing quote, add nothing because no word is
                        // open then and lastStart is -1.
                        args.Add(cmd.Substring(lastStart, i - lastStart));
                        lastStart = -1;
                    }
                    else if (cmd[i] != ' ' && (lastChar == ' ' || lastChar == '\0')) lastStart = i;
                }
                lastChar = cmd[i];
            }
            // Closes a word or string still open at the end. For x "bc (length 5), the quote sits
            // at 2 and 2 < 5 - 1, so bc is added. For x ", the quote is last, 2 < 2 fails and
            // nothing is added.
            if ((lastStart < cmd.Length - (stringMode ? 1 : 0)) && (lastStart != -1))
            {
                if (stringMode) lastStart++;
                args.Add(cmd.Substring(lastStart, cmd.Length - lastStart));
            }
            // Environment.CommandLine begins with the program name, which is dropped here.
            if (args.Count > 0) args.RemoveAt(0);
            return args.ToArray();
        }
    }
}
