/*
 * Checks how GlobalHotKey packs the stored hotkey settings into one integer and how DoublePress
 * picks out a deliberate double press of a modifier from other key events fed to it at chosen
 * times.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TorriNo.Utils.Storages;
using Xunit;

namespace DralaviaNote.Tests
{
    public class HotKeyTests
    {
        [Fact]
        public void HotKeyCodeIsBuiltFromTheSettings()
        {
            var storage = new ThisAppStorage(new FileStorager(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml")));
            storage.SpecialHotkey = HotkeyType.CTRLx2;
            // The double-press types set only a flag above the low 16 bits: Ctrl as 2 and Alt as
            // 1, shifted left 16.
            Assert.Equal(0x20000, GlobalHotKey.Code(storage));
            storage.SpecialHotkey = HotkeyType.ALTx2;
            Assert.Equal(0x10000, GlobalHotKey.Code(storage));

            storage.SpecialHotkey = HotkeyType.CUSTOM;
            storage.HotKeyAlt = false;
            storage.HotKeyShift = true;
            storage.HotKeyKey = (int)Keys.N;
            // With CUSTOM the modifier flags sit above bit 16 and the key code below. The 2
            // matches the Ctrl flag even though Ctrl is not set here, Shift adds 4, Alt's 1 is
            // cleared, and Keys.N is 0x4E, which gives 0x6004E.
            Assert.Equal((2 | 4) << 16 | 0x4E, GlobalHotKey.Code(storage));
        }

        [Fact]
        public void DoublePressCountsTwoQuickPressesOfTheModifierAlone()
        {
            var press = new DoublePress(Keys.ShiftKey, TimeSpan.FromMilliseconds(500));
            var time = new DateTime(2026, 1, 1);
            Func<Keys, bool, int, bool> key = (k, down, ms) => press.KeyEvent(k, down, time.AddMilliseconds(ms));

            // Left and right Shift count as one key and the repeated key-down at 30 ms is ignored.
            // Only the second release, at 250 ms and within 500 ms of the first, reports a double
            // press.
            Assert.False(key(Keys.LShiftKey, true, 0));
            Assert.False(key(Keys.LShiftKey, true, 30));
            Assert.False(key(Keys.LShiftKey, false, 50));
            Assert.False(key(Keys.RShiftKey, true, 200));
            Assert.True(key(Keys.RShiftKey, false, 250));

            Assert.False(key(Keys.LShiftKey, false, 1000));
            Assert.False(key(Keys.LShiftKey, false, 1600));

            Assert.False(key(Keys.LShiftKey, true, 1700));
            Assert.False(key(Keys.A, true, 1710));
            // The A pressed while Shift was down spoils this press, so the clean press that
            // follows is only a first one.
            Assert.False(key(Keys.LShiftKey, false, 1720));
            Assert.False(key(Keys.LShiftKey, true, 1800));
            Assert.False(key(Keys.LShiftKey, false, 1850));

            Assert.False(key(Keys.LControlKey, true, 1900));
            // A Control key-down after the last clean press, plus a Shift release with no press,
            // keeps the pair from completing.
            Assert.False(key(Keys.LShiftKey, false, 1950));
        }
    }
}
