/*
 * Probes for PowerShell by loading System.Management.Automation by name; any load exception means
 * not installed.
 */
using System;
using System.Reflection;

namespace de.torriren.shell
{
    public static class PSInstallation
    {
        /// <summary>
        /// True where the System.Management.Automation assembly loads.
        /// </summary>
        public static bool IsPowerShellInstalled
        {
            get
            {
                try
                {
                    Assembly.Load("System.Management.Automation");
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
