/*
 * Typed settings over a string key-value storager. Each getter reads the stored string, or a
 * default when the key is absent, and parses it. Each setter writes the value back as a string.
 * Booleans are stored as "1" or "0", and enums as their integer values. int.Parse throws
 * FormatException on a stored value that is not an integer, while an integer outside an enum's
 * range casts without error.
 */
using System;
using TorriNo.Utils.Storages;
using TorriNo.Utils;

namespace DralaviaNote
{
    public class ThisAppStorage : AppStorage
    {
        public ThisAppStorage(IStorager storager) : base(storager) { }

        /// <summary>
        /// Guid of Evernote Note to edit
        /// </summary>
        public string NoteGuid { get { return storager.GetValue("NoteGuid", ""); } set { storager.SetValue("NoteGuid", value); } }

        /// <summary>
        /// Guid of Evernote Note to backup
        /// </summary>
        public string NoteBackupGuid { get { return storager.GetValue("NoteBackupGuid", ""); } set { storager.SetValue("NoteBackupGuid", value); } }

        public DockingType Docking {
            get {
                // The default is RIGHT, written as its integer value so the same parsing path
                // handles both stored values and the default.
                return (DockingType)int.Parse(storager.GetValue("Docking", ((int)DockingType.RIGHT).ToString()));
            }
            set {
                storager.SetValue("Docking", ((int)value).ToString());
            }
        }
        /// <summary>
        /// Any stored value other than "1" reads as false. The defaults are Ctrl on, Alt on and
        /// Shift off.
        /// </summary>
        public bool HotKeyCtrl { get { return storager.GetValue("HotKeyCtrl", "1") == "1"; } set { storager.SetValue("HotKeyCtrl", value ? "1" : "0"); } }
        public bool HotKeyAlt { get { return storager.GetValue("HotKeyAlt", "1") == "1"; } set { storager.SetValue("HotKeyAlt", value ? "1" : "0"); } }
        public bool HotKeyShift { get { return storager.GetValue("HotKeyShift", "0") == "1"; } set { storager.SetValue("HotKeyShift", value ? "1" : "0"); } }
        /// <summary>
        /// With no stored value, the special hotkey defaults to SHIFTx2.
        /// </summary>
        public HotkeyType SpecialHotkey { get { return (HotkeyType)int.Parse(storager.GetValue("SpecialHotkey", ((int)HotkeyType.SHIFTx2).ToString())); } set { storager.SetValue("SpecialHotkey", ((int)value).ToString()); } }
        /// <summary>
        /// The key is stored as an integer code, with 69 as the default.
        /// </summary>
        public int HotKeyKey { get { return int.Parse(storager.GetValue("HotKeyKey", "69")); } set { storager.SetValue("HotKeyKey", value.ToString()); } }
        /// <summary>
        /// The default is a 330 wide strip along the right of the working area at full height. For
        /// example, a working area from 0 to 1920 gives X 1590.
        /// </summary>
        public System.Drawing.Rectangle GetWindowDimension(System.Windows.Forms.Screen screen) {
            int defaultWidth = 330;
            // Each coordinate falls back on its own, so a partly saved rectangle mixes stored
            // values with screen defaults.
            return new System.Drawing.Rectangle(
                int.Parse(storager.GetValue("WindowX", (screen.WorkingArea.Right - defaultWidth).ToString())),
                int.Parse(storager.GetValue("WindowY", screen.WorkingArea.Top.ToString())),
                int.Parse(storager.GetValue("WindowWidth", defaultWidth.ToString())),
                int.Parse(storager.GetValue("WindowHeight", screen.WorkingArea.Height.ToString()))
                );
        }
        /// <summary>
        /// All four keys are written together, so a later read uses no defaults.
        /// </summary>
        public void SetWindowDimension(System.Drawing.Rectangle value) {
            storager.SetValue("WindowX", value.X.ToString());
            storager.SetValue("WindowY", value.Y.ToString());
            storager.SetValue("WindowWidth", value.Width.ToString());
            storager.SetValue("WindowHeight", value.Height.ToString());
        }
    }
}
