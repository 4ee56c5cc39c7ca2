using Hotkey_Config.Data;
using System;
using MemoryIO;
using KeyboardCodeProcess;

namespace Hotkey_Config
{
    public class EcRamCtrl : IDisposable
    {
        #region . Constant Value Define .

        private const UInt32 __MEMORY_START_ADDRESS__ = 0xFC000E00;
        /// <summary>
        /// The block-macro, keyboard-type and AP-flag addresses are the same dword. Every accessor
        /// below reads, changes and writes back single bits of that dword, so the other bits must
        /// be carried through unchanged.
        /// </summary>
        private const UInt32 __MEMORY_START_ADDRESS_OF_BLOCK_MACRO_KEY__ = __MEMORY_START_ADDRESS__ + 28;
        private const UInt32 __MEMORY_START_ADDRESS_OF_KEYBOARD_TYPE__ = __MEMORY_START_ADDRESS__ + 28;
        private const UInt32 __MEMORY_START_ADDRESS_OF_AP_FLAG__ = __MEMORY_START_ADDRESS__ + 28;
        private const UInt32 __MEMORY_READ_WRITE_LENGTH__ = 512;
        private const UInt32 __MEMORY_READ_WRITE_MINIMUM_LENGTH__ = 4;

        /// <summary>最大key個數</summary>
        public const int __MAX_OF_KEY_INPUT__ = 10;

        /// <summary>record key down and up max count</summary>
        public const int __MAX_OF_KEY_DOWN_AND_UP_RECORD__ = 20;

        /// <summary>最大開始或結束的key</summary>
        public const int __MAX_OF_MESSAGE_STARTKEY_INPUT__ = 5;

        /// <summary>Hotkey configuration有8組</summary>
        public const int __MAX_OF_HOTKEY_SET__ = 8;

        /// <summary>Hotkey config最大disabled key個數</summary>
        public const int __MAX_OF_DISABLED_KEY__ = 5;

        /// <summary>延遲時間的最小單位 基本為100ms 但實際為延遲時間/10 下面設定時為了計算方便</summary>
        public const int __UNIT_OF_DELAY_TIME__ = 100;

        /// <summary>iLoopDelay延遲時間的最小單位 基本為100ms 但實際為延遲時間/10 下面設定時為了計算方便</summary>
        public const int __UNIT_OF_LOOP_DELAY_TIME__ = 10;

        /// <summary>key down flag value</summary>
        public const int __KEY_DOWN_FLAG__ = 1;

        /// <summary>key up flag value</summary>
        public const int __KEY_UP_FLAG__ = 0;

        /// <summary>delay 高bit值15 因此為2^15-1=32767</summary>
        public const int __MAX_OF_DELAY__ = 32767;

        #endregion . Value .

        #region . Variable .

        MemoryAccess m_MemIO;
        KeyboardInfo m_KbInfo = new KeyboardInfo();
        #endregion . Variable . 

        #region . CTor & Dtor .

        /// <summary>
        /// Default constructor
        /// </summary>
        public EcRamCtrl()
        {
            
        }

