/*
 * Drives the application's life cycle. Application.Run is given a hidden, minimized
 * ExecutionBaseForm whose Load handler does the boot: it sets up the message bus, an optional log
 * file, the configuration and the settings, picks one application part from the startup settings
 * and runs that part's start steps. Exceptions are recorded through NotifyExecutionInterrupt, and
 * ExitOnInterruption reports them and shuts down. Closing the registered main window calls
 * ExitApplication, which disposes the part, writes the settings unless the run was interrupted,
 * and ends the message loop. ExecuteScript passes remote script requests to the shell of the
 * development environment.
 */
using System;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.WinApp.PropertySupport;
using System.IO;
using SoltaNor.Persistence;
using System.Xml;
using SoltaNor.WinApp.Properties;
using System.Threading;
using de.torriren.shell;
using SoltaNor.Shell;
using SoltaNor.Remoting;

namespace SoltaNor.WinApp
{
    /// <summary>
    /// One instance is passed to every application part, which reads the settings manager and
    /// startup settings from it.
    /// </summary>
    internal class ApplicationContext : IApplicationContext, IRemoteApplicationContext
    {
        #region Eigenschaften

        public StartupSettings StartupSettings { get; private set; }
        public MessageBus MsgBus { get; private set; }
        public IConfiguration Configuration { get; private set; }
        public SettingsManager SettingsManager { get; private set; }

        private Form MainForm { get; set; }

        /// <summary>
        /// Set through NotifyExecutionInterrupt. During boot ExitOnInterruption checks it; at exit
        /// it suppresses writing the settings.
        /// </summary>
        private bool IsInterrupted { get; set; }
        private Exception InterruptException { get; set; }

        private SplashForm SplashForm { get; set; }

        /// <summary>
        /// Null until BootApplicationBase chooses a part; ExitApplication disposes it and sets it
        /// back to null.
        /// </summary>
        private ApplicationPart SelectedAppPart { get; set; }

        #endregion

        #region Konstruktor

        public ApplicationContext(string[] args)
        {
            StartupSettings = new StartupSettings(args);
            PropertySupport.PropertySupport.Initialize();
        }

        #endregion

        #region Fehlerbehandlung

        /// <summary>
        /// Only records the state. Boot acts on it at its next ExitOnInterruption check, and
        /// ExitApplication reads it later.
        /// </summary>
        public void NotifyExecutionInterrupt(Exception e)
        {
            IsInterrupted = true;
            InterruptException = e;
        }

        #endregion

        public void RegisterMainForm(Form mainForm)
        {
            MainForm = mainForm;
            MainForm.Closed += MainForm_Closed;
        }

        void MainForm_Closed(object sender, EventArgs e)
        {
            ExitApplication();
        }

        #region Anwendungsstart und Beendung

        public void RunApplication()
        {
            ExecutionBaseForm f = new ExecutionBaseForm(this);
            // Booting happens inside the Load event of this hidden form, so it runs on the UI
            // thread within the message loop.
            Application.Run(f);
        }

        private void NotifyApplicationStarted()
        {
            CoreTrace.Verbose(0, "Starten der Anwendung abgeschlossen.");
        }

        public void ExitApplication()
        {
            CoreTrace.Verbose(0, "Anwendung wird beendet...");
            // DoEvents between shutdown steps lets queued window messages run, for example the
            // closing of forms.
            Application.DoEvents();
            if (SelectedAppPart != null)
            {
                // The part is disposed before the settings are written, so the values its
                // OnDisposing stores into the settings groups are saved as well.
                SelectedAppPart.Dispose();
                SelectedAppPart = null;
                Application.DoEvents();
            }
            // After an interrupt the settings are not saved, so the state from a failed run is not
            // persisted.
            if (!IsInterrupted)
            {
                WriteSettings();
                Application.DoEvents();
            }
            Application.ExitThread();
        }

        #endregion

        #region Boot

