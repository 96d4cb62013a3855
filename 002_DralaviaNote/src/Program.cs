/*
 * Starts the application. It stores a MyApplication instance in a static field so other code can
 * reach it, then runs it in debug mode. MyApplication supplies the application settings and, in
 * Run, routes unhandled exceptions from the UI thread and from other threads to a modal
 * ExceptionReporter before it opens SidebarForm. EverInfo only groups a note store client with a
 * user.
 */
using System;
using System.Windows.Forms;
using TorriNo;
using TorriNo.WinForms;


namespace DralaviaNote
{
    public class EverInfo {
        public Evernote.EDAM.NoteStore.NoteStore.Client noteStore;
        public Evernote.EDAM.Type.User user;
    }
    static class Program
    {
        public static MyApplication MyApp;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            MyApp = new MyApplication();
            MyApp.InDebugMode = true;
            MyApp.RunProgram();
        }
    }

    public class MyApplication : ApplicationWinForm
    {
        protected override AppSettings GetApplicationSettings() {
            return new AppSettings("DralaviaNote", "DralaviaNote", "DralaviaNote", "1.11");
        }
        protected override void Run(string[] args)
        {
            // ThreadException covers exceptions on the UI thread. CatchException mode sends them
            // here, and that mode must be set before Application.Run creates the form.
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler((s, e) => ShowError(e.Exception));
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // This handler covers exceptions from other threads. ExceptionObject is typed as
            // object, so it is cast to Exception.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((s, e) => ShowError((Exception)e.ExceptionObject));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new  SidebarForm(args));
        }

        public void ShowError(Exception ex) {
            var win = new TorriNo.ExceptionReporter(AppSettings, ex);
            // ShowDialog blocks until the report window closes.
            win.ShowDialog();
        }
        public void ShowError(string message, Exception ex) {
            // The message becomes the outer exception and the original becomes its inner
            // exception.
            ShowError(new Exception(message, ex));
        }
    }
}
