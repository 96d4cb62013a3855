/*
 * Wraps the Evernote SDK's process-wide shared session, so every instance shares one
 * authentication state and one note store. A factory method must configure that session before any
 * other member is used. Note lookups go through a list of search results that is cached on the
 * first call. GetNote picks one entry by guid and downloads it with retries, and UpdateNote
 * uploads with the Replace policy and then downloads the stored copy. EDAM system and user errors
 * are rethrown as EvernoteManagerException, and NoteInfo carries a downloaded note together with
 * its reference and update time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Evernote.EDAM.Error;
using System.Threading;
using System.Diagnostics;

namespace DralaviaNote.Core
{
    public class EvernoteManager {
        /// <summary>
        /// The instance holds no key itself; the key and signature are set on the shared session
        /// that all members read.
        /// </summary>
        public static EvernoteManager ByKeyAndSecret(string consumerKey, string consumerSignature) {
            EvernoteSDK.ENSession.SetSharedSessionConsumerKey(consumerKey, consumerSignature);
            return new EvernoteManager();
        }

        public static EvernoteManager ByToken(string token, string noteStoreUrl) {
            EvernoteSDK.ENSession.SetSharedSessionDeveloperToken(token, noteStoreUrl);
            return new EvernoteManager();
        }

        void ToConsole(string text) {
            Console.WriteLine("Evernote: " + text);
        }

        /// <summary>
        /// The cache is filled once per instance and never cleared here, so notes created later are
        /// not found by GetNote.
        /// </summary>
        private List<EvernoteSDK.ENSessionFindNotesResult> allNotesCache;

        public bool IsAuthorized { get { return EvernoteSDK.ENSession.SharedSession.IsAuthenticated; } }
        public string UserName { get { return EvernoteSDK.ENSession.SharedSession.UserDisplayName; } }

        public Task ConnectToEvernote() {
            if (!IsAuthorized)
                return Authenticate();
            else
                return Task.CompletedTask;

        }

        public async Task Authenticate() {
            // The await returns control to the caller before the SDK authentication call runs as a
            // continuation.
            await Task.Delay(1);
            ToConsole("Authenticate");
            EvernoteSDK.ENSession.SharedSession.AuthenticateToEvernote();
        }
        public async Task UnAuthenticate() {
            await Task.Delay(1);
            ToConsole("UnAuthenticate");
            EvernoteSDK.ENSession.SharedSession.Unauthenticate();
        }



        /// <summary>
        /// Exceptions raised inside the continuation surface through the returned task, and
        /// prevTask.Result rethrows any failure of GetAllNotes.
        /// </summary>
        public Task<NoteInfo> GetNote(string noteGuid) {
            return HandleExceptions(() => {
                return GetAllNotes().ContinueWith(prevTask => {
                    var foundNote = prevTask.Result.FirstOrDefault(n => n.NoteRef.Guid == noteGuid);
                    if (foundNote == null)
                        throw new EvernoteManagerException(String.Format("Note {0} not found", noteGuid));
                    ToConsole("GetNote " + foundNote.Title);

                    EvernoteSDK.ENNote note = null;
                    // There are up to five attempts, with a one-second sleep after each null. If
                    // all five return null, the thread blocks for about five seconds before
                    // throwing.
                    int tryCounter = 5;
                    while (note == null && tryCounter > 0) {
                        note = EvernoteSDK.ENSession.SharedSession.DownloadNote(foundNote.NoteRef);
                        tryCounter--;
                        if (note == null) {
                            ToConsole("Null :-(. Waiting"); //this may be because there are many requests to get a note. Wait...
                            Thread.Sleep(1000);
                        }
                    }
                    if (note == null)
                        throw new EvernoteManagerException(Resources.translates.CannotLoadNote);
                    return new NoteInfo() { NoteRef = foundNote.NoteRef, Updated = foundNote.Updated, Note = note };
                });
            });
        }

        public Task UpdateNote(NoteInfo noteInfo) {
            return Task.Run(() => {
                // Task.Run runs the upload off the caller's thread, and conversion of EDAM errors
                // happens inside it, so they fault the returned task.
                HandleExceptions(() => {
                    ToConsole("UpdateNote " + noteInfo.Note.Title);
                    // Passing the existing NoteRef with Replace overwrites that note instead of
                    // creating a new one.
                    EvernoteSDK.ENSession.SharedSession.UploadNote(noteInfo.Note, EvernoteSDK.ENSession.UploadPolicy.Replace, null, noteInfo.NoteRef);
                    // Downloading again keeps Note in step with the server. Updated is set to
                    // local time, not to a server timestamp.
                    var note = EvernoteSDK.ENSession.SharedSession.DownloadNote(noteInfo.NoteRef);
                    noteInfo.Note = note;
                    noteInfo.Updated = DateTime.Now;
                    ToConsole("... done ");
                });
            });
        }

        public Task<List<EvernoteSDK.ENSessionFindNotesResult>> GetAllNotes() {
            return Task.Run(() => {
                if (allNotesCache == null) {
                    ToConsole("AllNotes");
                    // An empty search over all scopes, sorted by title, returns at most 10000
                    // notes.
                    allNotesCache = EvernoteSDK.ENSession.SharedSession.FindNotes(EvernoteSDK.ENNoteSearch.NoteSearch(""), null, EvernoteSDK.ENSession.SearchScope.All, EvernoteSDK.ENSession.SortOrder.Title, 10000);
                }
                return allNotesCache;
            });
        }

        /// <summary>
        /// Only EDAMSystemException and EDAMUserException are converted, and the system case adds
        /// RateLimitDuration to the message. Other exceptions propagate unchanged.
        /// </summary>
        T HandleExceptions<T>(Func<T> action) {
            try {
                return action.Invoke();
            } catch (EDAMSystemException ex) { throw new EvernoteManagerException("Evernote exception: " + ex.ErrorCode + ", RateLimitDuration: " + ex.RateLimitDuration + ", " + ex.Message, ex); } catch (EDAMUserException ex) { throw new EvernoteManagerException("Evernote exception: " + ex.ErrorCode + ", " + ex.Message, ex); }
        }
        void HandleExceptions(Action action) {
            // This adapts an Action to the generic overload with a dummy result.
            HandleExceptions<bool>(() => { action.Invoke(); return true; });
        }
    }

    public class NoteInfo {
        EvernoteSDK.ENNote note;
        public EvernoteSDK.ENNote Note {
            get {
                return note;
            }
            set {
                // A null value throws, so once set, Note is never null. It stays null only before
                // the first assignment.
                note = value ?? throw new EvernoteManagerException("Jak to?");
            }
        }
        public EvernoteSDK.ENNoteRef NoteRef { get; set; }
        public DateTime Updated { get; set; }
    }
    [Serializable()]
    class EvernoteManagerException : Exception {
        public EvernoteManagerException(string message) : base(message) {
            DebugIfCan();
        }
        public EvernoteManagerException(string message, Exception ex) : base(message, ex) {
            DebugIfCan();
        }

        static void DebugIfCan() {
            // The debugger is launched only when the lowercased machine name equals one fixed
            // name.
            if (Environment.MachineName.ToLowerInvariant() == "devmachine01") {
                Debugger.Launch();
            }
        }
    }
}