        private void BootApplication()
        {
            Thread.CurrentThread.Priority = ThreadPriority.Highest;
            Application.DoEvents();
            try
            {
                BootApplicationBase();
            }
            catch (Exception e)
            {
                // A boot failure is shown immediately and then recorded, so ExitOnInterruption
                // below ends the start.
                MessageBox.Show("Ausnahme beim Starten des Anwendungskontextes:\n" + e);
                NotifyExecutionInterrupt(e);
            }
            Application.DoEvents();
            if (ExitOnInterruption()) return;

            // With no part the application exits normally, and the settings are written.
            if (SelectedAppPart == null)
            {
                ExitApplication();
                return;
            }

            // Steps run in their yielded order, with DoEvents before each one to keep the splash
            // responsive. A step that throws records the interrupt, and the loop stops so that no
            // later step runs.
            foreach (var step in SelectedAppPart.GetInitializationSteps())
            {
                Application.DoEvents();
                try
                {
                    step.Invoke();
                }
                catch (Exception e)
                {
                    NotifyExecutionInterrupt(e);
                }
                if (ExitOnInterruption()) break;
            }
            // A part that finishes its steps without registering a main window counts as failed.
            // The exception is not null, so the error dialog is shown.
            if (MainForm == null)
            {
                NotifyExecutionInterrupt(new Exception("Es wurde kein Hauptfenster gestartet."));
                if (ExitOnInterruption()) return;
            }

            CloseSplashForm();
        }

        /// <summary>
        /// Returns true once it has started shutting down. An interrupt without an exception just
        /// exits, without a message.
        /// </summary>
        private bool ExitOnInterruption()
        {
            if (!IsInterrupted) return false;
            CloseSplashForm();
            if (InterruptException == null)
            {
                ExitApplication();
                return true;
            }

            // The trace is written only once the message bus exists; failures before the bus was
            // set up are reported only by the dialog.
            if (MsgBus != null)
            {
                CoreTrace.Error(721, Resources.ApplicationContext_UnhandledException, InterruptException);
            }

            // The dialog runs on its own thread, so ExitApplication proceeds without waiting for
            // the user. New threads are foreground threads by default, so the process stays alive
            // until the dialog is closed.
            Thread t = new Thread((exc) =>
            {
                MessageBox.Show(Resources.ApplicationContext_UnhandledException
                + Environment.NewLine + Environment.NewLine
                + Resources.ApplicationContext_ExceptionInfoText + Environment.NewLine
                + InterruptException,
                Resources.ApplicationContext_Systemcrash, MessageBoxButtons.OK, MessageBoxIcon.Error);
            });
            t.Start(InterruptException);

            ExitApplication();
            return true;
        }

        private void BootApplicationBase()
        {
            if (StartupSettings.ShowSplashForm)
            {
                SplashForm = SplashForm.ShowSplashForm(
                    1500, 600, 40, false);
            }

            BootMessage("Nachrichtensystem initialisieren");
            MsgBus = MessageBus.DefaultInstance;
            MessageWriter msgWriter = new MessageWriter();
            msgWriter.DateFormat = "HH:mm:ss";
            // Every bus message goes to this writer with its default target, stamped with the time
            // of day.
            MsgBus.Message += msgWriter.WriteMessage;

            // Logging needs both the Log flag and a workspace path.
            if (StartupSettings.Log
                && StartupSettings.WorkspacePath != null)
            {
                // The name contains the start time to the second, so each start normally gets its
                // own file; two starts in the same second append to the same file.
                string logFileName = string.Format("DN_{0:yyyy-MM-dd-HH-mm-ss}.log", DateTime.Now);
                string logPath = Path.Combine(StartupSettings.WorkspacePath, "logs");
                // The directory is created outside the try, so an IOException here is caught by
                // BootApplication and not by the handler below.
                if (!Directory.Exists(logPath)) Directory.CreateDirectory(logPath);
                string logFile = Path.Combine(logPath, logFileName);
                try
                {
                    StreamWriter logWriter = new StreamWriter(logFile, true);
                    // AutoFlush writes each message to the file immediately.
                    logWriter.AutoFlush = true;
                    MessageWriter stsMsgWriter = new MessageWriter(logWriter);
                    stsMsgWriter.DateFormat = "HH:mm:ss";
                    MsgBus.Message += stsMsgWriter.WriteMessage;
                }
                catch (IOException e)
                {
                    CoreTrace.Error(735,
                        Properties.Resources.ApplicationContext_OpenLogFileFailed + "\n" + logFile, e);
                }
            }

            BootMessage("XML-Schemata kompilieren");
            Xml.Init();

            BootMessage("Konfiguration laden");
            DefaultConfiguration config = new DefaultConfiguration(
                StartupSettings.SystemPath, StartupSettings.WorkspacePath);
            // The fixed part of the configuration is checked first, because SettingsPath is needed
            // to create the settings manager.
            config.CheckFixConfiguration(MsgBus);

            BootMessage("Einstellungen laden");
            SettingsManager = new SettingsManager(config.SettingsPath);
            SettingsManager.RegisterGroup("runtime");
            SettingsManager.ReadAllGroups();
            // The "runtime" group is read before the configuration is restored from it, and the
            // variable check runs only after that restore.
            config.OnRestore(SettingsManager.GetStorage("runtime"));

            BootMessage("Einstellungen überprüfen");
            config.CheckVariableConfiguration(MsgBus);

            Configuration = config;

            // Help mode takes precedence over test mode, and the development environment is the
            // default.
            if (StartupSettings.StartupHelp)
            {
                BootMessage("Hilfe wird gestartet");
                SelectedAppPart = new APHelp(this);
            }
            else if (StartupSettings.StartupTest)
            {
                BootMessage("Testumgebung wird gestartet");
                SelectedAppPart = new APTest(this);
            }
            else
            {
                BootMessage("Entwicklungsumgebung wird gestartet");
                SelectedAppPart = new APDevelopmentEnvironment(this);
            }
        }

