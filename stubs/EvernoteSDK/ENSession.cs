// Stand-in for the Evernote SDK and the Evernote service, which can't be had here (see README.md).
// The account's notes are files in one folder, one note a file: <guid>.note holds the title on
// its first line and the note's ENML after it. Sign-in is a plain stand-in for the OS user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evernote.EDAM.Error;

namespace EvernoteSDK
{
    public class ENSession
    {
        public enum UploadPolicy { Replace }
        public enum SearchScope { All }
        public enum SortOrder { Title }

        private const string NoteExtension = ".note";

        public static ENSession SharedSession { get; private set; }

        private readonly string notesFolder;

        public bool IsAuthenticated { get; private set; }
        public string UserDisplayName { get { return IsAuthenticated ? Environment.UserName : null; } }

        private ENSession(string notesFolder, bool authenticated)
        {
            this.notesFolder = notesFolder;
            IsAuthenticated = authenticated;
        }

        /// <summary>
        /// The notes of a consumer key's account lie in a fixed folder under the user's local
        /// application data; nobody is signed in until AuthenticateToEvernote.
        /// </summary>
        public static void SetSharedSessionConsumerKey(string consumerKey, string consumerSecret)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvernoteStandIn");
            SharedSession = new ENSession(folder, false);
        }

        /// <summary>
        /// noteStoreUrl names the notes' folder, as a path or a file: URL; a developer token is
        /// signed in from the start.
        /// </summary>
        public static void SetSharedSessionDeveloperToken(string token, string noteStoreUrl)
        {
            string folder = noteStoreUrl.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(noteStoreUrl).LocalPath : noteStoreUrl;
            SharedSession = new ENSession(folder, true);
        }

        public void AuthenticateToEvernote()
        {
            IsAuthenticated = true;
        }

        public void Unauthenticate()
        {
            IsAuthenticated = false;
        }

        public List<ENSessionFindNotesResult> FindNotes(ENNoteSearch noteSearch, object notebook, SearchScope scope, SortOrder sortOrder, int maxResults)
        {
            CheckAuthenticated();
            if (!Directory.Exists(notesFolder))
                return new List<ENSessionFindNotesResult>();
            return Directory.GetFiles(notesFolder, "*" + NoteExtension)
                .Select(file => new ENSessionFindNotesResult
                {
                    NoteRef = new ENNoteRef { Guid = Path.GetFileNameWithoutExtension(file) },
                    Title = File.ReadLines(file).FirstOrDefault() ?? "",
                    Updated = File.GetLastWriteTime(file)
                })
                .Where(result => result.Title.IndexOf(noteSearch.SearchString, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .OrderBy(result => result.Title, StringComparer.CurrentCultureIgnoreCase)
                .Take(maxResults)
                .ToList();
        }

        /// <summary>
        /// Returns null when the note's file is gone.
        /// </summary>
        public ENNote DownloadNote(ENNoteRef noteRef)
        {
            CheckAuthenticated();
            string file = NoteFile(noteRef);
            if (!File.Exists(file))
                return null;
            string text = File.ReadAllText(file);
            int lineEnd = text.IndexOf('\n');
            return new ENNote
            {
                Title = (lineEnd < 0 ? text : text.Substring(0, lineEnd)).TrimEnd('\r'),
                Content = new ENNoteContent(lineEnd < 0 ? "" : text.Substring(lineEnd + 1))
            };
        }

        public ENNoteRef UploadNote(ENNote note, UploadPolicy policy, object notebook, ENNoteRef noteToReplace)
        {
            CheckAuthenticated();
            File.WriteAllText(NoteFile(noteToReplace), note.Title + "\n" + note.Content.Enml);
            return noteToReplace;
        }

        private string NoteFile(ENNoteRef noteRef)
        {
            return Path.Combine(notesFolder, noteRef.Guid + NoteExtension);
        }

        private void CheckAuthenticated()
        {
            if (!IsAuthenticated)
                throw new EDAMUserException("NotSignedIn", "Sign in to Evernote first.");
        }
    }
}
