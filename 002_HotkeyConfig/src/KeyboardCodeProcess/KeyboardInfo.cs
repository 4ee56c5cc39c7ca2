using System.Collections.Generic;
using System.Windows.Forms;

namespace KeyboardCodeProcess
{
    /// <summary>
    /// Scan codes and cap names of the keys that the keyboard layouts map. A key is a Windows
    /// virtual-key code with a flag, 1 for an extended key. The scan code of an extended key is
    /// the byte after E0.
    /// </summary>
    public class KeyboardInfo
    {
        private class KeyInfo
        {
            public uint ScanCodeSet1;
            public uint ScanCodeSet2;
            public string Name;
        }

        private static readonly Dictionary<uint, KeyInfo> m_KeyTable = new Dictionary<uint, KeyInfo>();

        /// <summary>
        /// With Num Lock off the numeric keypad sends these navigation keys without the extended
        /// flag.
        /// </summary>
        private static readonly Dictionary<Keys, Keys> m_NumPadKeys = new Dictionary<Keys, Keys>
        {
            { Keys.Insert, Keys.NumPad0 }, { Keys.End, Keys.NumPad1 }, { Keys.Down, Keys.NumPad2 },
            { Keys.PageDown, Keys.NumPad3 }, { Keys.Left, Keys.NumPad4 }, { Keys.Clear, Keys.NumPad5 },
            { Keys.Right, Keys.NumPad6 }, { Keys.Home, Keys.NumPad7 }, { Keys.Up, Keys.NumPad8 },
            { Keys.PageUp, Keys.NumPad9 }, { Keys.Delete, Keys.Decimal }
        };