        public void BootMessage(string message)
        {
            // Without a splash form there is no boot trace either, because the trace line is
            // reached only when a splash exists.
            if (SplashForm == null) return;
            SplashForm.ShowMessage(message);
            CoreTrace.Verbose(0, "Boot: " + message);
            Application.DoEvents();
        }

        private void CloseSplashForm()
        {
            if (SplashForm == null) return;
            // A close timer is started instead of closing at once. Clearing the reference makes
            // any later call do nothing.
            SplashForm.StartCloseTimer();
            SplashForm = null;
            CoreTrace.Verbose(0, "Splash-Form wird geschlossen.");
        }

        private void WriteSettings()
        {
            // The settings manager is null when boot failed before creating it.
            if (SettingsManager == null) { return; }
            CoreTrace.Verbose(0, "Einstellungen werden gesichert...");
            try
            {
                SettingsManager.WriteAllGroups();
                CoreTrace.Verbose(0, "Einstellungen gesichert.");
            }
            catch (Exception e)
            {
                CoreTrace.Warning(0, Resources.ApplicationContext_WriteSettings_Error, e);
                MessageBox.Show(Resources.ApplicationContext_WriteSettings_Error,
                    Resources.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion

        #region Ausführung

        /// <summary>
        /// Entry point for remote clients. It throws NotSupportedException for any other part or a
        /// missing shell, queues the script asynchronously and returns a fixed string, not the
        /// script's output.
        /// </summary>
        public string ExecuteScript(string script)
        {
            if (SelectedAppPart == null
                || !(SelectedAppPart is APDevelopmentEnvironment))
                throw new NotSupportedException("Die Anwendung ist nicht als Entwicklungsumgebung gestartet.");

            APDevelopmentEnvironment envContext = (APDevelopmentEnvironment)SelectedAppPart;
            if (!envContext.HasAsset(APDevelopmentEnvironment.APP_CORE_SHELL_ASSET))
                throw new NotSupportedException("Die ApplicationCoreShell ist nicht geladen.");

            GraphicalShell shell = envContext.GetAsset<GraphicalShell>(APDevelopmentEnvironment.APP_CORE_SHELL_ASSET);
            shell.InvokeAsync(new CommandInfo(script, true, true));
            return "executed";
        }

        #endregion

        /// <summary>
        /// Invisible form that carries the message loop during boot. It is minimized and hidden
        /// from the taskbar.
        /// </summary>
        private class ExecutionBaseForm : Form
        {
            private ApplicationContext AppContext { get; set; }

            public ExecutionBaseForm(ApplicationContext appContext)
            {
                AppContext = appContext;

                ShowInTaskbar = false;
                WindowState = FormWindowState.Minimized;
                Load += ExecutionBaseForm_Load;
                Activated += ExecutionBaseForm_Activated;
            }

            void ExecutionBaseForm_Load(object sender, EventArgs e)
            {
                // NotifyApplicationStarted runs even after a failed boot, because BootApplication
                // returns normally in that case.
                AppContext.BootApplication();
                AppContext.NotifyApplicationStarted();
            }

            /// <summary>
            /// Activation of this hidden form is treated as an error: the form closes itself, tells
            /// the user and exits the application.
            /// </summary>
            void ExecutionBaseForm_Activated(object sender, EventArgs e)
            {
                Close();
                MessageBox.Show(
                    this,
                    "Das Hintergrundfenster für die Nachrichtenschleife wurde aktiviert.\n" +
                    "Diese Situation darf bei einer normalen Anwendungsausführung nicht auftreten.\n\n" +
                    "Die Anwendung versucht sich jetzt zu beenden.",
                    "Unerwarteter Fehler",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                Application.Exit();
            }
        }
    }
}
