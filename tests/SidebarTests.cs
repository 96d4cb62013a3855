using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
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
        private readonly NotesTests notes = new NotesTests();
        private readonly StringWriter console = new StringWriter();
        private readonly ThisAppStorage registry = new ThisAppStorage(new RegistryStorager("DralaviaNote", RegistryStorageType.CURRENT_USER));

        public SidebarTests()
        {
            Program.MyApp = new MyApplication();
            var unused = registry.IsFirstRun;
            Console.SetOut(console);
        }

        public void Dispose()
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            notes.Dispose();
        }

        private void RunSidebar(Func<SidebarForm, Task> job)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var sidebar = new SidebarForm(new[] { "token", notes.Folder });
                sidebar.Shown += async (s, e) =>
                {
                    try { await job(sidebar); }
                    catch (Exception ex) { error = ex; }
                    Application.ExitThread();
                };
                Application.Run(sidebar);
            });
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the sidebar did not finish");
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Acts on the settings dialog as a user would once it lists the notes, then presses the
        /// button.
        /// </summary>
        private static void OnSettingsDialog(Action<Func<string, Control>> choose, string button)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<SettingsForm>().FirstOrDefault();
                Func<string, Control> control = name => dialog.Controls.Find(name, true)[0];
                if (dialog == null || ((ComboBox)control("cNote")).Items.Count < 3)
                    return;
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
                Assert.Equal(Screen.PrimaryScreen.WorkingArea.Left, sidebar.Left);
            });

            var restarted = new ThisAppStorage(new RegistryStorager("DralaviaNote", RegistryStorageType.CURRENT_USER));
            Assert.Equal("second", restarted.NoteGuid);
            Assert.Equal("first", restarted.NoteBackupGuid);
            Assert.Equal(DockingType.LEFT, restarted.Docking);
            Assert.Equal(HotkeyType.CUSTOM, restarted.SpecialHotkey);
            Assert.True(restarted.HotKeyShift);
            Assert.EndsWith("Evernote: GetNote Second", console.ToString().Trim());
        }

        [Fact]
        public void FormattingButtonsDoNothingWithoutTheBrowsersDocument()
        {
            RunSidebar(sidebar =>
            {
                foreach (ToolStripItem button in ((ToolStrip)sidebar.Controls.Find("cToolStrip", false)[0]).Items)
                    button.PerformClick();
                return Task.CompletedTask;
            });
        }
    }
}
