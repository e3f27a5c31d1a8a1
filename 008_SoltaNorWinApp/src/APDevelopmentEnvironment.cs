/*
 * Builds the development-environment part of the application as an ordered list of start steps.
 * The steps read the settings groups, create an optional graphical shell, then the runtime, a
 * loopback remote server, the GUI core and the main window, run a boot script and finally show the
 * window. A shell that is created is kept in an asset dictionary under APP_CORE_SHELL_ASSET. Later
 * steps look it up there and publish the runtime, GUI core and main form to it as shell variables,
 * and the same dictionary is handed to GUICore. Disposal stores the paint and runtime settings and
 * releases the objects in reverse order of creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using SoltaNor.Core;
using SoltaNor.Shell;
using SoltaNor.Persistence;
using System.Reflection;
using de.torriren.shell;
using System.Collections;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using SoltaNor.Remoting;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp
{
    /// <summary>
    /// Application part chosen by ApplicationContext when neither help mode nor test mode is
    /// requested at start.
    /// </summary>
    internal class APDevelopmentEnvironment : ApplicationPart
    {
        /// <summary>
        /// Key of the graphical shell in the asset dictionary. ApplicationContext.ExecuteScript
        /// also uses it to find the shell.
        /// </summary>
        public const string APP_CORE_SHELL_ASSET = "ApplicationCoreShell";

        #region Eigenschaften

        /// <summary>
        /// Shared assets keyed by id. The shell step fills it, and GUICore receives the same
        /// dictionary instance in InitializeGuiCore.
        /// </summary>
        private Dictionary<string, Object> GuiCoreAssets { get; set; }

        internal Runtime Runtime { get; private set; }
        internal GUICore Core { get; private set; }
        internal MainForm MainForm { get; private set; }

        #endregion

        #region Konstruktor

        public APDevelopmentEnvironment(ApplicationContext appContext)
            : base(appContext)
        {
            GuiCoreAssets = new Dictionary<string, Object>();
        }

        private void RegisterAsset(string id, Object asset)
        {
            // Dictionary.Add throws ArgumentException for an id that is already present, so each
            // id can be registered only once.
            GuiCoreAssets.Add(id, asset);
        }

        internal bool HasAsset(string id)
        {
            return GuiCoreAssets.ContainsKey(id);
        }

        internal T GetAsset<T>(string id)
        {
            // Throws KeyNotFoundException for an unknown id and InvalidCastException for a wrong
            // type, which is why every caller checks HasAsset first.
            return (T)GuiCoreAssets[id];
        }

        #endregion

        #region Initialisierung

        /// <summary>
        /// The order is required. The shell must exist before the runtime and GUI steps publish
        /// variables to it, the remote server and GUICore need Runtime, and FinishInitialization
        /// needs MainForm. ApplicationContext runs the steps one by one and stops after the first
        /// one that throws.
        /// </summary>
        public override IEnumerable<InitializationStep> GetInitializationSteps()
        {
            yield return new InitializationStep(LoadSettings);
            yield return new InitializationStep(InitializeApplicationCoreShell);
            yield return new InitializationStep(InitializeRuntime);
            yield return new InitializationStep(InitializeRemoteServer);
            yield return new InitializationStep(InitializeGuiCore);
            yield return new InitializationStep(InitializeMainForm);
            yield return new InitializationStep(RunBootScript);
            yield return new InitializationStep(FinishInitialization);
        }

        private void LoadSettings()
        {
            SplashMessage("Einstellungen laden");
            // Groups have to be registered before ReadAllGroups so that it reads them; GUICore and
            // the paint settings later use these two groups.
            SM.RegisterGroup("guicore");
            SM.RegisterGroup("paintsettings");
            SM.ReadAllGroups();
        }

        private void InitializeRuntime()
        {
            SplashMessage("Laufzeitumgebung initialisieren");
            Runtime = new Runtime(AppContext.Configuration, AppContext.MsgBus);
            Runtime.ThreadManager.UseMultiThreading = true;
            // Allows twice the processor count, capped at 10: 4 processors give min(10, 8) = 8
            // threads, and 8 processors give min(10, 16) = 10.
            Runtime.ThreadManager.MaxThreadCount = Math.Min(10, Environment.ProcessorCount * 2);

            // The startup flags are negative (NoSystemLibs, NoUserLibs), so they are inverted to
            // mean "include system libraries" and "include user libraries".
            Runtime.NodeFactory.RegisterAllAvailableNodes(SS.AdditionalLibPaths, SS.AdditionalLibs, !SS.NoSystemLibs, !SS.NoUserLibs);

            // Restores runtime state from the "runtime" group, which ApplicationContext registered
            // and read during boot. OnDisposing writes it back.
            Runtime.OnRestore(SM.GetReader("runtime"));

            // The shell exists only if the shell step ran with UseShell set and PSInstallation
            // reporting an installation.
            if (HasAsset(APP_CORE_SHELL_ASSET))
            {
                var shell = GetAsset<GraphicalShell>(APP_CORE_SHELL_ASSET);
                shell.SetVariable("runtime", Runtime);
            }
        }

        /// <summary>
        /// Offers the runtime and the application context to other programs on this machine: a
        /// TCP channel bound to the loopback address on the port of the "guicore" setting
        /// RemoteServerPort, with SoltaNorsServer as the well-known service "SoltaNors". A failure
        /// is reported and the start goes on without the server.
        /// </summary>
        private void InitializeRemoteServer()
        {
            SplashMessage("Fernsteuerung starten");
            try
            {
                var props = new Hashtable();
                props["name"] = "SoltaNors";
                props["port"] = SM.GetReader("guicore").ReadPropertyAsInt32("RemoteServerPort", 8765);
                props["bindTo"] = IPAddress.Loopback.ToString();
                ChannelServices.RegisterChannel(new TcpServerChannel(props, null), false);
                // The server class receives the context and the runtime before its type is
                // published as a singleton service.
                SoltaNorsServer.InitServer(AppContext, Runtime);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(SoltaNorsServer), "SoltaNors", WellKnownObjectMode.Singleton);
            }
            catch (Exception e)
            {
                CoreTrace.Error(723, Resources.APDeveleopementEnvironment_RemoteServerInitializationFailed, e);
            }
        }

        private void InitializeGuiCore()
        {
            SplashMessage("Benutzeroberfläche initialisieren");
            // Gets the "guicore" storage registered in LoadSettings and the asset dictionary, so
            // the shell is reachable from the GUI core.
            Core = new GUICore(Runtime, SM.GetStorage("guicore"), GuiCoreAssets);
            // Paint settings come from their own group and are stored again in OnDisposing.
            Core.PaintSettings.OnRestore(SM.GetReader("paintsettings"));
            if (HasAsset(APP_CORE_SHELL_ASSET))
            {
                var shell = GetAsset<GraphicalShell>(APP_CORE_SHELL_ASSET);
                shell.SetVariable("gui", Core);
            }
        }

        private void InitializeMainForm()
        {
            SplashMessage("Hauptfenster initialisieren");
            MainForm = new MainForm(Core);
            MainForm.StartupFile = SS.StartupFile;
            // Through ApplicationContext, closing this window ends the application.
            RegisterMainForm(MainForm);
            if (HasAsset(APP_CORE_SHELL_ASSET))
            {
                var shell = GetAsset<GraphicalShell>(APP_CORE_SHELL_ASSET);
                shell.SetVariable("mainForm", MainForm);
            }
        }

        private void InitializeApplicationCoreShell()
        {
            // Returning here leaves the asset unregistered. Every later HasAsset check is then
            // false, so no shell variables are set, no boot script runs and ExecuteScript refuses
            // requests.
            if (!SS.UseShell || !PSInstallation.IsPowerShellInstalled) return;
            SplashMessage("Core Shell initialisieren");
            var shell = new GraphicalShell();
            // The Exit handler only writes a notice into the shell window.
            shell.Exit += (s, e) =>
            {
                ((GraphicalShell)s).WriteLine("Verlassen der Shell mit 'exit' ist deaktiviert.\nVerwenden Sie 'quit' um SoltaNors zu beenden.");
            };
            shell.StartShell(typeof(DNShell).Assembly);
            // Registered after StartShell; if StartShell throws, there is no asset and the start
            // is interrupted.
            RegisterAsset(APP_CORE_SHELL_ASSET, shell);
        }

        private void RunBootScript()
        {
            string scriptsPath = AppContext.Configuration.ScriptsPath;
            // A shell and a configured scripts path are both needed; otherwise the step ends
            // silently without a splash message.
            if (!HasAsset(APP_CORE_SHELL_ASSET) || scriptsPath == null) return;
            SplashMessage("Boot Script ausführen");
            string bootScriptFile = Path.Combine(scriptsPath, "boot.ps1");
            if (File.Exists(bootScriptFile))
            {
                var shell = GetAsset<GraphicalShell>(APP_CORE_SHELL_ASSET);
                // The script is queued asynchronously, so the trace below is written before the
                // script has necessarily finished.
                shell.InvokeAsync(new CommandInfo(bootScriptFile, false, true));
                CoreTrace.Verbose("Boot-Script ausgeführt.");
            }
            else
            {
                // A missing boot.ps1 is only a warning, and the start goes on.
                CoreTrace.Warning(720, "Es wurde kein Boot-Script für die Core Shell gefunden.");
            }
        }

        private void FinishInitialization()
        {
            SplashMessage("Initialisierung abgeschlossen");
            // The main window appears only after every earlier step has finished, including
            // queuing the boot script.
            MainForm.Show();
        }

        #endregion

        /// <summary>
        /// Called once through Dispose from ApplicationContext.ExitApplication. Each member is
        /// checked for null because the start can stop after any step.
        /// </summary>
        protected override void OnDisposing()
        {
            if (MainForm != null)
            {
                if (MainForm.Visible) MainForm.Show();
                MainForm.Dispose();
                MainForm = null;
            }
            if (Core != null)
            {
                // Paint settings go into their group before Core is disposed. They reach the disk
                // when ExitApplication calls WriteSettings after this disposal.
                Core.PaintSettings.OnStore(SM.GetWriter("paintsettings"));
                Core.Dispose();
                Core = null;
            }
            if (Runtime != null)
            {
                // Running tasks are aborted before the runtime state is stored and the runtime is
                // disposed.
                Runtime.ThreadManager.AbortAllTasks();
                Runtime.OnStore(SM.GetWriter("runtime"));
                Runtime.Dispose();
                Runtime = null;
            }
        }
    }
}
