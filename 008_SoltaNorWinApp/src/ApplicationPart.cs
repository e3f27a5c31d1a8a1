/*
 * Base class for the application parts that ApplicationContext chooses at start. Subclasses supply
 * the ordered start steps, and the base gives them shortcuts to the context's settings manager and
 * startup settings plus helpers for registering the main window and showing splash messages.
 * Dispose runs OnDisposing at most once, guarded by a volatile flag.
 */
using System;
using System.Collections.Generic;
using SoltaNor.Persistence;
using System.Windows.Forms;

namespace SoltaNor.WinApp
{
    internal abstract class ApplicationPart : IDisposable
    {
        private volatile bool isDisposed;

        public abstract IEnumerable<InitializationStep> GetInitializationSteps();
        public ApplicationContext AppContext { get; private set; }

        /// <summary>
        /// Parts are created after the settings manager exists, so SM is available inside every
        /// start step.
        /// </summary>
        protected SettingsManager SM { get { return AppContext.SettingsManager; } }
        protected StartupSettings SS { get { return AppContext.StartupSettings; } }

        protected ApplicationPart(ApplicationContext appContext)
        {
            AppContext = appContext;
        }

        protected void RegisterMainForm(Form mainForm)
        {
            AppContext.RegisterMainForm(mainForm);
        }

        protected void SplashMessage(string message)
        {
            AppContext.BootMessage(message);
        }

        #region IDisposable Members

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        /// <summary>
        /// If a part is never disposed explicitly, the finalizer still runs OnDisposing, on the
        /// finalizer thread.
        /// </summary>
        ~ApplicationPart()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            isDisposed = true;

            OnDisposing();
        }

        protected virtual void OnDisposing()
        {
        }

        #endregion
    }
}
