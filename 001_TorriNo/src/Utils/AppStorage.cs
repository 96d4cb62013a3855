/*
 * Reads and writes per-window geometry, the maximized flag, a first-run flag and the last seen
 * news version as string values through the injected storager. Each window's entries are keyed by
 * a fixed prefix plus the window id. Flags are stored as the strings "yes" and "no".
 */
using System;
using System.Drawing;
using TorriNo.Utils.Storages;

namespace TorriNo.Utils
{
    public class AppStorage
    {
        protected readonly IStorager storager;

        public AppStorage(IStorager storager)
        {
            this.storager = storager;
        }

        public IStorager Storager
        {
            get { return storager; }
        }

        public Rectangle? GetWindowDimensions(string windowId)
        {
            // An empty default means a window with no saved entry yields null rather than a
            // rectangle.
            string value = storager.GetValue("Window-Dimensions-" + windowId, "");
            if (String.IsNullOrEmpty(value))
                return null;
            // Expects the four-part "left;top;width;height" form written by SetWindowDimensions;
            // "10;20;800;600" gives Rectangle(10, 20, 800, 600).
            string[] values = value.Split(';');
            return new Rectangle(int.Parse(values[0]), int.Parse(values[1]),
                                      int.Parse(values[2]), int.Parse(values[3]));
        }

        public void SetWindowDimensions(string windowId, double left, double top, double width, double height)
        {
            // The "0" format rounds each double to a whole number, so 10.6 is stored as "11" and
            // int.Parse can read it back.
            storager.SetValue("Window-Dimensions-" + windowId,
                                   string.Format("{0:0};{1:0};{2:0};{3:0}", left, top, width, height));
        }

        public bool IsWindowMaximized(string windowId)
        {
            string value = storager.GetValue("Window-Maximized-" + windowId, "no");
            // Any stored value other than exactly "yes" counts as not maximized.
            return value == "yes";
        }

        public void SetWindowMaximized(string windowId, bool isMaximized)
        {
            storager.SetValue("Window-Maximized-" + windowId, isMaximized ? "yes" : "no");
        }

        public bool IsFirstRun
        {
            get
            {
                // Reading this property has a side effect: it stores "no", so after the first
                // read, later reads return false for as long as the storager keeps that value.
                bool firstRun = storager.GetValue("FirstRun", "yes") == "yes";
                storager.SetValue("FirstRun", "no");
                return firstRun;
            }
        }

        /// <summary>
        /// Get or set version of the news feed items which was displayed in "News" window on the application start
        /// </summary>
        public string LastVersionOfNews
        {
            get
            {
                return storager.GetValue("LastVersionOfNews", "0.00");
            }

            set
            {
                storager.SetValue("LastVersionOfNews", value);
            }
        }
    }
}