        protected virtual void Dispose(bool disposing)
        {
            //unmanaged resource release here
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion . CTor & Dtor .

        #region . Public Method .

        /// <summary>
        /// Hotkey Feature中是否有儲存資料
        /// </summary>
        /// <returns>true 為沒有資料 false 為有資料</returns>
        public bool IsECMemoryEmpty()
        {
            // The MemoryAccess instance is created when it is first used, and every public member
            // repeats this check.
            if (m_MemIO == null)
            {
                m_MemIO = new MemoryAccess();
            }
            string ecMemoryValue = m_MemIO.Read(__MEMORY_START_ADDRESS__, __MEMORY_READ_WRITE_LENGTH__);
            // Spaces are removed so that the index counts hex digits only.
            ecMemoryValue = ecMemoryValue.Replace(" ", "");

            // Only the first 24 bytes, the hotkey table, are checked. The disabled keys and the
            // flags at offset 28 are ignored. The read must return at least 48 hex digits once the
            // spaces are removed.
            for (int count = 0; count < 48; count++)
            {
                if (ecMemoryValue[count] != '0')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 將使用者設定在EC Memory內
        /// </summary>
        public void WriteECMemory(Profile appliedProfile)
        {
            if (m_MemIO == null)
            {
                m_MemIO = new MemoryAccess();
            }

            string writeValue = "";
            string macroKeys = "";
            string disabledKeys = "";

            try
            {
                foreach (Hotkey hotkey in appliedProfile.Hotkeys)
                {
                    switch (hotkey.Type)
                    {
                        case Hotkey.HotkeyType.Disabled:
                            foreach (int key in hotkey.DisabledKey.DisabledKeyInfo)
                            {
                                // The low byte of the key holds the key value and the higher bits
                                // hold the flag passed to GetScanCodeSet2.
                                disabledKeys += string.Format("{0:X2}", m_KbInfo.GetScanCodeSet2((UInt32)(key & 0xFF), key >> 8));
                            }
                            break;
                        case Hotkey.HotkeyType.Macro:
                            writeValue += string.Format("{0:X2}", m_KbInfo.GetScanCodeSet2(hotkey.HotkeyKeyCode.KeyValue, hotkey.HotkeyKeyCode.KeyFlag));
                            // 將iLoopDelay換算成EC格式 單位ms 1000ms=1秒
                            int iTmpLoopDelay = (hotkey.MacroKey.LoopDelay * 1000 / __UNIT_OF_LOOP_DELAY_TIME__);
                            // Loop goes in bit 15 and the delay in bits 0-14, so Loop must be 0 or
                            // 1 to stay within 4 hex digits. For example, Loop 1 and LoopDelay 2
                            // gives 2*1000/10 = 200, written as "80C8". A positive delay whose low
                            // 15 bits are all zero, such as 32768, is written as 32767.
                            writeValue += string.Format("{0:X4}", ((hotkey.MacroKey.Loop << 15)
                                                                    + (((iTmpLoopDelay & __MAX_OF_DELAY__) == 0) ? ((iTmpLoopDelay > 0) ? __MAX_OF_DELAY__ : 0) : (iTmpLoopDelay & __MAX_OF_DELAY__))));
                            for (int count = 0; count < __MAX_OF_KEY_DOWN_AND_UP_RECORD__; count++)
                            {
                                macroKeys += string.Format("{0:X2}", m_KbInfo.GetScanCodeSet2(hotkey.MacroKey.KeyValue[count], hotkey.MacroKey.KeyFlag[count]));
                                double dTmpRespond = 1;
                                switch (hotkey.MacroKey.Respond)
                                {
                                    case 0:
                                        dTmpRespond = 1;
                                        break;
                                    case 1:
                                        dTmpRespond = 2;
                                        break;
                                    case 2:
                                        dTmpRespond = 3;
                                        break;
                                    case 3:
                                        dTmpRespond = __MAX_OF_DELAY__;
                                        break;
                                    case -1:
                                        dTmpRespond = 0.5; //0.5times
                                        break;
                                    case -2:
                                        dTmpRespond = (double)1 / 3; //0.33times
                                        break;
                                    case -3:
                                        dTmpRespond = 0.1; //0.1times
                                        break;
                                }
                                // TmpDelayTime 單位轉換成EC單位
                                int iTmpDelayTime = (int)(hotkey.MacroKey.KeyDelay[count] / __UNIT_OF_DELAY_TIME__ / dTmpRespond);
                                // KeyDnU must be 0 or 1, because it takes bit 15 above the 15-bit
                                // delay. The delay uses the same rule as the loop delay, where a
                                // nonzero value that masks to 0 becomes 32767.
                                macroKeys += string.Format("{0:X4}", ((hotkey.MacroKey.KeyDnU[count] << 15)
                                                                    + (((iTmpDelayTime & __MAX_OF_DELAY__) == 0) ? ((iTmpDelayTime > 0) ? __MAX_OF_DELAY__ : 0) : (iTmpDelayTime & __MAX_OF_DELAY__))));
                            }
                            break;
                        default://Normal Hotkey
                            writeValue += string.Format("{0:X2}", m_KbInfo.GetScanCodeSet2(hotkey.HotkeyKeyCode.KeyValue, hotkey.HotkeyKeyCode.KeyFlag));
                            writeValue += string.Format("{0:X4}", 0);
                            // Zero records keep the following macro data in line with its hotkey
                            // slot.
                            for (int count = 0; count < __MAX_OF_KEY_DOWN_AND_UP_RECORD__; count++)
                            {
                                macroKeys += string.Format("{0:X2}", 0);
                                macroKeys += string.Format("{0:X4}", 0);
                            }
                            break;
                    }
                }
                // Each Macro or Normal hotkey adds 3 bytes (6 characters), so 8 hotkeys fill 48
                // characters. A DisabledKey hotkey adds nothing here or to macroKeys, so the
                // hotkeys after it move up one slot.
                writeValue = writeValue.PadRight(48, '0');

                #region Added for disabled key 2011/01/15
                writeValue += disabledKeys;
                // The disabled-key area is 8 characters (4 keys). PadRight never truncates, so a
                // longer disabledKeys string would push every later field to a different offset.
                writeValue = writeValue.PadRight(56, '0');
                #endregion

                #region Added for block macro key in AP 2012/01/11
                string readBlockMacroValue = m_MemIO.Read(__MEMORY_START_ADDRESS_OF_BLOCK_MACRO_KEY__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__);
                // These three bytes are appended in reverse order, and BuildMemoryValueToWrite
                // reverses them again. Only the top byte of the dword at offset 28 (characters 0-1
                // of the read) is replaced, by the FastResponse byte. The other three bytes are
                // written back unchanged, so the flags kept there survive the write.
                writeValue += string.Format("{0:X2}", Convert.ToInt32(readBlockMacroValue.Substring(6, 2), 16));//read 1st byte (56~59)
                writeValue += string.Format("{0:X2}", Convert.ToInt32(readBlockMacroValue.Substring(4, 2), 16));//write 2nd byte (60~63)
                writeValue += string.Format("{0:X2}", Convert.ToInt32(readBlockMacroValue.Substring(2, 2), 16));//write 3rd byte (64~67)
                writeValue = writeValue.PadRight(62, '0');
                #endregion

                // This byte fills characters 62-63, the last byte of the dword at offset 28. The
                // PadRight(62) above changes nothing, because 56 + 6 is already 62.
                writeValue += (appliedProfile.FastResponse) ? "01" : "00";

                // Each hotkey slot holds 20 records of 3 bytes (6 characters), which is 120
                // characters. Eight slots give 960 characters. With the 64-character header that
                // makes 1024 hex characters, which is the 512 bytes of
                // __MEMORY_READ_WRITE_LENGTH__.
                macroKeys = macroKeys.PadRight(960, '0');

                // 把兩兩相配著call讀 寫
                string writeMemoryValueToECFinal = BuildMemoryValueToWrite((writeValue + macroKeys).TrimEnd(' '));

                m_MemIO.Write(__MEMORY_START_ADDRESS__, __MEMORY_READ_WRITE_LENGTH__, writeMemoryValueToECFinal.TrimEnd(' '));
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message, "");
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 清除EC內所有資料
        /// </summary>
        public void ClearECMemory()
        {
            if (m_MemIO == null)
            {
                m_MemIO = new MemoryAccess();
            }

            string writeValue = "";
            string macroKeys = "";

            try
            {
                // Clearing zeroes the hotkey table and the disabled keys. It keeps the three flag
                // bytes at offset 28, and the FastResponse byte is left as 0 by PadRight(64).
                writeValue = writeValue.PadRight(56, '0');

                #region Added for block macro key in AP 2012/01/11
                string readBlockMacroValue = m_MemIO.Read(__MEMORY_START_ADDRESS_OF_BLOCK_MACRO_KEY__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__);
                writeValue += string.Format("{0:X2}", Convert.ToInt32(readBlockMacroValue.Substring(6, 2), 16));//read 1st byte (56~59)
                writeValue += string.Format("{0:X2}", Convert.ToInt32(readBlockMacroValue.Substring(4, 2), 16));//write 2nd byte (60~63)
                writeValue += string.Format("{0:X2}", Convert.ToInt32(readBlockMacroValue.Substring(2, 2), 16));//write 3rd byte (64~67)
                writeValue = writeValue.PadRight(64, '0');
                #endregion

                macroKeys = macroKeys.PadRight(960, '0');

                // 把兩兩相配著call讀 寫
                string writeMemoryValueToECFinal = BuildMemoryValueToWrite((writeValue + macroKeys).TrimEnd(' '));

                m_MemIO.Write(__MEMORY_START_ADDRESS__, __MEMORY_READ_WRITE_LENGTH__, writeMemoryValueToECFinal.TrimEnd(' '));
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message, "");
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// BlockMacroKey (AP 會不會發送Macro key的AP code)
        /// </summary>
        /// <param name="block">block = true (for 1A2A)不發送Macro key的AP Code block = false (for 161A) 發送Macro Key的AP Code</param>
        public void BlockMacroKey(bool block)
        {
            if (m_MemIO == null)
            {
                m_MemIO = new MemoryAccess();
            }

            try
            {
                string readValue = m_MemIO.Read(__MEMORY_START_ADDRESS_OF_BLOCK_MACRO_KEY__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__);
                // Characters 6-7 are the flag byte that all the +28 accessors share. Bit 0
                // controls whether macro keys are blocked.
                int memoryValueByte2 = Convert.ToInt32(readValue.Substring(6, 2), 16);

                if (block)
                {
                    memoryValueByte2 |= 0x01;
                }
                else
                {
                    memoryValueByte2 &= 0xfe;
                }

                // Only the flag byte is replaced. The first three bytes go back exactly as they
                // were read.
                string newMemoryValue = readValue.Substring(0, 6) + string.Format("{0:X2}", memoryValueByte2);
                m_MemIO.Write(__MEMORY_START_ADDRESS_OF_BLOCK_MACRO_KEY__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__, newMemoryValue.TrimEnd(' '));
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message, "");
                System.Console.WriteLine(ex.Message);
            }
        }

        #region . Private Method .

        /// <summary>
        /// 因為BIOS端讀取時會以4byte為單位做讀，往右對齊的方式來讀。
        /// (EX: 實際記憶體中的值是"22 11 33 44"，要讀00002211)
        /// 所以需將希望的值(EX: 0A0B0C0D0E0F)每兩個為一組做切割。
        /// (EX: 希望的值 \r\n
        /// 11 0B 0A 22
        /// 0D 0C 11 33
        /// 0F 0E 00 00
        /// 00 00 00 00
        /// 00 00 00 00
        /// </summary>
        private string BuildMemoryValueToWrite(string writeValueInput)
        {
            // Reverses the byte order inside every 4-byte group and adds zero bytes to fill the
            // last group. For example, "0A0B0C0D0E0F" becomes "0D0C0B0A 00000F0E". The input needs
            // an even number of hex characters.
            string[] writeDataSplitBy2 = SplitStringByLength(writeValueInput, 2);
            string writeValue = "";
            for (int count = 0; count < writeDataSplitBy2.Length; count += 4)
            {
                for (int innerCount = 3; innerCount >= 0; innerCount--)
                {
                    if ((count + innerCount) < writeDataSplitBy2.Length)
                    {
                        writeValue += writeDataSplitBy2[count + innerCount];
                    }
                    else
                    {
                        writeValue += "00";
                    }
                }
                writeValue += " ";
            }
            return writeValue.TrimEnd(' ');
        }

        /// <summary>
        /// 將String依length的長度切割成一份一份
        /// </summary>
        /// <param name="inputString">要被切割的String</param>
        /// <param name="length">以此長度來切割</param>
        /// <returns>切割後的array</returns>
        private string[] SplitStringByLength(string inputString, int length)
        {
            string retString = "";
            for (int count = 0; count < inputString.Length; count += 2)
            {
                // The loop always steps by 2, whatever length is. An odd-length input makes the
                // last Substring throw.
                retString += inputString.Substring(count, length) + " ";
            }
            retString = retString.TrimEnd(' ');
            return retString.Split(' ');
        }
       

        #region " 寫EC Mem table Hotkey " 
        public void Write_Mem_To_Tell_EC_THAT_AP_Present(bool bApPresentFlag)
        {
            if (m_MemIO == null)
            {
                m_MemIO = new MemoryAccess();
            }

            try
            {
                string readValue = m_MemIO.Read(__MEMORY_START_ADDRESS_OF_AP_FLAG__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__);
                int memoryValueByte2 = Convert.ToInt32(readValue.Substring(6, 2), 16);
                string newMemoryValue = "";
                if (bApPresentFlag)
                {
                    // Bit 7 of the shared flag byte tells the controller whether the app is
                    // present.
                    newMemoryValue = readValue.Substring(0, 6) + string.Format("{0:X2}", (memoryValueByte2 | 0x80));
                }
                else
                {
                    newMemoryValue = readValue.Substring(0, 6) + string.Format("{0:X2}", (memoryValueByte2 & 0x7F));
                }
                m_MemIO.Write(__MEMORY_START_ADDRESS_OF_AP_FLAG__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__, newMemoryValue);
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message, "");
                System.Console.WriteLine(ex.Message);
            }
        }
        #endregion

        #region Get EC Flag

        public int Get_EC_Mem_Flag_Of_Hotkey_Function()
        {
            if (m_MemIO == null)
            {
                m_MemIO = new MemoryAccess();
            }
            string readValue = m_MemIO.Read(__MEMORY_START_ADDRESS_OF_KEYBOARD_TYPE__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__);
            int memoryValueByte2 = Convert.ToInt32(readValue.Substring(6, 2), 16);
            // Returns bit 6 of the shared flag byte, as 0 or 1.
            return (memoryValueByte2 & 0x40) >> 6;
        }
        public byte[] Get_EC_Mem_Flag_Of_WinAndFnKeyChange()
        {
            if (m_MemIO == null)
            {
                m_MemIO = new MemoryAccess();
            }

            return m_MemIO.Read("BF");

        }
        public int Get_Keyboard_Type()
        {
            if (m_MemIO == null)
            {
                m_MemIO = new MemoryAccess();
            }
            string readValue = m_MemIO.Read(__MEMORY_START_ADDRESS_OF_KEYBOARD_TYPE__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__);
            
            // Bit 4 of the shared flag byte is the keyboard type, returned as 0 or 1.
            int iReturn = (Convert.ToInt32(readValue.Substring(6, 2), 16) & 0x10);
            iReturn = iReturn>>4;

            return iReturn;

        }

        public bool IsHotkeyStatusON
        {
            get
            {
                try
                {
                    if (m_MemIO == null)
                    {
                        m_MemIO = new MemoryAccess();
                    }
                    string readValue = m_MemIO.Read(__MEMORY_START_ADDRESS_OF_KEYBOARD_TYPE__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__);
                    int memoryValueByte2 = Convert.ToInt32(readValue.Substring(6, 2), 16);
                    // Bit 1 of the shared flag byte is the hotkey status. A failed read also
                    // returns false, so the caller cannot tell a failure from "off".
                    return (((memoryValueByte2 & 0x02) >> 1) == 1);
                }
                catch (Exception ex)
                {
                    Debug.Log(" " + ex.Message, "");
                    return false;
                }
            }
        }
        #endregion
        public bool SetHotkeyStatus(bool StatusON)
        {
            try
            {
                if (m_MemIO == null)
                {
                    m_MemIO = new MemoryAccess();
                }
                string readValue = m_MemIO.Read(__MEMORY_START_ADDRESS_OF_KEYBOARD_TYPE__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__);
                int memoryValueByte2 = Convert.ToInt32(readValue.Substring(6, 2), 16);
                string newMemoryValue="";
                if (StatusON)
                {
                    newMemoryValue = readValue.Substring(0, 6) + string.Format("{0:X2}", (memoryValueByte2 | 0x02));
                }
                else
                {
                    // 0xFD clears only bit 1 and keeps the other flag bits.
                    newMemoryValue = readValue.Substring(0, 6) + string.Format("{0:X2}", (memoryValueByte2 & 0xFD));
                }
                m_MemIO.Write(__MEMORY_START_ADDRESS_OF_KEYBOARD_TYPE__, __MEMORY_READ_WRITE_MINIMUM_LENGTH__, newMemoryValue);
                // Returns false only when the read or the write throws.
                return true;
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message, "");
                return false;
            }
        }
        #endregion
        #endregion . Private Method .
    }
}
