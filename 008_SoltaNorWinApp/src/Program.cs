/*
 * Starts the Windows Forms application, builds the ApplicationContext from the command-line
 * arguments and runs it. An exception escaping startup or the run is shown in an error box and
 * gives exit code 1. A normal run returns 0.
 */
using System;
using System.Windows.Forms;
using SoltaNor.Core;
using SoltaNor.WinApp.Properties;

namespace SoltaNor.WinApp
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            try
            {
                // Both calls must come before any window is created, or
                // SetCompatibleTextRenderingDefault throws.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                AppContext = new ApplicationContext(args);

                AppContext.RunApplication();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.Program_GlobalExc_Part1 + ex + Resources.Program_GlobalExc_Part2,
                    Resources.Program_GloablExc_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
            finally
            {
                // Runs on both paths, so the default message bus is disposed before either exit
                // code is returned.
                MessageBus.DefaultInstance.Dispose();
            }

            return 0;
        }

        public static ApplicationContext AppContext { get; private set; }
    }
}
