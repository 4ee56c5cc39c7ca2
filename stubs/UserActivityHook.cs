// Stand-in for the global keyboard hook library that the macro and message panels record keys
// with, which can't be had: a small working low-level keyboard hook (SetWindowsHookEx with
// WH_KEYBOARD_LL) that raises Windows Forms KeyDown and KeyUp and keeps the last event's data.
using global::System;
using global::System.Diagnostics;
using global::System.Runtime.InteropServices;
using global::System.Windows.Forms;

namespace gma.System.Windows
{
    /// <summary>
    /// The low-level keyboard hook's data of one key event; flags bit 0 is the extended-key flag
    /// and time is in milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyboardHookStruct
    {
        public int vkCode;
        public int scanCode;
        public int flags;
        public int time;
        public IntPtr dwExtraInfo;
    }

    public class UserActivityHook
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x100;
        private const int WM_SYSKEYDOWN = 0x104;

        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>The last hooked key event.</summary>
        public KeyboardHookStruct KBHOOKSTRUCT;

        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        // Kept in a field so that the delegate isn't collected while Windows calls it.
        private HookProc m_KeyboardHookProc;
        private IntPtr m_hKeyboardHook = IntPtr.Zero;

        public void Start()
        {
            if (m_hKeyboardHook == IntPtr.Zero)
            {
                m_KeyboardHookProc = KeyboardHookProc;
                m_hKeyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, m_KeyboardHookProc,
                    GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0);
            }
        }

        public void Stop()
        {
            if (m_hKeyboardHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(m_hKeyboardHook);
                m_hKeyboardHook = IntPtr.Zero;
            }
        }

        private IntPtr KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                KBHOOKSTRUCT = (KeyboardHookStruct)Marshal.PtrToStructure(lParam, typeof(KeyboardHookStruct));
                KeyEventArgs e = new KeyEventArgs((Keys)KBHOOKSTRUCT.vkCode);
                int message = wParam.ToInt32();
                KeyEventHandler handler = (message == WM_KEYDOWN || message == WM_SYSKEYDOWN) ? KeyDown : KeyUp;
                if (handler != null)
                {
                    handler(this, e);
                }
                if (e.Handled)
                {
                    return (IntPtr)1;
                }
            }
            return CallNextHookEx(m_hKeyboardHook, nCode, wParam, lParam);
        }
    }
}
