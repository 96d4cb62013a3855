/*
 * A modal progress dialog that downloads a file through the Downloader's WebClient.
 * ShowAndStartDownload attaches the progress and completion handlers and shows the dialog. The
 * Loaded handler then starts downloading into a new .exe file in the temp folder. Completion sets
 * DialogResult, which closes the dialog. The method returns the file path on success and null
 * otherwise.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using TorriNo;
using TorriNo.Utils;

namespace TorriNo.WPF
{
    /// <summary>
    /// Interaction logic for DownloadWindow.xaml
    /// </summary>
    [WindowSettings(EnablePositionSaving = false)]
    public partial class DownloadWindow : BaseWindow<ApplicationWPF>
    {
        public DownloadWindow()
            : base()
        {
            this.InitializeComponent();
        }

        private WebClient client;
        private string targetFile;
        private string url;

        public string ShowAndStartDownload(Downloader downloader, string title, string label, string url)
        {
            this.Title = title;
            this.cLabel.Content = label;
            this.client = downloader.Client;
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            this.url = url;
            // url and the handlers must be set before ShowDialog, because the download starts from
            // the Loaded handler during this call.
            var ret = this.ShowDialog();
            // Closing the dialog any way other than a successful completion cancels the transfer
            // that is still running.
            if (ret != true)
                client.CancelAsync();
            // Handlers are detached so the downloader's client stops calling into this window
            // after it closes.
            client.DownloadProgressChanged -= client_DownloadProgressChanged;
            client.DownloadFileCompleted -= client_DownloadFileCompleted;

            return ret == true ? targetFile : null;
        }

        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Assigning DialogResult closes the modal window; it is true only when there is no
            // error and no cancellation.
            DialogResult = e.Error == null && !e.Cancelled;
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            this.cProgress.Value = e.ProgressPercentage;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A fresh GUID name prevents collisions between downloads.
            this.targetFile = System.IO.Path.GetTempPath() + Guid.NewGuid() + ".exe";
            var file = this.targetFile;
            // The continuation runs only for a faulted or cancelled task and deletes the partial
            // file; on success the file is kept for the caller.
            this.client.DownloadFileTaskAsync(url, file).ContinueWith(task => File.Delete(file), TaskContinuationOptions.NotOnRanToCompletion);
        }
    }
}
