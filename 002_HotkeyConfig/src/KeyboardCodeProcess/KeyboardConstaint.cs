namespace KeyboardCodeProcess
{
    /// <summary>
    /// Codes that the listener sends with SendInput to paste a message with Ctrl+V.
    /// </summary>
    public class KeyboardConstaint
    {
        public const int VK_CONTROL = 0x11;
        public const int KEY_V = 0x56;
        public const int KEYEVENTF_KEYDOWN = 0;
        public const int KEYEVENTF_KEYUP = 2;
    }
}
