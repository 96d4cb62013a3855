/*
 * Status strip with a text label, a progress bar mirrored to an optional taskbar indicator, a
 * cancel button and two link buttons. A caller calls StartProgress with a BackgroundWorker, feeds
 * SetProgress with percentages, then calls StopProgress to hide everything. The taskbar object is
 * attached separately through SetTaskProgressBar and is skipped while null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shell;

namespace TorriNo.WPF
{
    /// <summary>
    /// Interaction logic for StatusBar.xaml
    /// </summary>
    public partial class StatusBar : UserControl
    {
        /// <summary>
        /// Optional; every taskbar update checks it for null.
        /// </summary>
        private TaskbarItemInfo cTaskBar;
        /// <summary>
        /// Set by StartProgress and cleared by StopProgress; the cancel button acts on it.
        /// </summary>
        private System.ComponentModel.BackgroundWorker cBackgroundWorker;

        public StatusBar()
        {
            InitializeComponent();

            // Progress parts stay hidden until StartProgress shows them.
            cProgressBar.Visibility = Visibility.Hidden;
            cProgressBarText.Visibility = Visibility.Hidden;
            cButtonCancel.Visibility = Visibility.Hidden;
            cStatus.Content = "";

            cProgressBar.Minimum = 0;
            // The 0–100 range matches the percentages passed to SetProgress.
            cProgressBar.Maximum = 100;
            cProgressBar.Value = 0;

            cButtonCancel.Content = Localization.Translations.Cancel;
            cButtonDonate.Content = Localization.Translations.Donate;
            cButtonDonate.ToolTip = Localization.Translations.Donate_Tooltip;

            cButtonCancel.Click += new RoutedEventHandler(cButtonCancel_Click);
            cLabelPodpisLink.Click += new RoutedEventHandler(cLabelPodpisLink_Click);
            // Hooked on MouseUp, so the address opens when the mouse button is released over the
            // control.
            cButtonDonate.MouseUp += new MouseButtonEventHandler(cButtonDonate_Click);
        }

        private void cButtonDonate_Click(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.example-maker.example/prispet/");
        }

        private void cLabelPodpisLink_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.example-maker.example/");
        }

        public void SetTaskProgressBar(TaskbarItemInfo taskbar)
        {
            cTaskBar = taskbar;
        }

        public void SetStatusText(string text)
        {
            cStatus.Content = text;
        }

        public void StartProgress(System.ComponentModel.BackgroundWorker worker)
        {
            cBackgroundWorker = worker;

            this.cProgressBar.Visibility = Visibility.Visible;
            this.cProgressBarText.Visibility = Visibility.Visible;

            // The cancel button appears only when the worker supports cancellation.
            if (cBackgroundWorker.WorkerSupportsCancellation)
            {
                this.cButtonCancel.Visibility = Visibility.Visible;
            }
            this.cProgressBarText.Content = "";

            // The taskbar indicator is reset to zero in Normal state so it starts from an empty
            // bar.
            if (cTaskBar != null)
            {
                cTaskBar.ProgressState = TaskbarItemProgressState.Normal;
                cTaskBar.ProgressValue = 0;
            }
        }

        public void StopProgress()
        {
            this.cProgressBar.Visibility = Visibility.Hidden;
            this.cButtonCancel.Visibility = Visibility.Hidden;
            this.cProgressBarText.Visibility = Visibility.Hidden;

            if (cTaskBar != null)
            {
                cTaskBar.ProgressState = TaskbarItemProgressState.None;
                cTaskBar.ProgressValue = 0;
            }

            // Dropping the reference ends the link to that worker.
            cBackgroundWorker = null;
        }

        public void SetProgress(int percents)
        {
            SetProgress(percents, "");
        }

        public void SetProgress(int percents, string text)
        {
            this.cProgressBar.Value = percents;
            this.cProgressBarText.Content = text;

            if (cTaskBar != null)
            {
                // The taskbar expects 0.0–1.0, so 45 percent becomes 0.45.
                cTaskBar.ProgressValue = (1.0 * percents / 100);
            }
        }

        private void cButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cBackgroundWorker.WorkerSupportsCancellation)
            {
                // CancelAsync only requests cancellation; the worker must check
                // CancellationPending itself.
                cBackgroundWorker.CancelAsync();
            }
        }
    }
}