        static KeyboardInfo()
        {
            AddKey(Keys.Escape, 0x01, 0x76, "Esc");
            AddKey(Keys.F1, 0x3B, 0x05, "F1");
            AddKey(Keys.F2, 0x3C, 0x06, "F2");
            AddKey(Keys.F3, 0x3D, 0x04, "F3");
            AddKey(Keys.F4, 0x3E, 0x0C, "F4");
            AddKey(Keys.F5, 0x3F, 0x03, "F5");
            AddKey(Keys.F6, 0x40, 0x0B, "F6");
            AddKey(Keys.F7, 0x41, 0x83, "F7");
            AddKey(Keys.F8, 0x42, 0x0A, "F8");
            AddKey(Keys.F9, 0x43, 0x01, "F9");
            AddKey(Keys.F10, 0x44, 0x09, "F10");
            AddKey(Keys.F11, 0x57, 0x78, "F11");
            AddKey(Keys.F12, 0x58, 0x07, "F12");
            AddKey(Keys.PrintScreen, 0x37, 0x7C, "Print_Screen");
            AddKey(Keys.Scroll, 0x46, 0x7E, "Scroll_Lock");
            AddKey(Keys.Pause, 0x45, 0x77, "Pause");

            AddKey(Keys.Oemtilde, 0x29, 0x0E, "`");
            AddKey(Keys.D1, 0x02, 0x16, "1");
            AddKey(Keys.D2, 0x03, 0x1E, "2");
            AddKey(Keys.D3, 0x04, 0x26, "3");
            AddKey(Keys.D4, 0x05, 0x25, "4");
            AddKey(Keys.D5, 0x06, 0x2E, "5");
            AddKey(Keys.D6, 0x07, 0x36, "6");
            AddKey(Keys.D7, 0x08, 0x3D, "7");
            AddKey(Keys.D8, 0x09, 0x3E, "8");
            AddKey(Keys.D9, 0x0A, 0x46, "9");
            AddKey(Keys.D0, 0x0B, 0x45, "0");
            AddKey(Keys.OemMinus, 0x0C, 0x4E, "-");
            AddKey(Keys.Oemplus, 0x0D, 0x55, "=");
            AddKey(Keys.Back, 0x0E, 0x66, "Backspace");

            AddKey(Keys.Tab, 0x0F, 0x0D, "Tab");
            AddKey(Keys.Q, 0x10, 0x15, "Q");
            AddKey(Keys.W, 0x11, 0x1D, "W");
            AddKey(Keys.E, 0x12, 0x24, "E");
            AddKey(Keys.R, 0x13, 0x2D, "R");
            AddKey(Keys.T, 0x14, 0x2C, "T");
            AddKey(Keys.Y, 0x15, 0x35, "Y");
            AddKey(Keys.U, 0x16, 0x3C, "U");
            AddKey(Keys.I, 0x17, 0x43, "I");
            AddKey(Keys.O, 0x18, 0x44, "O");
            AddKey(Keys.P, 0x19, 0x4D, "P");
            AddKey(Keys.OemOpenBrackets, 0x1A, 0x54, "[");
            AddKey(Keys.OemCloseBrackets, 0x1B, 0x5B, "]");
            AddKey(Keys.OemPipe, 0x2B, 0x5D, "\\");

            AddKey(Keys.CapsLock, 0x3A, 0x58, "Caps_Lock");
            AddKey(Keys.A, 0x1E, 0x1C, "A");
            AddKey(Keys.S, 0x1F, 0x1B, "S");
            AddKey(Keys.D, 0x20, 0x23, "D");
            AddKey(Keys.F, 0x21, 0x2B, "F");
            AddKey(Keys.G, 0x22, 0x34, "G");
            AddKey(Keys.H, 0x23, 0x33, "H");
            AddKey(Keys.J, 0x24, 0x3B, "J");
            AddKey(Keys.K, 0x25, 0x42, "K");
            AddKey(Keys.L, 0x26, 0x4B, "L");
            AddKey(Keys.OemSemicolon, 0x27, 0x4C, ";");
            AddKey(Keys.OemQuotes, 0x28, 0x52, "'");
            AddKey(Keys.Enter, 0x1C, 0x5A, "Enter");

            AddKey(Keys.LShiftKey, 0x2A, 0x12, "Left_Shift");
            AddKey(Keys.OemBackslash, 0x56, 0x61, "<");
            AddKey(Keys.Z, 0x2C, 0x1A, "Z");
            AddKey(Keys.X, 0x2D, 0x22, "X");
            AddKey(Keys.C, 0x2E, 0x21, "C");
            AddKey(Keys.V, 0x2F, 0x2A, "V");
            AddKey(Keys.B, 0x30, 0x32, "B");
            AddKey(Keys.N, 0x31, 0x31, "N");
            AddKey(Keys.M, 0x32, 0x3A, "M");
            AddKey(Keys.Oemcomma, 0x33, 0x41, ",");
            AddKey(Keys.OemPeriod, 0x34, 0x49, ".");
            AddKey(Keys.OemQuestion, 0x35, 0x4A, "/");
            AddKey(Keys.Oem8, 0x35, 0x4A, "!");
            AddKey(Keys.RShiftKey, 0x36, 0x59, "Right_Shift");

            AddKey(Keys.ShiftKey, 0x2A, 0x12, "Shift");
            AddKey(Keys.ControlKey, 0x1D, 0x14, "Ctrl");
            AddKey(Keys.Menu, 0x38, 0x11, "Alt");
            AddKey(Keys.LControlKey, 0x1D, 0x14, "Left_Ctrl");
            AddKey(Keys.LWin, 0x5B, 0x1F, "Left_Win");
            AddKey(Keys.LMenu, 0x38, 0x11, "Left_Alt");
            AddKey(Keys.Space, 0x39, 0x29, "Space");
            AddKey(Keys.RMenu, 0x38, 0x11, "Right_Alt");
            AddKey(Keys.RWin, 0x5C, 0x27, "Right_Win");
            AddKey(Keys.Apps, 0x5D, 0x2F, "Menu");
            AddKey(Keys.RControlKey, 0x1D, 0x14, "Right_Ctrl");

            AddKey(Keys.Insert, 0x52, 0x70, "Insert");
            AddKey(Keys.Delete, 0x53, 0x71, "Delete");
            AddKey(Keys.Home, 0x47, 0x6C, "Home");
            AddKey(Keys.End, 0x4F, 0x69, "End");
            AddKey(Keys.PageUp, 0x49, 0x7D, "Page_Up");
            AddKey(Keys.PageDown, 0x51, 0x7A, "Page_Down");
            AddKey(Keys.Up, 0x48, 0x75, "Up");
            AddKey(Keys.Left, 0x4B, 0x6B, "Left");
            AddKey(Keys.Down, 0x50, 0x72, "Down");
            AddKey(Keys.Right, 0x4D, 0x74, "Right");
            AddKey(Keys.Clear, 0x4C, 0x73, "Clear");

            AddKey(Keys.NumLock, 0x45, 0x77, "Num_Lock");
            AddKey(Keys.Divide, 0x35, 0x4A, "Num_/");
            AddKey(Keys.Multiply, 0x37, 0x7C, "Num_*");
            AddKey(Keys.Subtract, 0x4A, 0x7B, "Num_-");
            AddKey(Keys.Add, 0x4E, 0x79, "Num_+");
            AddKey(Keys.Decimal, 0x53, 0x71, "Num_.");
            AddKey(Keys.NumPad0, 0x52, 0x70, "Num_0");
            AddKey(Keys.NumPad1, 0x4F, 0x69, "Num_1");
            AddKey(Keys.NumPad2, 0x50, 0x72, "Num_2");
            AddKey(Keys.NumPad3, 0x51, 0x7A, "Num_3");
            AddKey(Keys.NumPad4, 0x4B, 0x6B, "Num_4");
            AddKey(Keys.NumPad5, 0x4C, 0x73, "Num_5");
            AddKey(Keys.NumPad6, 0x4D, 0x74, "Num_6");
            AddKey(Keys.NumPad7, 0x47, 0x6C, "Num_7");
            AddKey(Keys.NumPad8, 0x48, 0x75, "Num_8");
            AddKey(Keys.NumPad9, 0x49, 0x7D, "Num_9");

            // Keys of the Korean and Japanese layouts.
            AddKey(Keys.HangulMode, 0xF2, 0xF2, "Hangul");
            AddKey(Keys.HanjaMode, 0xF1, 0xF1, "Hanja");
            AddKey(Keys.IMEConvert, 0x79, 0x64, "Henkan");
            AddKey(Keys.IMENonconvert, 0x7B, 0x67, "Muhenkan");
            AddKey((Keys)0xC1, 0x73, 0x51, "_");
            AddKey((Keys)0xF2, 0x70, 0x13, "Kana");
            AddKey((Keys)0xF3, 0x29, 0x0E, "Half");
            AddKey((Keys)0xF4, 0x29, 0x0E, "Full");
        }

