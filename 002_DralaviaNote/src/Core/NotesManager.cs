/*
 * Sits between the UI and EvernoteManager, handling the note whose guid is stored in
 * ThisAppStorage. Loading converts the note to browser HTML and prefixes embedded styles. Saving
 * first refreshes an optional backup note, then converts the edited HTML to ENML and uploads it.
 * The main and backup NoteInfo objects are loaded lazily and cached until ReloadNotes clears them.
 */
using System;
using System.Threading.Tasks;
using Evernote.EDAM.Error;
using System.IO;

namespace DralaviaNote.Core
{


    class NotesManager {
        private readonly EvernoteManager eManager;
        private readonly ThisAppStorage appStorage;
        private readonly string exeDir;

        public NotesManager(EvernoteManager evernoteManager, ThisAppStorage appStorage, string exeDir) {
            this.eManager = evernoteManager;
            this.appStorage = appStorage;
            this.exeDir = exeDir;
        }

        public bool AreNotesLoaded { get { return mainNote != null; } }
        public async Task<string> GetMainNoteHtml() {
            // The method returns null when the session is not authenticated or no guid is stored,
            // so callers must handle null.
            if (!eManager.IsAuthorized || String.IsNullOrWhiteSpace(appStorage.NoteGuid))
                return null;
            var note = await GetMainNote();

            string styles = GetStyles();

            return "<html><head>" + styles + "</head><body>" + EvernoteBrowserConvertor.EvernoteToBrowser(note.Note.HtmlContent) + "</body></html>";
        }




        public async Task SaveMainNote(string html) {
            var note = await GetMainNote();
            // The backup runs before the new content is set, so it copies the note's previous
            // content.
            await BackupNote();
            string content = EvernoteBrowserConvertor.BrowserToEvernote(html);
            var noteContent = EvernoteSDK.ENNoteContent.NoteContentWithSanitizedHTML(content);
            note.Note.Content = noteContent;
            // note is the cached mainNote, so UpdateNote refreshes its Note and Updated in place.
            await eManager.UpdateNote(note);
        }

        public void ReloadNotes() {
            mainNote = null;
            backupNote = null;
        }

        async Task BackupNote() {
            // An empty guid, which is the stored default, turns backup off.
            if (appStorage.NoteBackupGuid == "")
                return;
            var bNote = await GetBackupNote();
            // Example: if the backup was updated at 09:00 and the main note at 10:00 the next day,
            // then 09:00 plus one day is earlier than 10:00, so the backup is rewritten.
            if (mainNote.Updated > bNote.Updated.AddDays(1)) {
                try {
                    bNote.Note.Content = EvernoteSDK.ENNoteContent.NoteContentWithSanitizedHTML(mainNote.Note.HtmlContent);
                    await eManager.UpdateNote(bNote);
                } catch (Exception ex) {
                    throw new Exception(Resources.translates.CannotSaveBackup, ex);
                }
            }
        }

        NoteInfo mainNote;
        NoteInfo backupNote;

        async Task<NoteInfo> GetMainNote() {
            if (mainNote == null)
                mainNote = await eManager.GetNote(appStorage.NoteGuid);
            return mainNote;
        }
        async Task<NoteInfo> GetBackupNote() {
            try {
                if (backupNote == null || backupNote.Note == null)
                    backupNote = await eManager.GetNote(appStorage.NoteBackupGuid);
            } catch (EDAMUserException ex) {
                throw new Exception(Resources.translates.CannotLoadNote, ex);
            }
            return backupNote;
        }

        /// <summary>
        /// Vrati styly pro editovani notes. Používá se jen jako iFrame, tedy bez vazby na okolní stránku.
        /// </summary>
        private string GetStyles()
        {
            // Only the base64 text replaces <<h1.png>>, so the CSS around the placeholder must
            // supply the rest of the image reference.
            string styles = File.ReadAllText(Path.Combine(exeDir, @"data\styles.css"));

            //nahrazeni <<h1.png>> za obrazek v base64
            var img = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(exeDir, @"data\h1.png")));
            styles = styles.Replace("<<h1.png>>", img);
            return "<style>" + styles + "</style>";
        }
    }
}
