/*
 * Base class for a WinForms program: a subclass supplies its settings and its Run body. RunProgram
 * passes the command line to Run and sends any exception that escapes it to ExceptionManager,
 * unless debug mode is on.
 */
using System;
using System.Linq;

namespace TorriNo.WinForms
{
    public abstract class ApplicationWinForm
    {
        private readonly Lazy<AppSettings> appSettings;

        protected abstract AppSettings GetApplicationSettings();
        protected abstract void Run(string[] args);

        public AppSettings AppSettings { get { return appSettings.Value; } }

        /// <summary>
        /// In debug mode an exception out of Run is not caught, so a debugger stops on it.
        /// </summary>
        public bool InDebugMode { get; set; }

        public ApplicationWinForm()
        {
            // Lazy delays the abstract GetApplicationSettings until AppSettings is first read, so
            // it does not run inside this base constructor before the subclass constructor has set
            // its fields.
            appSettings = new Lazy<AppSettings>(GetApplicationSettings);
        }

        public void RunProgram()
        {
            // Skip(1) drops the program's own path, which is the first element, and leaves only
            // the user's arguments.
            string[] args = Environment.GetCommandLineArgs().Skip(1).ToArray();
            if (InDebugMode)
            {
                Run(args);
                return;
            }
            try
            {
                Run(args);
            }
            catch (Exception ex)
            {
                new ExceptionManager().ProcessError(ex, AppSettings);
            }
        }
    }
}
