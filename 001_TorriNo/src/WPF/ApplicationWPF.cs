/*
 * An abstract WPF application base whose settings and storage objects are built on first use by
 * subclass factory methods. When no debugger is attached, any exception left unhandled on the
 * dispatcher is reported, and the app then exits with code 1.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using TorriNo.Utils;

namespace TorriNo.WPF
{
    public abstract class ApplicationWPF : Application
    {
        private Lazy<AppSettings> appSettings;
        private Lazy<AppStorage> appStorage;

        protected abstract AppSettings GetAppSettings();
        protected abstract AppStorage GetAppStorage();


        public AppSettings AppSettings { get { return appSettings.Value; } }
        public AppStorage AppStorage { get { return appStorage.Value; } }

        public ApplicationWPF()
        {
            // With a debugger attached the handler is skipped, so exceptions reach the debugger
            // unchanged.
            if (!System.Diagnostics.Debugger.IsAttached)
                this.DispatcherUnhandledException += UnhandledException;

            // Lazy defers the abstract factory calls until first access, so they never run inside
            // this base constructor before the subclass constructor has finished.
            appSettings = new Lazy<AppSettings>(GetAppSettings);
            appStorage = new Lazy<AppStorage>(GetAppStorage);
        }



        protected void UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            new ExceptionManager().ProcessError(e.Exception, this.AppSettings);
            // Marking the exception handled stops WPF's default crash, and Shutdown(1) then ends
            // the app with exit code 1.
            e.Handled = true;
            this.Shutdown(1);
        }
    }
}
