using System;
using System.Linq;
using Hotkey_Config;
using MemoryIO;
using Xunit;

namespace HotkeyConfig.Tests
{
    /// <summary>
    /// EcRamCtrl on the controller stand-in. The flag byte is the lowest byte of the dword at
    /// offset 28, the last two digits as MemoryAccess prints it.
    /// </summary>
    [Collection("Controller")]
    public class EcRamCtrlTests
    {
        private const uint __FLAG_ADDRESS__ = 0xFC000E1C;
        private readonly MemoryAccess m_Memory = new MemoryAccess();
        private readonly EcRamCtrl m_EcRamCtrl = new EcRamCtrl();

        public EcRamCtrlTests()
        {
            m_Memory.Write(0xFC000E00, 512, String.Join(" ", Enumerable.Repeat("00000000", 128)));
        }

        private string FlagDword
        {
            get { return m_Memory.Read(__FLAG_ADDRESS__, 4); }
            set { m_Memory.Write(__FLAG_ADDRESS__, 4, value); }
        }

        [Fact]
        public void HotkeyStatusSwitchesBit1AndKeepsTheOtherBits()
        {
            FlagDword = "A1B2C391";

            Assert.False(m_EcRamCtrl.IsHotkeyStatusON);
            Assert.True(m_EcRamCtrl.SetHotkeyStatus(true));
            Assert.Equal("A1B2C393", FlagDword);
            Assert.True(m_EcRamCtrl.IsHotkeyStatusON);

            m_EcRamCtrl.SetHotkeyStatus(false);
            Assert.Equal("A1B2C391", FlagDword);
            Assert.False(m_EcRamCtrl.IsHotkeyStatusON);
        }

        [Fact]
        public void PresentFlagSwitchesBit7AndKeepsTheOtherBits()
        {
            FlagDword = "A1B2C313";

            m_EcRamCtrl.Write_Mem_To_Tell_EC_THAT_AP_Present(true);
            Assert.Equal("A1B2C393", FlagDword);

            m_EcRamCtrl.Write_Mem_To_Tell_EC_THAT_AP_Present(false);
            Assert.Equal("A1B2C313", FlagDword);
        }

        [Fact]
        public void BlockMacroKeySwitchesBit0AndKeepsTheOtherBits()
        {
            FlagDword = "A1B2C392";

            m_EcRamCtrl.BlockMacroKey(true);
            Assert.Equal("A1B2C393", FlagDword);

            m_EcRamCtrl.BlockMacroKey(false);
            Assert.Equal("A1B2C392", FlagDword);
        }

        [Fact]
        public void KeyboardTypeIsBit4OfTheFlagByte()
        {
            FlagDword = "FFFFFFEF";
            Assert.Equal(0, m_EcRamCtrl.Get_Keyboard_Type());

            FlagDword = "00000010";
            Assert.Equal(1, m_EcRamCtrl.Get_Keyboard_Type());
        }

        [Fact]
        public void ClearECMemoryEmptiesTheHotkeyTableAndKeepsTheFlagBytes()
        {
            m_Memory.Write(0xFC000E14, 4, "00001C00");
            FlagDword = "A1B2C391";
            Assert.False(m_EcRamCtrl.IsECMemoryEmpty());

            m_EcRamCtrl.ClearECMemory();

            Assert.True(m_EcRamCtrl.IsECMemoryEmpty());
            Assert.Equal("00000000", m_Memory.Read(0xFC000E14, 4));
            Assert.Equal("00B2C391", FlagDword);
        }
    }
}
