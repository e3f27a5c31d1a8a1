/*
 * Application part for test mode. It reads the "guicore" settings group and then opens a TestForm
 * as the main window, given the system and workspace paths from the startup settings and the
 * group's storage. Closing that form ends the application.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SoltaNor.Persistence;

namespace SoltaNor.WinApp
{
    internal class APTest : ApplicationPart
    {
        #region Eigenschaften

        private TestForm TestForm { get; set; }

        #endregion

        #region Konstruktor

        public APTest(ApplicationContext appContext)
            : base(appContext)
        {
        }

        #endregion

        #region Initialisierung

        public override IEnumerable<InitializationStep> GetInitializationSteps()
        {
            yield return new InitializationStep(LoadSettings);
            yield return new InitializationStep(ShowTestForm);
        }

        private void LoadSettings()
        {
            SM.RegisterGroup("guicore");
            SM.ReadAllGroups();
        }

        private void ShowTestForm()
        {
            // The storage comes from the group that LoadSettings registered and read one step
            // earlier.
            TestForm = new TestForm(SS.SystemPath, SS.WorkspacePath, SM.GetStorage("guicore"));
            RegisterMainForm(TestForm);
            TestForm.Show();
        }

        #endregion
    }
}
