// Stand-in for the Evernote SDK's note types (see ENSession.cs and README.md).
using System;
using System.Text.RegularExpressions;

namespace EvernoteSDK
{
    public class ENNote
    {
        public string Title { get; set; }
        public ENNoteContent Content { get; set; }

        /// <summary>
        /// The ENML as HTML with a body: en-note becomes body, an en-todo a checkbox input.
        /// </summary>
        public string HtmlContent
        {
            get
            {
                string html = ENNoteContent.StripDeclarations(Content.Enml);
                html = Regex.Replace(html, "<en-note[^>]*>", "<body>").Replace("</en-note>", "</body>");
                html = Regex.Replace(html, "<en-todo([^>]*?)/?>(</en-todo>)?", m =>
                    m.Groups[1].Value.Contains("checked=\"true\"") ? "<input type=\"checkbox\" checked>" : "<input type=\"checkbox\">");
                return "<html>" + html + "</html>";
            }
        }
    }

    public class ENNoteContent
    {
        private const string EnmlHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><!DOCTYPE en-note SYSTEM \"http://xml.evernote.com/pub/enml2.dtd\">";

        internal string Enml { get; private set; }

        internal ENNoteContent(string enml)
        {
            Enml = enml;
        }

        /// <summary>
        /// HTML to ENML: the body's content goes into en-note, checkbox inputs become en-todo and
        /// no declaration or doctype of the HTML is left.
        /// </summary>
        public static ENNoteContent NoteContentWithSanitizedHTML(string html)
        {
            string body = StripDeclarations(html);
            Match match = Regex.Match(body, "<body[^>]*>(.*)</body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (match.Success)
                body = match.Groups[1].Value;
            body = Regex.Replace(body, "<input[^>]*checkbox[^>]*>", m =>
                m.Value.Contains("checked") ? "<en-todo checked=\"true\"/>" : "<en-todo/>", RegexOptions.IgnoreCase);
            return new ENNoteContent(EnmlHeader + "<en-note>" + body + "</en-note>");
        }

        internal static string StripDeclarations(string text)
        {
            return Regex.Replace(text, @"<\?xml[^>]*\?>|<!DOCTYPE[^>]*>", "", RegexOptions.IgnoreCase).Trim();
        }
    }

    public class ENNoteRef
    {
        public string Guid { get; set; }
    }

    public class ENNoteSearch
    {
        internal string SearchString { get; private set; }

        public static ENNoteSearch NoteSearch(string searchString)
        {
            return new ENNoteSearch { SearchString = searchString };
        }
    }

    public class ENSessionFindNotesResult
    {
        public ENNoteRef NoteRef { get; set; }
        public string Title { get; set; }
        public DateTime Updated { get; set; }
    }
}
