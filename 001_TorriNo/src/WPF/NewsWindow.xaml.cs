/*
 * A changelog dialog shown once per application version. Callers add New entries, then
 * ShowDialogIfNecessary compares the last-seen version in AppStorage with the current version. It
 * either closes at once or shows the dialog and records the current version. On load, each entry
 * becomes a paragraph, with entries newer than the last-seen version coloured blue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Forms;
using TorriNo.Localization;
using TorriNo.Utils;
using Clipboard = System.Windows.Clipboard;

namespace TorriNo.WPF
{
    [WindowSettings(EnablePositionSaving = false)]
    public partial class NewsWindow : BaseWindow<ApplicationWPF>
    {
        public NewsWindow()
        {
            InitializeComponent();
            Title = Translations.NewsTitle;
            this.cCloseButton.Content = Translations.Close;
        }

        public void ShowDialogIfNecessary()
        {
            // On an exact match the window closes without ever being shown.
            if (MyApp.AppStorage.LastVersionOfNews == MyApp.AppSettings.Version)
                Close();
            else
            {
                ShowDialog();
                // The version is recorded only after the dialog closes. The Loaded highlighting
                // therefore still compares against the previous version.
                MyApp.AppStorage.LastVersionOfNews = MyApp.AppSettings.Version;
            }
        }

        private readonly List<New> news = new List<New>();
        public void AddNew(New newObject)
        {
            news.Add(newObject);
        }

        private void cCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The document is rebuilt from the news list on every load.
            this.cTextbox.Document.Blocks.Clear();
            foreach (var n in news)
            {
                var isNew = UpdateManager.IsNewerThan(n.Version, MyApp.AppStorage.LastVersionOfNews);

                var header = new Run { Text = n.Date.ToShortDateString() + " - " + n.Version + "\n" };
                var par = new Bold(header);
                // Entries counted as newer get pure blue (0,0,255); all others get black.
                par.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, (byte)(isNew ? 255 : 0)));

                var p = new Paragraph{Margin = new Thickness(0)};
                p.Inlines.Add(par);

                var lines = new Run();
                foreach (var l in n.Lines)
                    lines.Text += " - " + l + "\n";
                var span = new Span(lines);
                span.Foreground = par.Foreground;

                p.Inlines.Add(span);


                // Each entry is inserted before the current first block, so the display order is
                // reversed: entries added A, B, C appear as C, B, A.
                if (this.cTextbox.Document.Blocks.FirstBlock == null)
                    this.cTextbox.Document.Blocks.Add(p);
                else
                    this.cTextbox.Document.Blocks.InsertBefore(this.cTextbox.Document.Blocks.FirstBlock, p);
                
            }
        }
    }

    /// <summary>
    /// A plain data record for one changelog entry, holding its date, its version string and its
    /// bullet lines.
    /// </summary>
    public class New
    {
        public DateTime Date;
        public string Version;
        public string[] Lines;
    }
}
