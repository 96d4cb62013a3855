/*
 * Copies the stored settings into the controls when the form is built and fills both note lists
 * from the account when it loads. Every edit stays in the controls and in hotKeyKey until
 * cOK_Click writes them back. Combo box positions map straight onto stored values: docking and
 * hotkey items are cast to and from their enums, and note items index into noteGuids, whose first
 * entry matches the chooseHere item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DralaviaNote.Core;
using DralaviaNote.Resources;

namespace DralaviaNote
{
    /// <summary>
    /// The settings dialog: the note and its backup, docking, hotkey, run after logon and account.
    /// OK stores every value in ThisAppStorage; Cancel changes nothing.
    /// </summary>
    public class SettingsForm : Form
    {
        private Label cNoteLabel;
        private ComboBox cNote;
        private Label cBackupLabel;
        private ComboBox cBackup;
        private Label cDockingLabel;
        private ComboBox cDocking;
        private Label cHotKeyLabel;
        private ComboBox cHotKey;
        private CheckBox cCtrl;
        private CheckBox cAlt;
        private CheckBox cShift;
        private TextBox cKey;
        private Label cChangeWorksAfterRestart;
        private CheckBox cRunAfterLogon;
        private Label cAccountLabel;
        private Label cUsernameLabel;
        private Label cUsername;
        private Button cSignInAsDifferentUser;
        private Button cOK;
        private Button cCancel;
        private System.ComponentModel.IContainer components = null;

        private readonly ThisAppStorage appStorage;
        private readonly EvernoteManager evernoteManager;
        /// <summary>
        /// Guids of the notes in the order of both note lists; "" stands for chooseHere.
        /// </summary>
        private readonly List<string> noteGuids = new List<string> { "" };
        /// <summary>
        /// Key code of the custom hotkey, without modifiers; cKey_KeyDown changes it and OK writes
        /// it.
        /// </summary>
        private int hotKeyKey;

        internal SettingsForm(ThisAppStorage appStorage, EvernoteManager evernoteManager)
            : base()
        {
            this.InitializeComponent();
            this.appStorage = appStorage;
            this.evernoteManager = evernoteManager;

            this.Text = translates.Settings;
            this.cNoteLabel.Text = translates.NoteGUID;
            this.cBackupLabel.Text = translates.NoteDayGui;
            this.cDockingLabel.Text = translates.Docking;
            this.cHotKeyLabel.Text = translates.HotKey;
            this.cChangeWorksAfterRestart.Text = translates.changeWorksAfterRestart;
            this.cRunAfterLogon.Text = translates.RunAfterLogon;
            this.cAccountLabel.Text = translates.EvernoteAccount;
            this.cUsernameLabel.Text = translates.Username;
            this.cSignInAsDifferentUser.Text = translates.SignInAsDifferentUser;
            this.cOK.Text = translates.OK;
            this.cCancel.Text = translates.Cancel;

            this.cNote.Items.Add(translates.chooseHere);
            this.cBackup.Items.Add(translates.chooseHere);
            this.cDocking.Items.AddRange(new object[] { translates.disabled, translates.leftEdge, translates.rightEdge });
            // The cast ties each enum value to an item position, so these items must stay in the
            // enum's order.
            this.cDocking.SelectedIndex = (int)appStorage.Docking;
            this.cHotKey.Items.AddRange(new object[] { HotkeyType.SHIFTx2.ToString(), HotkeyType.CTRLx2.ToString(), HotkeyType.ALTx2.ToString(), translates.custom });
            // Setting the index fires cHotKey_SelectedIndexChanged, which turns on the custom key
            // controls only when the custom item is chosen.
            this.cHotKey.SelectedIndex = (int)appStorage.SpecialHotkey;
            this.cCtrl.Checked = appStorage.HotKeyCtrl;
            this.cAlt.Checked = appStorage.HotKeyAlt;
            this.cShift.Checked = appStorage.HotKeyShift;
            this.hotKeyKey = appStorage.HotKeyKey;
            this.cKey.Text = ((Keys)hotKeyKey).ToString();
            this.cRunAfterLogon.Checked = appStorage.Storager.GetOnStartup();
            this.ShowUserName();
        }

        private void ShowUserName()
        {
            this.cUsername.Text = evernoteManager.IsAuthorized ? evernoteManager.UserName : translates.notLogged;
        }

        /// <summary>
        /// Runs once the dialog appears, so it can paint while the notes load. Each note adds its
        /// guid and its title at the same position, so list index i always means noteGuids[i]. If
        /// loading fails, the lists keep only chooseHere, and the selection lines below still run.
        /// </summary>
        private async void SettingsForm_Load(object sender, EventArgs e)
        {
            try
            {
                foreach (var note in await evernoteManager.GetAllNotes())
                {
                    noteGuids.Add(note.NoteRef.Guid);
                    this.cNote.Items.Add(note.Title);
                    this.cBackup.Items.Add(note.Title);
                }
            }
            catch (Exception ex)
            {
                Program.MyApp.ShowError(translates.CannotLoadNote, ex);
            }
            // A stored guid that is not listed stays unselected, and OK keeps it.
            this.cNote.SelectedIndex = noteGuids.IndexOf(appStorage.NoteGuid);
            this.cBackup.SelectedIndex = noteGuids.IndexOf(appStorage.NoteBackupGuid);
        }

        private void cHotKey_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool custom = cHotKey.SelectedIndex == (int)HotkeyType.CUSTOM;
            this.cCtrl.Enabled = custom;
            this.cAlt.Enabled = custom;
            this.cShift.Enabled = custom;
            this.cKey.Enabled = custom;
        }

        /// <summary>
        /// The text box is read-only and only records the key. KeyCode leaves out the modifiers, so
        /// Ctrl+F5 stores F5 and the modifiers come from the check boxes. Suppressing the key press
        /// keeps the typed character out of the box.
        /// </summary>
        private void cKey_KeyDown(object sender, KeyEventArgs e)
        {
            hotKeyKey = (int)e.KeyCode;
            this.cKey.Text = e.KeyCode.ToString();
            e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Drops the current authorization, runs a new sign-in, then refreshes the user name on
        /// screen; nothing is written to storage here.
        /// </summary>
        private async void cSignInAsDifferentUser_Click(object sender, EventArgs e)
        {
            await evernoteManager.UnAuthenticate();
            await evernoteManager.Authenticate();
            ShowUserName();
        }

        /// <summary>
        /// Turns a list position into a guid and keeps the stored guid when nothing is selected.
        /// Index 0 gives the chooseHere entry, index 2 gives the second loaded note's guid, and -1
        /// (a stored note that is not listed) keeps the stored value.
        /// </summary>
        private string ChosenGuid(ComboBox list, string stored)
        {
            return list.SelectedIndex < 0 ? stored : noteGuids[list.SelectedIndex];
        }

        private void cOK_Click(object sender, EventArgs e)
        {
            appStorage.NoteGuid = ChosenGuid(cNote, appStorage.NoteGuid);
            appStorage.NoteBackupGuid = ChosenGuid(cBackup, appStorage.NoteBackupGuid);
            appStorage.Docking = (DockingType)cDocking.SelectedIndex;
            appStorage.SpecialHotkey = (HotkeyType)cHotKey.SelectedIndex;
            appStorage.HotKeyCtrl = cCtrl.Checked;
            appStorage.HotKeyAlt = cAlt.Checked;
            appStorage.HotKeyShift = cShift.Checked;
            appStorage.HotKeyKey = hotKeyKey;
            // The path is wrapped in quotes so that spaces in it do not split it.
            appStorage.Storager.SetOnStartup(cRunAfterLogon.Checked, "\"" + Application.ExecutablePath + "\"");
            // Setting DialogResult closes the modal dialog with OK. cOK has no DialogResult of its
            // own, so the dialog stays open until all the values above are written.
            this.DialogResult = DialogResult.OK;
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
        /// Builds and places the controls and wires their events. cKey is read-only, so only
        /// cKey_KeyDown changes it, and cCancel closes the dialog with Cancel without running any
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.cNoteLabel = new System.Windows.Forms.Label();
            this.cNote = new System.Windows.Forms.ComboBox();
            this.cBackupLabel = new System.Windows.Forms.Label();
            this.cBackup = new System.Windows.Forms.ComboBox();
            this.cDockingLabel = new System.Windows.Forms.Label();
            this.cDocking = new System.Windows.Forms.ComboBox();
            this.cHotKeyLabel = new System.Windows.Forms.Label();
            this.cHotKey = new System.Windows.Forms.ComboBox();
            this.cCtrl = new System.Windows.Forms.CheckBox();
            this.cAlt = new System.Windows.Forms.CheckBox();
            this.cShift = new System.Windows.Forms.CheckBox();
            this.cKey = new System.Windows.Forms.TextBox();
            this.cChangeWorksAfterRestart = new System.Windows.Forms.Label();
            this.cRunAfterLogon = new System.Windows.Forms.CheckBox();
            this.cAccountLabel = new System.Windows.Forms.Label();
            this.cUsernameLabel = new System.Windows.Forms.Label();
            this.cUsername = new System.Windows.Forms.Label();
            this.cSignInAsDifferentUser = new System.Windows.Forms.Button();
            this.cOK = new System.Windows.Forms.Button();
            this.cCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cNoteLabel
            // 
            this.cNoteLabel.Location = new System.Drawing.Point(12, 15);
            this.cNoteLabel.Name = "cNoteLabel";
            this.cNoteLabel.Size = new System.Drawing.Size(115, 13);
            // 
            // cNote
            // 
            this.cNote.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cNote.Location = new System.Drawing.Point(130, 12);
            this.cNote.Name = "cNote";
            this.cNote.Size = new System.Drawing.Size(220, 21);
            this.cNote.TabIndex = 0;
            // 
            // cBackupLabel
            // 
            this.cBackupLabel.Location = new System.Drawing.Point(12, 42);
            this.cBackupLabel.Name = "cBackupLabel";
            this.cBackupLabel.Size = new System.Drawing.Size(115, 13);
            // 
            // cBackup
            // 
            this.cBackup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBackup.Location = new System.Drawing.Point(130, 39);
            this.cBackup.Name = "cBackup";
            this.cBackup.Size = new System.Drawing.Size(220, 21);
            this.cBackup.TabIndex = 1;
            // 
            // cDockingLabel
            // 
            this.cDockingLabel.Location = new System.Drawing.Point(12, 69);
            this.cDockingLabel.Name = "cDockingLabel";
            this.cDockingLabel.Size = new System.Drawing.Size(115, 13);
            // 
            // cDocking
            // 
            this.cDocking.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cDocking.Location = new System.Drawing.Point(130, 66);
            this.cDocking.Name = "cDocking";
            this.cDocking.Size = new System.Drawing.Size(220, 21);
            this.cDocking.TabIndex = 2;
            // 
            // cHotKeyLabel
            // 
            this.cHotKeyLabel.Location = new System.Drawing.Point(12, 96);
            this.cHotKeyLabel.Name = "cHotKeyLabel";
            this.cHotKeyLabel.Size = new System.Drawing.Size(115, 13);
            // 
            // cHotKey
            // 
            this.cHotKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cHotKey.Location = new System.Drawing.Point(130, 93);
            this.cHotKey.Name = "cHotKey";
            this.cHotKey.Size = new System.Drawing.Size(220, 21);
            this.cHotKey.TabIndex = 3;
            this.cHotKey.SelectedIndexChanged += new System.EventHandler(this.cHotKey_SelectedIndexChanged);
            // 
            // cCtrl
            // 
            this.cCtrl.Location = new System.Drawing.Point(130, 120);
            this.cCtrl.Name = "cCtrl";
            this.cCtrl.Size = new System.Drawing.Size(48, 17);
            this.cCtrl.TabIndex = 4;
            this.cCtrl.Text = "Ctrl";
            // 
            // cAlt
            // 
            this.cAlt.Location = new System.Drawing.Point(180, 120);
            this.cAlt.Name = "cAlt";
            this.cAlt.Size = new System.Drawing.Size(42, 17);
            this.cAlt.TabIndex = 5;
            this.cAlt.Text = "Alt";
            // 
            // cShift
            // 
            this.cShift.Location = new System.Drawing.Point(224, 120);
            this.cShift.Name = "cShift";
            this.cShift.Size = new System.Drawing.Size(52, 17);
            this.cShift.TabIndex = 6;
            this.cShift.Text = "Shift";
            // 
            // cKey
            // 
            this.cKey.Location = new System.Drawing.Point(280, 118);
            this.cKey.Name = "cKey";
            this.cKey.ReadOnly = true;
            this.cKey.Size = new System.Drawing.Size(70, 20);
            this.cKey.TabIndex = 7;
            this.cKey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cKey_KeyDown);
            // 
            // cChangeWorksAfterRestart
            // 
            this.cChangeWorksAfterRestart.Location = new System.Drawing.Point(130, 143);
            this.cChangeWorksAfterRestart.Name = "cChangeWorksAfterRestart";
            this.cChangeWorksAfterRestart.Size = new System.Drawing.Size(220, 13);
            // 
            // cRunAfterLogon
            // 
            this.cRunAfterLogon.Location = new System.Drawing.Point(12, 168);
            this.cRunAfterLogon.Name = "cRunAfterLogon";
            this.cRunAfterLogon.Size = new System.Drawing.Size(338, 17);
            this.cRunAfterLogon.TabIndex = 8;
            // 
            // cAccountLabel
            // 
            this.cAccountLabel.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
            this.cAccountLabel.Location = new System.Drawing.Point(12, 198);
            this.cAccountLabel.Name = "cAccountLabel";
            this.cAccountLabel.Size = new System.Drawing.Size(338, 13);
            // 
            // cUsernameLabel
            // 
            this.cUsernameLabel.Location = new System.Drawing.Point(12, 222);
            this.cUsernameLabel.Name = "cUsernameLabel";
            this.cUsernameLabel.Size = new System.Drawing.Size(115, 13);
            // 
            // cUsername
            // 
            this.cUsername.Location = new System.Drawing.Point(130, 222);
            this.cUsername.Name = "cUsername";
            this.cUsername.Size = new System.Drawing.Size(220, 13);
            // 
            // cSignInAsDifferentUser
            // 
            this.cSignInAsDifferentUser.Location = new System.Drawing.Point(130, 243);
            this.cSignInAsDifferentUser.Name = "cSignInAsDifferentUser";
            this.cSignInAsDifferentUser.Size = new System.Drawing.Size(220, 23);
            this.cSignInAsDifferentUser.TabIndex = 9;
            this.cSignInAsDifferentUser.Click += new System.EventHandler(this.cSignInAsDifferentUser_Click);
            // 
            // cOK
            // 
            this.cOK.Location = new System.Drawing.Point(194, 290);
            this.cOK.Name = "cOK";
            this.cOK.Size = new System.Drawing.Size(75, 23);
            this.cOK.TabIndex = 10;
            this.cOK.Click += new System.EventHandler(this.cOK_Click);
            // 
            // cCancel
            // 
            this.cCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cCancel.Location = new System.Drawing.Point(275, 290);
            this.cCancel.Name = "cCancel";
            this.cCancel.Size = new System.Drawing.Size(75, 23);
            this.cCancel.TabIndex = 11;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.cOK;
            this.CancelButton = this.cCancel;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(362, 325);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.cNoteLabel, this.cNote, this.cBackupLabel, this.cBackup, this.cDockingLabel, this.cDocking,
            this.cHotKeyLabel, this.cHotKey, this.cCtrl, this.cAlt, this.cShift, this.cKey, this.cChangeWorksAfterRestart,
            this.cRunAfterLogon, this.cAccountLabel, this.cUsernameLabel, this.cUsername, this.cSignInAsDifferentUser,
            this.cOK, this.cCancel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SettingsForm";
            this.Load += new System.EventHandler(this.SettingsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
