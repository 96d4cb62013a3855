/*
 * Runs the program's main window: a tool window, not shown in the taskbar, that holds an editable
 * browser showing the main note, plus a tray menu that opens it, changes settings, reloads or
 * exits. The constructor builds storage, the note connection and NotesManager, then places the
 * window. On first showing, the note loads, settings open on a first run, and the global hotkey is
 * registered. The body's HTML is saved whenever the window hides and on exit. A user close only
 * hides the window; only cMenuExit_Click really closes it.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using DralaviaNote.Core;
using DralaviaNote.Resources;
using TorriNo.Utils.Storages;

namespace DralaviaNote
{
    /// <summary>
    /// The note sidebar: a tray icon and a window docked to a screen edge that edits the main note.
    /// </summary>
    public class SidebarForm : Form
    {
        /// <summary>
        /// Key pair passed to ByKeyAndSecret when the program gets fewer than two arguments.
        /// </summary>
        private const string ConsumerKey = "dralavianote";
        private const string ConsumerSecret = "dralavianote-secret";

        private WebBrowser cBrowser;
        private ToolStrip cToolStrip;
        private ToolStripButton cBold;
        private ToolStripButton cItalic;
        private ToolStripButton cHeader;
        private ToolStripButton cHr;
        private ToolStripButton cNumberedList;
        private ToolStripButton cUnorderedList;
        private ToolStripButton cTick;
        private ToolStripButton cRemoveFormating;
        private NotifyIcon cNotifyIcon;
        private ContextMenuStrip cMenu;
        private ToolStripMenuItem cMenuNotes;
        private ToolStripMenuItem cMenuSettings;
        private ToolStripMenuItem cMenuReconnect;
        private ToolStripMenuItem cMenuExit;
        private System.ComponentModel.IContainer components = null;

        private readonly ThisAppStorage appStorage;
        private readonly EvernoteManager evernoteManager;
        private readonly NotesManager notesManager;
        private readonly GlobalHotKey hotKey = new GlobalHotKey();
        /// <summary>
        /// True while code sets the bounds, so KeepDimension does not store them. It starts true
        /// because Move and Resize can fire during construction.
        /// </summary>
        private bool placing = true;
        /// <summary>
        /// Set only by cMenuExit_Click; it stops FormClosing from cancelling and VisibleChanged
        /// from saving a second time.
        /// </summary>
        private bool exiting;

        /// <summary>
        /// args: a developer token and a note store URL, or nothing for the program's own key.
        /// </summary>
        public SidebarForm(string[] args)
            : base()
        {
            this.InitializeComponent();
            // Settings live in the current user's registry under the registry name from
            // AppSettings.
            this.appStorage = new ThisAppStorage(new RegistryStorager(Program.MyApp.AppSettings.AppNameForRegistry, RegistryStorageType.CURRENT_USER));
            this.evernoteManager = args.Length >= 2 ? EvernoteManager.ByToken(args[0], args[1]) : EvernoteManager.ByKeyAndSecret(ConsumerKey, ConsumerSecret);
            this.notesManager = new NotesManager(evernoteManager, appStorage, AppDomain.CurrentDomain.BaseDirectory);

            this.Text = Program.MyApp.AppSettings.ApplicationName;
            this.cNotifyIcon.Text = this.Text;
            this.cMenuNotes.Text = translates.Notes;
            this.cMenuSettings.Text = translates.Settings;
            this.cMenuReconnect.Text = translates.Reconnect;
            this.cMenuExit.Text = translates.Exit;
            this.cBold.Text = translates.Bold;
            this.cItalic.Text = translates.Italic;
            this.cHeader.Text = translates.Header;
            this.cHr.Text = translates.Hr;
            this.cNumberedList.Text = translates.NumberedList;
            this.cUnorderedList.Text = translates.UnorderedList;
            this.cTick.Text = translates.Tick;
            this.cRemoveFormating.Text = translates.RemoveFormating;
            this.SetWorking(false);
            this.PlaceSidebar();
            // Pressed is wired here, but the hotkey is registered only later, in
            // SidebarForm_Shown.
            this.hotKey.Pressed += new EventHandler(this.ToggleSidebar);
        }

        /// <summary>
        /// LEFT and RIGHT take the working area's full height at that edge, NONE the stored place.
        /// </summary>
        internal void PlaceSidebar()
        {
            // Example: with a working area of 0,0,1920,1040 and a stored width of 300, LEFT gives
            // bounds 0,0,300,1040 and RIGHT gives 1620,0,300,1040; only the stored width survives
            // docking.
            placing = true;
            Screen screen = Screen.PrimaryScreen;
            Rectangle area = screen.WorkingArea;
            Rectangle dimension = appStorage.GetWindowDimension(screen);
            if (appStorage.Docking == DockingType.LEFT)
                dimension = new Rectangle(area.Left, area.Top, dimension.Width, area.Height);
            else if (appStorage.Docking == DockingType.RIGHT)
                dimension = new Rectangle(area.Right - dimension.Width, area.Top, dimension.Width, area.Height);
            this.Bounds = dimension;
            placing = false;
        }

        /// <summary>
        /// Stores the bounds after the user moves or resizes the window. It skips placement by
        /// code, hidden windows, and minimized or maximized states, so those bounds never replace
        /// the normal ones.
        /// </summary>
        private void KeepDimension(object sender, EventArgs e)
        {
            if (!placing && this.Visible && this.WindowState == FormWindowState.Normal)
                appStorage.SetWindowDimension(this.Bounds);
        }

        private void SetWorking(bool working)
        {
            this.cNotifyIcon.Icon = working ? Properties.Resources.icon_notify_progress : Properties.Resources.icon_notify;
        }

        /// <summary>
        /// Connects before fetching the main note; a null HTML keeps the browser's current page.
        /// Any failure is shown, and finally always restores the idle icon.
        /// </summary>
        internal async Task LoadNote()
        {
            SetWorking(true);
            try
            {
                await evernoteManager.ConnectToEvernote();
                string html = await notesManager.GetMainNoteHtml();
                if (html != null)
                    this.cBrowser.DocumentText = html;
            }
            catch (Exception ex)
            {
                Program.MyApp.ShowError(translates.ConnectionUnsuccessful, ex);
            }
            finally
            {
                SetWorking(false);
            }
        }

        /// <summary>
        /// Saves the loaded body's HTML; nothing while no note is loaded or the browser holds no
        /// document.
        /// </summary>
        internal async Task SaveNote()
        {
            if (!notesManager.AreNotesLoaded || cBrowser.Document == null || cBrowser.Document.Body == null)
                return;
            SetWorking(true);
            try
            {
                // Only the body's inner HTML is sent, not the whole document.
                await notesManager.SaveMainNote(cBrowser.Document.Body.InnerHtml);
            }
            catch (Exception ex)
            {
                Program.MyApp.ShowError(translates.IAmSorryTextCannotBeSaved, ex);
            }
            finally
            {
                SetWorking(false);
            }
        }

        /// <summary>
        /// Shows the settings dialog; after OK the sidebar is placed again and, when a note choice
        /// changed, what it holds is saved and the newly chosen note is loaded.
        /// </summary>
        internal async Task ShowSettings()
        {
            // The guids are read before the dialog, so a change can be detected after it writes
            // new ones.
            string noteGuid = appStorage.NoteGuid;
            string noteBackupGuid = appStorage.NoteBackupGuid;
            using (var settings = new SettingsForm(appStorage, evernoteManager))
            {
                if (settings.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            // The window is placed again on OK because docking may have changed.
            PlaceSidebar();
            if (noteGuid != appStorage.NoteGuid || noteBackupGuid != appStorage.NoteBackupGuid)
            {
                // Saving comes before ReloadNotes and LoadNote, so the edits on screen are written
                // before the browser is filled again.
                await SaveNote();
                notesManager.ReloadNotes();
                await LoadNote();
            }
        }

        /// <summary>
        /// The order matters: the note loads first, a first run then opens settings, and only then
        /// is the hotkey registered, so it uses the keys just chosen. Later hotkey changes wait for
        /// a restart, because this is the only registration. A failed registration is reported, and
        /// the sidebar can still be reached through the tray icon.
        /// </summary>
        private async void SidebarForm_Shown(object sender, EventArgs e)
        {
            await LoadNote();
            if (appStorage.IsFirstRun)
                await ShowSettings();
            try
            {
                hotKey.Register(this.Handle, GlobalHotKey.Code(appStorage));
            }
            catch (Exception ex)
            {
                Program.MyApp.ShowError(translates.CannotRegisterHotkey, ex);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // A hotkey message toggles the sidebar and is still passed on to the base handling.
            if (m.Msg == GlobalHotKey.WM_HOTKEY)
                ToggleSidebar(this, EventArgs.Empty);
            base.WndProc(ref m);
        }

        /// <summary>
        /// Runs the button's command, held in its Tag, on the browser's document; Header formats
        /// the block as h1.
        /// </summary>
        private void cFormat_Click(object sender, EventArgs e)
        {
            if (cBrowser.Document != null)
                cBrowser.Document.ExecCommand((string)((ToolStripItem)sender).Tag, false, sender == cHeader ? "<h1>" : null);
        }

        /// <summary>
        /// Inserts a checkbox at the caret, then replaces it with the not-editable span that loaded
        /// checkboxes get.
        /// </summary>
        private void cTick_Click(object sender, EventArgs e)
        {
            HtmlDocument document = cBrowser.Document;
            if (document == null)
                return;
            // A 32-digit id without hyphens lets GetElementById find exactly the new input among
            // the existing elements.
            string id = Guid.NewGuid().ToString("N");
            document.ExecCommand("InsertInputCheckbox", false, id);
            // The span only parses the markup; its first child node replaces the inserted input.
            HtmlElement holder = document.CreateElement("span");
            holder.InnerHtml = EvernoteBrowserConvertor.MakeNotEditable("<input type=checkbox>");
            ((mshtml.IHTMLDOMNode)document.GetElementById(id).DomElement).replaceNode((mshtml.IHTMLDOMNode)holder.FirstChild.DomElement);
        }

        private void cBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Setting DocumentText loads a new document, so the body is made editable again after
            // every load.
            cBrowser.Document.Body.SetAttribute("contentEditable", "true");
        }

        private async void SidebarForm_VisibleChanged(object sender, EventArgs e)
        {
            // Hiding the window saves the note; during exit, cMenuExit_Click has already saved it.
            if (!this.Visible && !exiting)
                await SaveNote();
        }

        private void SidebarForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close only hides the window and keeps the tray icon. Other close reasons, and
            // any close after exiting is set, go through.
            if (!exiting && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void cNotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // A right click is left to the tray icon's context menu.
            if (e.Button == MouseButtons.Left)
                ToggleSidebar(sender, e);
        }

        private void ToggleSidebar(object sender, EventArgs e)
        {
            if (this.Visible)
                this.Hide();
            else
                cMenuNotes_Click(sender, e);
        }

        private void cMenuNotes_Click(object sender, EventArgs e)
        {
            this.Show();
            this.Activate();
        }

        private async void cMenuSettings_Click(object sender, EventArgs e)
        {
            await ShowSettings();
        }

        private async void cMenuReconnect_Click(object sender, EventArgs e)
        {
            // Reloading without SaveNote drops unsaved edits, so the user must confirm with Yes
            // first.
            if (MessageBox.Show(translates.ReconnectWithDiscard, this.Text, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;
            notesManager.ReloadNotes();
            await LoadNote();
        }

        private async void cMenuExit_Click(object sender, EventArgs e)
        {
            // The note is saved before exiting is set; then the hotkey is freed and the tray icon
            // is hidden before Close.
            await SaveNote();
            exiting = true;
            hotKey.Dispose();
            this.cNotifyIcon.Visible = false;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// components owns the tray icon and its menu, so Dispose frees them. Move and Resize both
        /// feed KeepDimension, and the Manual start position keeps the bounds that PlaceSidebar
        /// sets.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cBrowser = new System.Windows.Forms.WebBrowser();
            this.cToolStrip = new System.Windows.Forms.ToolStrip();
            this.cBold = new System.Windows.Forms.ToolStripButton();
            this.cItalic = new System.Windows.Forms.ToolStripButton();
            this.cHeader = new System.Windows.Forms.ToolStripButton();
            this.cHr = new System.Windows.Forms.ToolStripButton();
            this.cNumberedList = new System.Windows.Forms.ToolStripButton();
            this.cUnorderedList = new System.Windows.Forms.ToolStripButton();
            this.cTick = new System.Windows.Forms.ToolStripButton();
            this.cRemoveFormating = new System.Windows.Forms.ToolStripButton();
            this.cNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.cMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cMenuNotes = new System.Windows.Forms.ToolStripMenuItem();
            this.cMenuSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.cMenuReconnect = new System.Windows.Forms.ToolStripMenuItem();
            this.cMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.cToolStrip.SuspendLayout();
            this.cMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // cBrowser
            // 
            this.cBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cBrowser.Name = "cBrowser";
            this.cBrowser.TabIndex = 0;
            this.cBrowser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.cBrowser_DocumentCompleted);
            // 
            // cToolStrip
            // 
            this.cToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cBold,
            this.cItalic,
            this.cHeader,
            this.cHr,
            this.cNumberedList,
            this.cUnorderedList,
            this.cTick,
            this.cRemoveFormating});
            this.cToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.cToolStrip.Name = "cToolStrip";
            this.cToolStrip.TabIndex = 1;
            // 
            // cBold
            // 
            this.cBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cBold.Name = "cBold";
            this.cBold.Tag = "Bold";
            this.cBold.Click += new System.EventHandler(this.cFormat_Click);
            // 
            // cItalic
            // 
            this.cItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cItalic.Name = "cItalic";
            this.cItalic.Tag = "Italic";
            this.cItalic.Click += new System.EventHandler(this.cFormat_Click);
            // 
            // cHeader
            // 
            this.cHeader.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cHeader.Name = "cHeader";
            this.cHeader.Tag = "FormatBlock";
            this.cHeader.Click += new System.EventHandler(this.cFormat_Click);
            // 
            // cHr
            // 
            this.cHr.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cHr.Name = "cHr";
            this.cHr.Tag = "InsertHorizontalRule";
            this.cHr.Click += new System.EventHandler(this.cFormat_Click);
            // 
            // cNumberedList
            // 
            this.cNumberedList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cNumberedList.Name = "cNumberedList";
            this.cNumberedList.Tag = "InsertOrderedList";
            this.cNumberedList.Click += new System.EventHandler(this.cFormat_Click);
            // 
            // cUnorderedList
            // 
            this.cUnorderedList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cUnorderedList.Name = "cUnorderedList";
            this.cUnorderedList.Tag = "InsertUnorderedList";
            this.cUnorderedList.Click += new System.EventHandler(this.cFormat_Click);
            // 
            // cTick
            // 
            this.cTick.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cTick.Name = "cTick";
            this.cTick.Click += new System.EventHandler(this.cTick_Click);
            // 
            // cRemoveFormating
            // 
            this.cRemoveFormating.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cRemoveFormating.Name = "cRemoveFormating";
            this.cRemoveFormating.Tag = "RemoveFormat";
            this.cRemoveFormating.Click += new System.EventHandler(this.cFormat_Click);
            // 
            // cNotifyIcon
            // 
            this.cNotifyIcon.ContextMenuStrip = this.cMenu;
            this.cNotifyIcon.Visible = true;
            this.cNotifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.cNotifyIcon_MouseClick);
            // 
            // cMenu
            // 
            this.cMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cMenuNotes,
            this.cMenuSettings,
            this.cMenuReconnect,
            this.cMenuExit});
            this.cMenu.Name = "cMenu";
            // 
            // cMenuNotes
            // 
            this.cMenuNotes.Name = "cMenuNotes";
            this.cMenuNotes.Click += new System.EventHandler(this.cMenuNotes_Click);
            // 
            // cMenuSettings
            // 
            this.cMenuSettings.Name = "cMenuSettings";
            this.cMenuSettings.Click += new System.EventHandler(this.cMenuSettings_Click);
            // 
            // cMenuReconnect
            // 
            this.cMenuReconnect.Name = "cMenuReconnect";
            this.cMenuReconnect.Click += new System.EventHandler(this.cMenuReconnect_Click);
            // 
            // cMenuExit
            // 
            this.cMenuExit.Name = "cMenuExit";
            this.cMenuExit.Click += new System.EventHandler(this.cMenuExit_Click);
            // 
            // SidebarForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(330, 600);
            this.Controls.Add(this.cBrowser);
            this.Controls.Add(this.cToolStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "SidebarForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "SidebarForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SidebarForm_FormClosing);
            this.Shown += new System.EventHandler(this.SidebarForm_Shown);
            this.VisibleChanged += new System.EventHandler(this.SidebarForm_VisibleChanged);
            this.Move += new System.EventHandler(this.KeepDimension);
            this.Resize += new System.EventHandler(this.KeepDimension);
            this.cToolStrip.ResumeLayout(false);
            this.cToolStrip.PerformLayout();
            this.cMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
