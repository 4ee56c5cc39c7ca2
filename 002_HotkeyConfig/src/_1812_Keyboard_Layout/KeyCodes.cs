namespace Hotkey_Config._1812_Keyboard_Layout
{
    /// <summary>
    /// Windows virtual-key codes of the keys that the layouts of this folder map by name.
    /// </summary>
    public enum Keys : uint
    {
        Back = 0x08, Tab = 0x09, Enter = 0x0D, Pause = 0x13, Capital = 0x14, Escape = 0x1B, Space = 0x20,
        Prior = 0x21, Next = 0x22, End = 0x23, Home = 0x24, Left = 0x25, Up = 0x26, Right = 0x27, Down = 0x28,
        Snapshot = 0x2C, Insert = 0x2D, Delete = 0x2E,
        _0 = 0x30, _1, _2, _3, _4, _5, _6, _7, _8, _9,
        A = 0x41, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftWin = 0x5B,
        F1 = 0x70, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Scroll = 0x91,
        LeftShift = 0xA0, RightShift = 0xA1, LeftControl = 0xA2, RightControl = 0xA3, LeftAlt = 0xA4, RightAlt = 0xA5,
        Oem1 = 0xBA, Oemplus = 0xBB, OemComma = 0xBC, OemMinus = 0xBD, OemPeriod = 0xBE, OemQuestion = 0xBF, Oemtilde = 0xC0,
        OemOpenBrackets = 0xDB, OemCloseBrackets = 0xDD, Oem7 = 0xDE
    }

    /// <summary>
    /// The flag kept above a key's value: 1 marks an extended key.
    /// </summary>
    public enum KeyCodeFlags { KeyDown, Extended }

    public class HotkeyKeyCode
    {
        public enum HotkeyKeyFlag { None, Extended }
    }
}
