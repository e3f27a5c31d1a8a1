using System.Management.Automation.Runspaces;

[assembly: RunspaceConfigurationType("SoltaNor.Shell.DNRunspaceConfiguration")]

namespace SoltaNor.Shell
{
	/// <summary>
	/// Die Shell von SoltaNors: ihr Assembly wird dem Shell-Steuerelement übergeben, das daraus
	/// die Konfiguration des Runspace (<see cref="DNRunspaceConfiguration"/>) liest.
	/// </summary>
	public static class DNShell
	{
	}
}
