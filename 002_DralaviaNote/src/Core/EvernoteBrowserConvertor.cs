using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DralaviaNote.Core
{
    //Funny class, but it works. Just for one evernote model !
    public static class EvernoteBrowserConvertor
    {
        public static string BrowserToEvernote(string htmlText)
        {
            var unknown = new HashSet<string>();
            // Wrapping guarantees a body element for the next pattern even when htmlText is a bare
            // fragment.
            string bodyHtml = "<html><body>" + htmlText + "</body></html>";
            // Lowercasing comes first because the patterns and switch cases below are
            // case-sensitive, so <BR> must already be <br>.
            bodyHtml = ConvertTagsToLowerCase(bodyHtml);
            // The greedy leading .* keeps the text from the last <body> to the last </body>. Any
            // stray tags left from a pasted full document are removed later by the whitelist.
            bodyHtml = Regex.Replace(bodyHtml, "^.*(<body>.*</body>).*$", "$1", RegexOptions.Singleline);
            // Each checkbox becomes a single self-closed tag, so the next two replacements consume
            // it whole.
            bodyHtml = Regex.Replace(bodyHtml, "(<input.*?)></input>", "$1 />");
            // Checked inputs must be matched first, because a checked checkbox also contains
            // "checkbox" and would otherwise become the unchecked placeholder.
            bodyHtml = Regex.Replace(bodyHtml, "<input[^>]+checked[^>]*>", "<en-todoOK/>");
            bodyHtml = Regex.Replace(bodyHtml, "<input[^>]+checkbox[^>]*>", "<en-todoKO/>");
            // This must run before attribute stripping, which would reduce the marker to a plain
            // <div>.
            bodyHtml = Regex.Replace(bodyHtml, "<div class=hr></div>", "<hr />");
            bodyHtml = Regex.Replace(bodyHtml, @"(<[^>\s]+)\s[^>]*(/>)", "$1$2", RegexOptions.Singleline); //remove properties
            // Example: "<div class=x>" becomes "<div>". A tag whose last character before > is /
            // is left to the previous line.
            bodyHtml = Regex.Replace(bodyHtml, @"(<[^>\s]+)\s[^>]*[^/]>", "$1>", RegexOptions.Singleline); //remove properties
            // Non-breaking space entities become plain spaces.
            bodyHtml = bodyHtml.Replace("&nbsp;", " ");
            // Group 1 is the bare tag name for opening, closing and self-closed tags. A dropped
            // tag loses only its markup, so its text stays.
            bodyHtml = Regex.Replace(bodyHtml, @"</?([^>/]+)/?>", m => {
                string tagName = m.Groups[1].Value;
                bool isEndTag = m.Value[1] == '/';
                // Any name starting h2 to h9 shares one case, so that case can turn it into a div.
                if (Regex.IsMatch(tagName, "^h[2-9]"))  //h1 OK, others are the same
                    tagName = "h-ostatni";

                switch (tagName)
                {
                    case "en-todoOK": //Checkbox, I need to translate it into XML
                    case "en-todoKO": //Checkbox, I need to translate it into XML
                    case "div":
                    case "hr":
                    case "ol":
                    case "ul":
                    case "li":
                    case "h1":
                    case "body":
                    case "em":
                    case "strong":
                    case "b":
                    case "br":
                        return m.Value; //I want the same result
                    case "h-ostatni": //h1, h2,... h6
                    case "p":
                        // isEndTag keeps the pairing intact. For example, "<p>" becomes "<div>"
                        // and "</p>" becomes "</div>".
                        return (isEndTag) ? "</div>" :  "<div>";
                    default:
                        unknown.Add(tagName);
                        return "";
                }
            });
            bodyHtml = Regex.Replace(bodyHtml, @"<en-todoOK/>", "<en-todo checked=\"true\"></en-todo>");
            bodyHtml = Regex.Replace(bodyHtml, @"<en-todoKO/>", "<en-todo></en-todo>");
            return @"<?xml version='1.0' encoding='UTF-8'?><!DOCTYPE body SYSTEM 'http://xml.evernote.com/pub/enml2.dtd'>" + bodyHtml;
        }

        public static string EvernoteToBrowser(string noteText) {
            // Singleline lets the body span lines, and the greedy group ends at the last </body>.
            var match = Regex.Match(noteText, "<body>(.*)</body>", RegexOptions.Singleline);
            if (!match.Success)
                throw new Exception("Nepovedlo se nacist spravne content");
            string body = match.Groups[1].Value;
            body = body.Replace("</hr>", "");
            body = Regex.Replace(body, "<hr[^>]*>", "<div class=hr></div>");
            // Checked inputs are matched first for the same reason as in BrowserToEvernote.
            body = Regex.Replace(body, "<input[^>]+checked[^>]*>", "<checkboxOK>");
            body = Regex.Replace(body, "<input[^>]+checkbox[^>]*>", "<checkboxKO>");
            // Links are only for display. BrowserToEvernote drops a and span tags but keeps their
            // text. Tags and links already in the note are kept as they are.
            body = Regex.Replace(body, @"<a\b.*?</a>|<[^>]*>|https?://[^\s<]+", m => m.Value[0] == '<' ? m.Value : "<a href=\"" + m.Value + "\">" + m.Value + "</a>", RegexOptions.Singleline);
            // Placeholders survive linking because that pattern keeps every tag unchanged.
            body = body.Replace("<checkboxOK>", MakeNotEditable("<input type=checkbox checked>"));
            body = body.Replace("<checkboxKO>", MakeNotEditable("<input type=checkbox>"));
            return body;
        }

        /// <summary>
        /// The wrapper span is later dropped by BrowserToEvernote's whitelist, but the input inside
        /// it is kept.
        /// </summary>
        public static string MakeNotEditable(string html) {
            return "<span contenteditable=\"false\">" + html + "</span>";
        }

        private static string ConvertTagsToLowerCase(string innerHtml)
        {
            // The whole tag is lowercased, including attribute values, so "<DIV Class=A>" becomes
            // "<div class=a>". Text outside tags keeps its case.
            return Regex.Replace(innerHtml, "<[^>]*[A-Z][^>]*>", m => m.Value.ToLower());
        }
    }
}
