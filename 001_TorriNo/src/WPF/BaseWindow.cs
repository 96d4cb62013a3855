/*
 * A generic window base that binds to the running application as TApp, paints a vertical gradient
 * and reads an optional WindowSettings attribute. When position saving is enabled, the Loaded
 * handler restores either the maximized state or the stored bounds from AppStorage. After that,
 * every size or location change writes the current state back. Saving is blocked until the restore
 * has finished.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TorriNo.WPF
{
    public class BaseWindow<TApp> : Window where TApp : ApplicationWPF
    {
        /// <summary>
        /// The full type name is the storage key, so all instances of one window class share one
        /// saved position.
        /// </summary>
        public string WindowId { get { return this.GetType().FullName; } }

        protected WindowSettings WindowSettings;
        protected TApp MyApp;

        public BaseWindow()
            : base()
        {
            // The cast throws if the current Application is not a TApp.
            this.MyApp = (TApp)Application.Current;
            this.Background = GetBackgroundGradient();
            // The attribute is looked up with inheritance, so a base class's WindowSettings
            // applies too; without any, a default WindowSettings is used.
            var attrs = this.GetType().GetCustomAttributes(typeof(WindowSettings), true);
            this.WindowSettings = attrs.Length > 0 ? (WindowSettings)attrs[0] : new WindowSettings();
            if (this.WindowSettings.EnablePositionSaving)
            {
                // Manual placement keeps WPF from overriding the Left and Top restored in
                // BaseWindow_Loaded.
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                Loaded += BaseWindow_Loaded;
                SizeChanged += BaseWindow_SavePosition;
                LocationChanged += BaseWindow_LocationChanged;
            }
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        private void BaseWindow_LocationChanged(object sender, EventArgs e)
        {
            // Adapts LocationChanged's EventArgs signature to the shared save routine.
            BaseWindow_SavePosition(null, null);
        }

        /// <summary>
        /// Stays false until the restore is done, so size events raised during initial layout
        /// cannot overwrite the stored bounds with defaults.
        /// </summary>
        private bool windowLoaded = false;

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var isMaximized = MyApp.AppStorage.IsWindowMaximized(this.WindowId);
            // A stored maximized flag takes precedence, and saved bounds are then ignored.
            if (isMaximized)
                WindowState = System.Windows.WindowState.Maximized;
            else
            {
                var dims = MyApp.AppStorage.GetWindowDimensions(this.WindowId);
                // Null means nothing has been saved yet, and the window keeps its declared size.
                if (dims != null)
                {
                    Left = dims.Value.Left;
                    Top = dims.Value.Top;
                    Width = dims.Value.Width;
                    Height = dims.Value.Height;
                }
            }

            windowLoaded = true;
        }

        private void BaseWindow_SavePosition(object sender, SizeChangedEventArgs e)
        {
            if (!windowLoaded)
                return;
            // A minimized state writes nothing, so the last normal bounds survive minimizing; a
            // normal state also clears the maximized flag.
            if (WindowState == System.Windows.WindowState.Maximized)
                MyApp.AppStorage.SetWindowMaximized(this.WindowId, true);
            else if (WindowState == System.Windows.WindowState.Normal)
            {
                MyApp.AppStorage.SetWindowMaximized(this.WindowId, false);
                MyApp.AppStorage.SetWindowDimensions(this.WindowId, this.Left, this.Top, this.Width, this.Height);
            }
        }

        private LinearGradientBrush GetBackgroundGradient()
        {
            // Gradient runs top to bottom from a pale blue at offset 0 to a stronger blue at
            // offset 1.
            LinearGradientBrush myLinearGradientBrush = new LinearGradientBrush();
            myLinearGradientBrush.StartPoint = new Point(0, 0);
            myLinearGradientBrush.EndPoint = new Point(0, 1);
            GradientStop myGradientStop = new GradientStop();
            myGradientStop.Color = Color.FromRgb(234, 237, 255);
            myGradientStop.Offset = 0.0;
            myLinearGradientBrush.GradientStops.Add(myGradientStop);

            myGradientStop = new GradientStop();
            myGradientStop.Color = Color.FromRgb(120, 160, 255);
            myGradientStop.Offset = 1.0;
            myLinearGradientBrush.GradientStops.Add(myGradientStop);

            return myLinearGradientBrush;
        }
    }
}
