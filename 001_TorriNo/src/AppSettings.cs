/*
 * Holds the application's display name, its name for the registry, its name in the installer file
 * and its version. All four are set once in the constructor and cannot change afterwards, because
 * every setter is private.
 */
namespace TorriNo
{
    /// <summary>
    /// Names and version of the application that uses the library.
    /// </summary>
    public class AppSettings
    {
        public string ApplicationName { get; private set; }
        public string AppNameForRegistry { get; private set; }
        public string ApplicationNameInInstalatorFile { get; private set; }
        public string Version { get; private set; }

        /// <summary>
        /// Stores the four arguments as given, without any checks.
        /// </summary>
        public AppSettings(string applicationName, string appNameForRegistry, string applicationNameInInstalatorFile, string version)
        {
            ApplicationName = applicationName;
            AppNameForRegistry = appNameForRegistry;
            ApplicationNameInInstalatorFile = applicationNameInInstalatorFile;
            Version = version;
        }
    }
}