        private static void AddKey(Keys key, uint scanCodeSet1, uint scanCodeSet2, string name)
        {
            m_KeyTable.Add((uint)key, new KeyInfo { ScanCodeSet1 = scanCodeSet1, ScanCodeSet2 = scanCodeSet2, Name = name });
        }

        /// <summary>
        /// A key that isn't in the table, (0, 0) among them, gives null.
        /// </summary>
        private KeyInfo Find(uint value)
        {
            KeyInfo keyInfo;
            m_KeyTable.TryGetValue(value, out keyInfo);
            return keyInfo;
        }

        public uint GetScanCodeSet1(uint value, int flag)
        {
            KeyInfo keyInfo = Find(value);
            return (keyInfo == null) ? 0 : keyInfo.ScanCodeSet1;
        }

        public uint GetScanCodeSet2(uint value, int flag)
        {
            KeyInfo keyInfo = Find(value);
            return (keyInfo == null) ? 0 : keyInfo.ScanCodeSet2;
        }

        /// <summary>
        /// The key's cap name, words joined by "_"; "" for a key that isn't in the table. Enter
        /// with the extended flag is the keypad's Enter.
        /// </summary>
        public string GetKeyString(uint value, int flag)
        {
            if (value == (uint)Keys.Enter && flag == 1)
            {
                return "Num_Enter";
            }
            KeyInfo keyInfo = Find(value);
            return (keyInfo == null) ? "" : keyInfo.Name;
        }

        /// <summary>
        /// With flag 0, a navigation key that the keypad sends with Num Lock off becomes the
        /// matching keypad key; anything else comes back unchanged.
        /// </summary>
        public KeyEventArgs TranslateExtendKeyToNumPadKeys(KeyEventArgs e, int flag)
        {
            Keys numPadKey;
            if (flag == 0 && m_NumPadKeys.TryGetValue(e.KeyCode, out numPadKey))
            {
                return new KeyEventArgs(numPadKey | e.Modifiers);
            }
            return e;
        }
    }
}
