/*
 * Drives NotesManager, EvernoteManager and EvernoteBrowserConvertor against note files in a
 * temporary folder, which is passed to EvernoteManager.ByToken as its address. Each test writes
 * notes, sets the note guids in a file-backed ThisAppStorage, then loads or saves and reads the
 * files back. The assembly attribute turns off parallel test runs for the whole assembly.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DralaviaNote;
using DralaviaNote.Core;
using TorriNo.Utils.Storages;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DralaviaNote.Tests
{
    /// <summary>
    /// The main and backup notes through NotesManager and EvernoteManager on the stand-in's folder.
    /// </summary>
    public class NotesTests : IDisposable
    {
        internal readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        internal readonly ThisAppStorage Storage;

        public NotesTests()
        {
            Directory.CreateDirectory(Folder);
            Storage = new ThisAppStorage(new FileStorager(Path.Combine(Folder, "settings.xml")));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Each note is one file named by its guid, with the title on the first line and ENML on
        /// the second. The file's write time serves as the note's update time, which the backup
        /// test relies on.
        /// </summary>
        internal string WriteNote(string guid, string title, string noteBody, DateTime updated)
        {
            string file = Path.Combine(Folder, guid + ".note");
            File.WriteAllText(file, title + "\n<?xml version=\"1.0\"?><en-note>" + noteBody + "</en-note>");
            File.SetLastWriteTime(file, updated);
            return file;
        }

        private NotesManager Manager()
        {
            return new NotesManager(EvernoteManager.ByToken("token", new Uri(Folder).AbsoluteUri), Storage, AppDomain.CurrentDomain.BaseDirectory);
        }

        [Fact]
        public async Task MainNoteIsLoadedAsHtmlAndSavedBackAsEnml()
        {
            string file = WriteNote("main", "Main", "<div>Milk</div><en-todo checked=\"true\"/>Bread", DateTime.Now);
            Storage.NoteGuid = "main";
            var manager = Manager();

            string html = await manager.GetMainNoteHtml();

            Assert.Contains("<style>", html);
            Assert.Contains("base64," + Convert.ToBase64String(File.ReadAllBytes(Path.Combine("data", "h1.png"))), html);
            Assert.Contains("<body><div>Milk</div><span contenteditable=\"false\"><input type=checkbox checked></span>Bread</body>", html);
            Assert.True(manager.AreNotesLoaded);

            await manager.SaveMainNote("<DIV>Milk</DIV><P>Eggs</P><span contenteditable=\"false\"><INPUT type=checkbox></span>Bread");

            string[] saved = File.ReadAllLines(file);
            Assert.Equal("Main", saved[0]);
            Assert.DoesNotContain("DOCTYPE body", saved[1]);
            Assert.EndsWith("<en-note><div>Milk</div><div>Eggs</div><en-todo></en-todo>Bread</en-note>", saved[1]);
        }

        [Fact]
        public async Task BackupIsRefreshedOnlyWhenTheNoteIsOverADayNewer()
        {
            WriteNote("main", "Main", "<div>Now</div>", DateTime.Now);
            string recent = WriteNote("recent", "Recent", "<div>Recent</div>", DateTime.Now.AddHours(-20));
            string old = WriteNote("old", "Old", "<div>Old</div>", DateTime.Now.AddHours(-25));
            Storage.NoteGuid = "main";

            Storage.NoteBackupGuid = "recent";
            await Manager().SaveMainNote("<div>Edited</div>");
            // This backup is 20 hours old, under a day, so it keeps its own text.
            Assert.Contains("<en-note><div>Recent</div></en-note>", File.ReadAllText(recent));

            // Resetting the main note to Now, after the first save made it Edited, shows that the
            // backup receives the main note as it was before this save.
            File.WriteAllText(Path.Combine(Folder, "main.note"), "Main\n<en-note><div>Now</div></en-note>");
            Storage.NoteBackupGuid = "old";
            await Manager().SaveMainNote("<div>Edited</div>");
            Assert.EndsWith("<en-note><div>Now</div></en-note>", File.ReadAllText(old));
        }

        [Fact]
        public async Task ANoteThatIsNotFoundOrHasNoBodyFailsToLoad()
        {
            Storage.NoteGuid = "missing";
            // ThrowsAnyAsync accepts any derived exception type, so only the message is pinned.
            var notFound = await Assert.ThrowsAnyAsync<Exception>(() => Manager().GetMainNoteHtml());
            Assert.Equal("Note missing not found", notFound.Message);

            // Content with no body element is rejected with exactly Exception.
            Assert.Throws<Exception>(() => EvernoteBrowserConvertor.EvernoteToBrowser("<div>no body</div>"));
        }

        [Fact]
        public async Task NothingIsLoadedWhileSignedOutOrWithoutAChosenNote()
        {
            var evernote = EvernoteManager.ByKeyAndSecret("key", "secret");
            Storage.NoteGuid = "main";
            // A manager built from key and secret is signed out, so null comes back instead of an
            // exception.
            Assert.Null(await new NotesManager(evernote, Storage, Folder).GetMainNoteHtml());

            Storage.NoteGuid = "";
            Assert.Null(await Manager().GetMainNoteHtml());
        }

        [Fact]
        public void ConvertorKeepsWhatTheNoteModelKnowsAndDropsTheRest()
        {
            string browser = EvernoteBrowserConvertor.EvernoteToBrowser(
                "<html><body><hr/><input type=\"checkbox\"><div>see http://a.example/x or <a href=\"http://b.example/\">http://b.example/</a></div></body></html>");
            // The hr becomes a div with class hr, and the checkbox gets the non-editable span. The
            // bare URL is turned into a link while the existing link is kept.
            Assert.Equal("<div class=hr></div><span contenteditable=\"false\"><input type=checkbox></span>"
                + "<div>see <a href=\"http://a.example/x\">http://a.example/x</a> or <a href=\"http://b.example/\">http://b.example/</a></div>", browser);

            string enml = EvernoteBrowserConvertor.BrowserToEvernote(browser + "<H2 class=x>Title</H2><h1>Top</h1><font>kept&nbsp;text</font>");
            // On the way back, links become their plain URLs, H2 becomes a div without its class,
            // h1 stays, font is unwrapped and the nbsp becomes a space.
            Assert.EndsWith("<body><hr/><en-todo></en-todo><div>see http://a.example/x or http://b.example/</div><div>Title</div><h1>Top</h1>kept text</body>", enml);
        }
    }
}
