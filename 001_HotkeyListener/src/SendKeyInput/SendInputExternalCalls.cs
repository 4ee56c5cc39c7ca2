/*
 * Packs one keyboard event into an INPUT record and passes it to user32's SendInput with a count
 * of one and the record's marshaled size. Two layouts exist because the native record differs by
 * process bitness, and SendInput rejects a size that does not match; the caller picks the layout
 * from IntPtr's size.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace SendKeyInput
{
    /// <summary>
    /// With Pack 1 the fields total 24 bytes (2+2+4+4+4+4+4), the size of the union in a 32-bit
    /// INPUT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct KEYBOARD_INPUT_FOR_32_BIT
    {
        public UInt16 VirtualKeyCode;
        public UInt16 ScanCode;
        public UInt32 Flags;
        public UInt32 Time;
        public UInt32 ExtraInfo;
        public UInt32 Padding1;
        public UInt32 Padding2;
    }

    /// <summary>
    /// InputType at 0 plus the keyboard data at 4 gives the 28 bytes a 32-bit SendInput expects.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    struct SEND_INPUT_FOR_32_BIT
    {
        [FieldOffset(0)]
        public UInt32 InputType;
        [FieldOffset(4)]
        public KEYBOARD_INPUT_FOR_32_BIT KeyboardInputStruct;
    }

    /// <summary>
    /// Padding2 at offset 28 sets the struct's size to 32 bytes, the size of the union in a 64-bit
    /// INPUT.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    struct KEYBOARD_INPUT_FOR_64_BIT
    {
        [FieldOffset(0)]
        public UInt16 VirtualKeyCode;
        [FieldOffset(2)]
        public UInt16 ScanCode;
        [FieldOffset(4)]
        public UInt32 Flags;
        [FieldOffset(8)]
        public UInt32 Time;
        [FieldOffset(20)]
        public UInt32 Padding1;
        [FieldOffset(28)]
        public UInt32 Padding2;
    }

    /// <summary>
    /// The union begins at offset 8 because it is 8-byte aligned on 64-bit, and 8 + 32 gives the 40
    /// bytes SendInput expects there.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    struct SEND_INPUT_FOR_64_BIT
    {
        [FieldOffset(0)]
        public UInt32 InputType;
        [FieldOffset(8)]
        public KEYBOARD_INPUT_FOR_64_BIT KeyboardInputStruct;
    }

    /// <summary>
    /// Sends one keyboard event with user32's SendInput, in the input layout of the process's
    /// pointer size.
    /// </summary>
    public static class SendInputExternalCalls
    {
        private const UInt32 INPUT_KEYBOARD = 1;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern UInt32 SendInput(UInt32 nInputs, ref SEND_INPUT_FOR_64_BIT pInputs, Int32 cbSize);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern UInt32 SendInput(UInt32 nInputs, ref SEND_INPUT_FOR_32_BIT pInputs, Int32 cbSize);

        /// <summary>
        /// There is no ExtraInfo parameter here; those bytes keep their default value.
        /// </summary>
        public static void SendKbInput64(UInt16 VirtualKeyCode, UInt16 ScanCode, UInt32 Flags, UInt32 Time, UInt32 Padding1, UInt32 Padding2)
        {
            SEND_INPUT_FOR_64_BIT input = new SEND_INPUT_FOR_64_BIT();
            input.InputType = INPUT_KEYBOARD;
            input.KeyboardInputStruct.VirtualKeyCode = VirtualKeyCode;
            input.KeyboardInputStruct.ScanCode = ScanCode;
            input.KeyboardInputStruct.Flags = Flags;
            input.KeyboardInputStruct.Time = Time;
            input.KeyboardInputStruct.Padding1 = Padding1;
            input.KeyboardInputStruct.Padding2 = Padding2;
            SendInput(1, ref input, Marshal.SizeOf(input));
        }

        public static void SendKbInput32(UInt16 VirtualKeyCode, UInt16 ScanCode, UInt32 Flags, UInt32 Time, UInt32 ExtraInfo, UInt32 Padding1, UInt32 Padding2)
        {
            SEND_INPUT_FOR_32_BIT input = new SEND_INPUT_FOR_32_BIT();
            input.InputType = INPUT_KEYBOARD;
            input.KeyboardInputStruct.VirtualKeyCode = VirtualKeyCode;
            input.KeyboardInputStruct.ScanCode = ScanCode;
            input.KeyboardInputStruct.Flags = Flags;
            input.KeyboardInputStruct.Time = Time;
            input.KeyboardInputStruct.ExtraInfo = ExtraInfo;
            input.KeyboardInputStruct.Padding1 = Padding1;
            input.KeyboardInputStruct.Padding2 = Padding2;
            SendInput(1, ref input, Marshal.SizeOf(input));
        }
    }
}
