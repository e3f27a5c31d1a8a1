using System.IO;
using System.Management.Automation.Runspaces;
using System.Windows.Forms;


namespace SoltaNor.Shell
{
	/// <summary>
	/// Stellt die Konfiguration des Runspace der Shell dar.
	/// </summary>
	public class DNRunspaceConfiguration : RunspaceConfiguration
	{
		/// <summary>
		/// Initialisiert die Instanz.
		/// </summary>
		public DNRunspaceConfiguration() : base()
		{
			// "none" is the help file name; both providers are registered without help.
			Providers.Append(new ProviderConfigurationEntry(
				"DNConfiguration", typeof(SoltaNor.Shell.Providers.ConfigurationProvider), "none"));
			Providers.Append(new ProviderConfigurationEntry(
				"DNRuntime", typeof(SoltaNor.Shell.Providers.RuntimeProvider), "none"));

			// Both script files are looked up beside the executable, so moving them or starting
			// from another directory breaks type and format loading.
			Types.Append(new TypeConfigurationEntry(
				"SoltaNor Types", Path.Combine(Application.StartupPath, 
				"scripts\\DynamicNodes.types.ps1xml")));
			Formats.Append(new FormatConfigurationEntry(
				"SoltaNor Formats", Path.Combine(Application.StartupPath, 
				"scripts\\DynamicNodes.format.ps1xml")));
		}


		/// <summary>
		/// Ruft die Id der Shell ab.
		/// </summary>
		public override string ShellId
		{
			// The shell id selects the execution-policy and profile settings that apply to this
			// runspace.
			get { return "SoltaNors"; }
		}
	}
}
