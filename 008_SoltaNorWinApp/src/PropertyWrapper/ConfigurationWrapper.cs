namespace SoltaNor.WinApp.PropertyWrapper
{
	/// <summary>
	/// Eine Hüllschicht für Configuration Properties.
	/// </summary>
	class ConfigurationWrapper : AbstractWrapper
	{
		/// <summary>
		/// Die Configuration.
		/// </summary>
		private readonly SoltaNor.Core.IConfiguration config;

		/// <summary>
		/// Konstruktor für die Eigenschaftenhüllschicht.
		/// </summary>
		/// <param name="config">Configuration.</param>
		public ConfigurationWrapper(SoltaNor.Core.IConfiguration config)
		{
			// The configuration is kept by reference, so the setters below change it at once.
			this.config = config;
		}

		/// <summary>
		/// Zeit den Systempfad an.
		/// </summary>
		[DNCategory(DNCategoryTyp.Global)]
		public string SystemPath
		{
			// No setter, so the grid shows this read-only. The same holds for WorkspacePath,
			// SettingsPath and SystemNodeLibraryPath.
			get { return config.SystemPath; }
		}

		/// <summary>
		/// Zeigt den Pfad des Nutzerarbeitsbereichs an.
		/// </summary>
		[DNCategory(DNCategoryTyp.User)]
		public string WorkspacePath
		{
			get { return config.WorkspacePath; }
		}

		/// <summary>
		/// Zeigt den Pfad der Konfigurationsdatei an.
		/// </summary>
		[DNCategory(DNCategoryTyp.User)]
		public string SettingsPath
		{
			get { return config.SettingsPath; }
		}

		/// <summary>
		/// Zeigt den Systempfad der Nodebibliothek an.
		/// </summary>
		[DNCategory(DNCategoryTyp.Global)]
		public string SystemNodeLibraryPath
		{
			get { return config.SystemNodeLibraryPath; }
		}

		/// <summary>
		/// Zeigt den Nutzerpfad der Nodebibliothek an.
		/// </summary>
		[DNCategory(DNCategoryTyp.User)]
		public string WorkspaceNodeLibraryPath
		{
			get { return config.WorkspaceNodeLibraryPath; }
			// The value is passed straight to the configuration without any checks in this class.
			set { config.WorkspaceNodeLibraryPath = value; }
		}

		/// <summary>
		/// Zeigt den Arbeitspfad für Projekte an.
		/// </summary>
		[DNCategory(DNCategoryTyp.User)]
		public string ProjectPath
		{
			// The grid sees the name ProjectPath, while the value lives in the configuration's
			// ProjectsPath.
			get { return config.ProjectsPath; }
			set { config.ProjectsPath = value; }
		}

		/// <summary>
		/// Zeigt den Arbeitspfad für Unter-Graphen an.
		/// </summary>
		[DNCategory(DNCategoryTyp.User)]
		public string SubGraphLibraryPath
		{
			get { return config.SubGraphLibraryPath; }
			set { config.SubGraphLibraryPath = value; }
		}

		/// <summary>
		/// Zeigt den Arbeitspfad für Hilfedateien an.
		/// </summary>
		[DNCategory(DNCategoryTyp.User)]
		public string HelpPath
		{
			get { return config.HelpPath; }
			set { config.HelpPath = value; }
		}
	}
}
