using System;

namespace TorriNo.WPF
{
    /// <summary>
    /// Marks a window class, at most once; position saving is on unless turned off.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class WindowSettings : Attribute
    {
        public bool EnablePositionSaving { get; set; }

        public WindowSettings()
        {
            EnablePositionSaving = true;
        }
    }
}
