// Stand-in for the embedded controller's memory access library, which can't be had: it keeps the
// 512 bytes from 0xFC000E00 and the controller's 256 registers in one file in the system's temp
// folder, so that both programs share them as they would share the real controller.
using System;
using System.IO;
using System.Text;

namespace MemoryIO
{
    public class MemoryAccess
    {
        private const uint __MEMORY_START_ADDRESS__ = 0xFC000E00;
        private const int __MEMORY_LENGTH__ = 512;
        private const int __REGISTER_COUNT__ = 256;
        private readonly string m_sFilePath = Path.Combine(Path.GetTempPath(), "ShortcutManager.ecram");

        /// <summary>
        /// Reads length bytes from address as dwords of 8 hex digits separated by spaces. Each
        /// dword is printed as a little-endian number: bytes 11 22 33 44 give "44332211".
        /// </summary>
        public string Read(uint address, uint length)
        {
            byte[] data = Load();
            int offset = (int)(address - __MEMORY_START_ADDRESS__);
            StringBuilder value = new StringBuilder();
            for (int count = 0; count < length; count += 4)
            {
                if (count > 0)
                {
                    value.Append(' ');
                }
                for (int innerCount = 3; innerCount >= 0; innerCount--)
                {
                    value.AppendFormat("{0:X2}", data[offset + count + innerCount]);
                }
            }
            return value.ToString();
        }

        /// <summary>
        /// Gives the byte of the register named by its hex number, "BF" for register 0xBF.
        /// </summary>
        public byte[] Read(string register)
        {
            return new byte[] { Load()[__MEMORY_LENGTH__ + Convert.ToInt32(register, 16)] };
        }

        /// <summary>
        /// Writes length bytes at address from dwords in the form that Read gives.
        /// </summary>
        public void Write(uint address, uint length, string value)
        {
            byte[] data = Load();
            int offset = (int)(address - __MEMORY_START_ADDRESS__);
            string[] dwords = value.Split(' ');
            for (int count = 0; count < length; count++)
            {
                string dword = dwords[count / 4];
                data[offset + count] = Convert.ToByte(dword.Substring(6 - (count % 4) * 2, 2), 16);
            }
            File.WriteAllBytes(m_sFilePath, data);
        }

        private byte[] Load()
        {
            byte[] data = new byte[__MEMORY_LENGTH__ + __REGISTER_COUNT__];
            if (File.Exists(m_sFilePath))
            {
                byte[] stored = File.ReadAllBytes(m_sFilePath);
                Array.Copy(stored, data, Math.Min(stored.Length, data.Length));
            }
            return data;
        }
    }
}
