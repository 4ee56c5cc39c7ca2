using System;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace SendKeyInput
{
    /// <summary>
    /// The fields add up to 2 + 2 + 4 × 5 = 24 bytes with no packing gaps.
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
    /// InputType is at 0 and the keyboard block at 4; Pack = 1 leaves no gaps, so the size is 4 +
    /// 24 = 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    struct SEND_INPUT_FOR_32_BIT
    {
        [FieldOffset(0)]
        public UInt32 InputType;
        [FieldOffset(4)]
        public KEYBOARD_INPUT_FOR_32_BIT KeyboardInputStruct;
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    struct KEYBOARD_INPUT_FOR_64_BIT
    {
        [FieldOffset(0)]
        public UInt16 VirtualKeyCode;
        [FieldOffset(2)]
        public UInt16 ScanCode;
        [FieldOffset(4)]
        public UInt32 Flags;
        [FieldOffset(12)]
        public UInt32 Time;
        [FieldOffset(20)]
        public UInt32 Padding1;
        [FieldOffset(28)]
        public UInt32 Padding2;
    }

    /// <summary>
    /// Unlike the 32-bit layout, the keyboard block starts at offset 8, not 4.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    struct SEND_INPUT_FOR_64_BIT
    {
        [FieldOffset(0)]
        public UInt32 InputType;
        [FieldOffset(8)]
        public KEYBOARD_INPUT_FOR_64_BIT KeyboardInputStruct;
    }
}
