using System.Windows.Forms;
using KeyboardCodeProcess;
using Xunit;

namespace HotkeyConfig.Tests
{
    public class KeyboardInfoTests
    {
        private readonly KeyboardInfo m_KbInfo = new KeyboardInfo();

        [Fact]
        public void PlainKeyHasItsMakeCodesAndCapName()
        {
            Assert.Equal(0x1Eu, m_KbInfo.GetScanCodeSet1((uint)Keys.A, 0));
            Assert.Equal(0x1Cu, m_KbInfo.GetScanCodeSet2((uint)Keys.A, 0));
            Assert.Equal("Left_Shift", m_KbInfo.GetKeyString((uint)Keys.LShiftKey, 0));
        }

        [Fact]
        public void ExtendedKeyHasTheByteAfterE0()
        {
            Assert.Equal(0x48u, m_KbInfo.GetScanCodeSet1((uint)Keys.Up, 1));
            Assert.Equal(0x75u, m_KbInfo.GetScanCodeSet2((uint)Keys.Up, 1));
            Assert.Equal("Up", m_KbInfo.GetKeyString((uint)Keys.Up, 1));
            Assert.Equal("Enter", m_KbInfo.GetKeyString((uint)Keys.Enter, 0));
            Assert.Equal("Num_Enter", m_KbInfo.GetKeyString((uint)Keys.Enter, 1));
        }

        [Fact]
        public void NoKeyGivesZeroAndNoName()
        {
            Assert.Equal(0u, m_KbInfo.GetScanCodeSet1(0, 0));
            Assert.Equal(0u, m_KbInfo.GetScanCodeSet2(0, 0));
            Assert.Equal("", m_KbInfo.GetKeyString(0, 0));
        }

        [Fact]
        public void NavigationKeyWithoutExtendedFlagBecomesKeypadKey()
        {
            Assert.Equal(Keys.NumPad8, m_KbInfo.TranslateExtendKeyToNumPadKeys(new KeyEventArgs(Keys.Up), 0).KeyCode);
            Assert.Equal(Keys.Decimal, m_KbInfo.TranslateExtendKeyToNumPadKeys(new KeyEventArgs(Keys.Delete), 0).KeyCode);
            Assert.Equal(Keys.Up, m_KbInfo.TranslateExtendKeyToNumPadKeys(new KeyEventArgs(Keys.Up), 1).KeyCode);
            Assert.Equal(Keys.A, m_KbInfo.TranslateExtendKeyToNumPadKeys(new KeyEventArgs(Keys.A), 0).KeyCode);
        }
    }
}
