/*
 * Application part for help mode. Its two steps read the "guicore" settings group and then open a
 * HelpForm built from that storage as the main window. Because the form is registered as the main
 * window, closing it ends the application.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SoltaNor.Persistence;

namespace SoltaNor.WinApp
{
    internal class APHelp : ApplicationPart
    {
        #region Eigenschaften

        private HelpForm HelpForm { get; set; }

        #endregion

        #region Konstruktor

        public APHelp(ApplicationContext appContext)
            : base(appContext)
        {
        }

        #endregion

        #region Initialisierung

        public override IEnumerable<InitializationStep> GetInitializationSteps()
        {
            yield return new InitializationStep(LoadSettings);
            yield return new InitializationStep(ShowHelpForm);
        }

        private void LoadSettings()
        {
            SM.RegisterGroup("guicore");
            SM.ReadAllGroups();
        }

        private void ShowHelpForm()
        {
            // The group has to be registered and read in the previous step before its storage is
            // fetched here.
            HelpForm = new HelpForm(SM.GetStorage("guicore"));
            RegisterMainForm(HelpForm);
            HelpForm.Show();
        }

        #endregion
    }
}
