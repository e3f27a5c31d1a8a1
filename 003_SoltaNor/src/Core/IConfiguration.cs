using SoltaNor.Persistence;

namespace SoltaNor.Core {

    /// <summary>
    /// The <b>IConfiguration</b> interface represents the general configuration of a
    /// SoltaNors runtime environment.
    /// </summary>
    public interface IConfiguration : IStorable {

        /// <summary>
        /// Holds the path to the SoltaNors.org libarary directory of the application.
        /// </summary>
        string SystemPath { get; }

        /// <summary>
        /// Holds the path to the workspace directory of the user.
        /// </summary>
        string WorkspacePath { get; }

        /// <summary>
        /// Holds the path to the runtime settings.
        /// </summary>
        string SettingsPath { get; }

        /// <summary>
        /// The path to the descriptor of the system's core node library.
        /// </summary>
        string SystemNodeLibraryPath { get; }

        /// <summary>
        /// Holds the path to the custom script libary of the user.
        /// </summary>
        string ScriptsPath { get; }

        /// <summary>
        /// Gets or sets the path to the descriptor of the workspace's custom node library.
        /// </summary>
        string WorkspaceNodeLibraryPath { get; set; }

        /// <summary>
        /// Settable; configuration messages report a missing help directory as an error.
        /// </summary>
        string HelpPath { get; set; }

        /// <summary>
        /// Directory for nested graphs; configuration messages report failing to create it as an
        /// error.
        /// </summary>
        string SubGraphLibraryPath { get; set; }

        /// <summary>
        /// Directory for projects; configuration messages report failing to create it as an error.
        /// </summary>
        string ProjectsPath { get; set; }

        /// <summary>
        /// Tells whether a user workspace is set up, so workspace-based paths can be used.
        /// </summary>
        bool HasWorkspace { get; }
    }
}
