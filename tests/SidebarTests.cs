/*
 * Opens the real SidebarForm and its dialogs on one shared UI thread, with settings in the
 * registry under the program's key and notes in a NotesTests folder. Each test posts its work to
 * that thread and waits with a timeout, and exceptions raised there are rethrown on the test
 * thread. A form timer closes every ExceptionReporter that appears and keeps its trace text. The
 * sidebar counts as started once its first report, the unregistrable hotkey, has been seen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorriNo;
using TorriNo.Utils.Storages;
using Xunit;

namespace DralaviaNote.Tests
{
    /// <summary>
    /// The sidebar and its dialogs, run on a thread of their own under Xvfb with the settings in
    /// the registry, as the program keeps them.
    /// </summary>
    public class SidebarTests : IDisposable
    {
        /// <summary>
        /// Borrowed for its temporary folder, settings and WriteNote, and disposed in this class's
        /// Dispose.
        /// </summary>
        private readonly NotesTests notes = new NotesTests();
        /// <summary>
        /// Captures console output, where the sidebar logs the Evernote calls it makes.
        /// </summary>
        private readonly StringWriter console = new StringWriter();
        private readonly ThisAppStorage registry = new ThisAppStorage(new RegistryStorager("DralaviaNote", RegistryStorageType.CURRENT_USER));

        public SidebarTests()
        {
            Program.MyApp = new MyApplication();
            // The value is discarded, but reading IsFirstRun makes later reads false, as the
            // AppStorage test shows, so the sidebar does not start on a first run.
            var unused = registry.IsFirstRun;
            // The registry outlives each test, so no note is chosen unless a test sets one.
            registry.NoteGuid = "";
            Console.SetOut(console);
        }

        public void Dispose()
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            notes.Dispose();
        }

        /// <summary>
        /// One UI thread for every sidebar, as in the program: Mono posts the continuations of
        /// every form's awaits to the thread that first ran a message loop.
        /// </summary>
        private static readonly Control ui = StartUiThread();

        /// <summary>
        /// Error reports that the sidebar shows meanwhile are closed, and their texts kept here.
        /// </summary>
        private readonly List<string> reports = new List<string>();

        /// <summary>
        /// The control is created on the new thread, so BeginInvoke and Invoke on it run there.
        /// Waiting for ready guarantees the handle exists before the control is returned, because
        /// WinForms refuses BeginInvoke on a control without one.
        /// </summary>
        private static Control StartUiThread()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            // Application.Run with no form never returns, so the thread must be a background one
            // to let the process end.
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            return control;
        }

        /// <summary>
        /// Starts the sidebar on the stand-in's folder and runs the job once it has started, that
        /// is once the hotkey, which can't be registered here, is reported.
        /// </summary>
        private void RunSidebar(Func<SidebarForm, Task> job)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            // The work is posted rather than invoked, which leaves the test thread free to wait
            // with a timeout.
            ui.BeginInvoke((Action)(() =>
            {
                var sidebar = new SidebarForm(new[] { "token", notes.Folder });
                // Polls every 50 ms. The reports list is written only on the UI thread and read by
                // the test after done is set.
                var reportCloser = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
                reportCloser.Tick += (s, e) =>
                {
                    foreach (var report in Application.OpenForms.OfType<ExceptionReporter>().ToList())
                    {
                        reports.Add(report.Controls.Find("cExceptionTrace", false)[0].Text);
                        report.Close();
                    }
                };
                sidebar.Shown += async (s, e) =>
                {
                    try
                    {
                        // If no report ever appears this loop never ends, and the 60-second wait
                        // fails the test.
                        while (reports.Count == 0)
                            await Task.Delay(50);
                        await job(sidebar);
                    }
                    catch (Exception ex) { error = ex; }
                    reportCloser.Dispose();
                    sidebar.Dispose();
                    done.Set();
                };
                sidebar.Show();
            }));
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "the sidebar did not finish");
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Acts on the settings dialog as a user would once it lists the notes, then presses the
        /// button.
        /// </summary>
        private static void OnSettingsDialog(Action<Func<string, Control>> choose, string button)
        {
            // A WinForms timer ticks on the thread that started it, so this must be called on the
            // UI thread just before ShowSettings opens the dialog.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<SettingsForm>().FirstOrDefault();
                Func<string, Control> control = name => dialog.Controls.Find(name, true)[0];
                // The short-circuit calls control only once the dialog is found. Three items are
                // enough for the index 2 chosen below.
                if (dialog == null || ((ComboBox)control("cNote")).Items.Count < 3)
                    return;
                // Disposed first so no later tick acts on the same dialog.
                timer.Dispose();
                choose(control);
                ((Button)control(button)).PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void SettingsDialogKeepsItsChoicesOnOkOnlyAndLoadsTheChosenNote()
        {
            notes.WriteNote("first", "First", "<div>1</div>", DateTime.Now);
            notes.WriteNote("second", "Second", "<div>2</div>", DateTime.Now);
            registry.NoteGuid = "first";
            registry.NoteBackupGuid = "";
            registry.Docking = DockingType.RIGHT;
            registry.SpecialHotkey = HotkeyType.SHIFTx2;
            // Note index 2 and backup index 1 end up as second and first, and the docking and
            // hotkey indexes are the enum values cast to int.
            Action<Func<string, Control>> choices = control =>
            {
                ((ComboBox)control("cNote")).SelectedIndex = 2;
                ((ComboBox)control("cBackup")).SelectedIndex = 1;
                ((ComboBox)control("cDocking")).SelectedIndex = (int)DockingType.LEFT;
                ((ComboBox)control("cHotKey")).SelectedIndex = (int)HotkeyType.CUSTOM;
                ((CheckBox)control("cShift")).Checked = true;
            };

            RunSidebar(async sidebar =>
            {
                OnSettingsDialog(choices, "cCancel");
                await sidebar.ShowSettings();
                Assert.Equal("first", registry.NoteGuid);
                Assert.Equal(DockingType.RIGHT, registry.Docking);

                OnSettingsDialog(choices, "cOK");
                await sidebar.ShowSettings();
                // LEFT docking moves the sidebar to the left edge of the primary screen's working
                // area.
                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Left, sidebar.Left);
            });

            // A new storage reads the registry again, which proves the choices were written there.
            var restarted = new ThisAppStorage(new RegistryStorager("DralaviaNote", RegistryStorageType.CURRENT_USER));
            Assert.Equal("second", restarted.NoteGuid);
            Assert.Equal("first", restarted.NoteBackupGuid);
            Assert.Equal(DockingType.LEFT, restarted.Docking);
            Assert.Equal(HotkeyType.CUSTOM, restarted.SpecialHotkey);
            Assert.True(restarted.HotKeyShift);
            // The last logged call shows that the newly chosen note was fetched.
            Assert.EndsWith("Evernote: GetNote Second", console.ToString().Trim());
        }

        [Fact]
        public void FormattingButtonsDoNothingWithoutTheBrowsersDocument()
        {
            RunSidebar(sidebar =>
            {
                // Every toolbar button is clicked with no document loaded, and the test passes if
                // none throws.
                foreach (ToolStripItem button in ((ToolStrip)sidebar.Controls.Find("cToolStrip", false)[0]).Items)
                    button.PerformClick();
                return Task.CompletedTask;
            });
        }
    
        [Fact]
        public void HotKeyThatCannotBeRegisteredIsReportedOnceAndTheSidebarGoesOn()
        {
            RunSidebar(async sidebar =>
            {
                // Leaves time for a second report, so Single checks that the failure is reported
                // only once.
                await Task.Delay(300);
                Assert.True(sidebar.Visible);
            });
            Assert.Single(reports);
            Assert.StartsWith("Exception: " + Resources.translates.CannotRegisterHotkey, reports[0]);
        }
    
        [Fact]
        public void ExceptionReporterListsEveryInnerException()
        {
            string trace = null;
            ui.Invoke((Action)(() =>
            {
                var error = new Exception("outer", new InvalidOperationException("middle", new ArgumentException("inner")));
                using (var reporter = new ExceptionReporter(Program.MyApp.AppSettings, error))
                    trace = reporter.Controls.Find("cExceptionTrace", false)[0].Text;
            }));
            Assert.Contains("Exception: outer", trace);
            Assert.Contains("InvalidOperationException: middle", trace);
            Assert.Contains("ArgumentException: inner", trace);
        }
    }
}
