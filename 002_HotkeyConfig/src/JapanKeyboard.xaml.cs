/*
 * Draws a Japanese-layout keyboard whose keys show, by colour and style, which keys the selected
 * profile's hotkeys use, and lets a click assign, clear or toggle keys for the Hotkey bound as
 * DataContext. The constructor builds a two-way map between key buttons and packed key codes (low
 * byte the key value, the bits above it a flag) and hooks hover and click handlers to each mapped
 * button. On a DataContext change every key is reset and repainted from the profile in the shared
 * Setting resource. Clicks then edit the bound Hotkey and save the Setting. A button's Tag marks
 * it as painted, and hover effects skip tagged buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Hotkey_Config.Data;

namespace Hotkey_Config
{
    /// <summary>
    /// JapanKeyboard.xaml 的互動邏輯
    /// </summary>
    public partial class JapanKeyboard : UserControl
    {
        /// <summary>
        /// Dictionary以KeyButton為索引鍵，KeyInfo為值，
        /// 由於KeyButton的Tag屬性需要被用來記錄該按鍵是否為一個Hotkey或是別的東西，
        /// 所以需先以索引鍵找出對應值(即KeyInfo)儲存在每個按鍵個體中。
        /// </summary>
        private Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo = null;

        /// <summary>
        /// Dictionary以KeyInfo為索引鍵，KeyButton為值，
        /// 由於有宣告委派來處理按鍵，所以按下Hotkey的處理函式中，
        /// 可以使用sender=>KeyButton，先將sender轉換為KeyButton型態，
        /// 藉由KeyButton做為索引鍵取得KeyInfo對應值。
        /// </summary>
        private Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout = null;

        /// <summary>
        /// Packed code of the key currently painted for the bound hotkey; UI_ChangeToNewHotkey
        /// unpaints this key before painting a new one, so it must stay in step with what is on
        /// screen.
        /// </summary>
        private UInt32 m_UI_CurrentHotkeyKeyInfo;

        /// <summary>
        /// Shared settings taken from the main window's "HotkeySettings" resource; the selected
        /// profile and selected hotkey index are read from it on every repaint and click, and it is
        /// saved after each click.
        /// </summary>
        private Setting m_Setting;

        /// <summary>
        /// Data Binding有提供轉換器，但是將windows_key另外當成繫結欄位，
        /// 整體過於複雜，所以自行在繫結一個欄位來紀錄。
        /// </summary>
        private Hotkey m_Hotkey = new Hotkey();

        /// <summary>
        /// Brushes shared by hover feedback and painting, so a hovered free key previews the same
        /// colour it would get once assigned; the default brush is transparent and white is only
        /// used for key text.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(255, 73, 112, 1));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);

        public JapanKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            InitializeComponent();

            // Moves Right_Win and Fn by removing both and reinserting at indexes 1 and 8; the
            // indexes count children after both removals, so the insert order matters.
            if( isChangeWinAndFnKeyLocation )
            {
                row_6.Children.Remove(Right_Win);
                row_6.Children.Remove(Fn);

                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(8, Fn);
            }

            // 設定快捷鍵輸入，Tbox繫結更新
            m_Setting = (Setting)((MainWindow)System.Windows.Application.Current.MainWindow).FindResource("HotkeySettings");

            // Packed codes hold the key value in the low byte and a flag above it, so Arrow_Up's
            // 0x126 splits into flag 1 and key value 0x26. Each packed code must be unique because
            // the reverse map is keyed by it. Fn has no entry here, so it never gets hover or
            // click handlers.
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>()
            {
                { ESC,              0x1b },
                { F1,               0x70 },
                { F2,               0x71 },
                { F3,               0x72 },
                { F4,               0x73 },
                { F5,               0x74 },
                { F6,               0x75 },
                { F7,               0x76 },
                { F8,               0x77 },
                { F9,               0x78 },
                { F10,              0x79 },
                { F11,              0x7a },
                { F12,              0x7b },
                { PrtLck,           0x2c },
                { ScrLck,           0x91 },
                { Pause,            0x13 },

                { Half,             0xC0 },
                { _1,               0x31 },
                { _2,               0x32 },
                { _3,               0x33 },
                { _4,               0x34 },
                { _5,               0x35 },
                { _6,               0x36 },
                { _7,               0x37 },
                { _8,               0x38 },
                { _9,               0x39 },
                { _0,               0x30 },
                { Minus,            0xbd },
                { Plus,             0xbb },
                { Backspace,        0x08 },

                { Tab,              0x09 },
                { Q,                0x51 },
                { W,                0x57 },
                { E,                0x45 },
                { R,                0x52 },
                { T,                0x54 },
                { Y,                0x59 },
                { U,                0x55 },
                { I,                0x49 },
                { O,                0x4f },
                { P,                0x50 },
                { Open_Bracket,     0xdb },
                { Close_Bracket,    0xdd },
                { Back_Slash,       0xc1 },

                { CapsLck,          0x14 },
                { A,                0x41 },
                { S,                0x53 },
                { D,                0x44 },
                { F,                0x46 },
                { G,                0x47 },
                { H,                0x48 },
                { J,                0x4a },
                { K,                0x4b },
                { L,                0x4c },
                { Semicolon,        0xba },
                { Apostrophe,       0xde },
                { Enter,            0x0d },

                { Left_Shift,       0xa0 },
                { Z,                0x5a },
                { X,                0x58 },
                { C,                0x43 },
                { V,                0x56 },
                { B,                0x42 },
                { N,                0x4e },
                { M,                0x4d },
                { LT,               0xbc },
                { GT,               0xbe },
                { Question_Mark,    0xbf },
                { Right_Shift,      0xa1 },

                { Left_Ctrl,        0xa2 },
                { Left_Alt,         0xa4 },
                { Space,            0x20 },
                { Right_Alt,        0xa5 },
                { Right_Win,        0x5b },
                { Right_Ctrl,       0xa3 },

                { Arrow_Up,         0x126},
                { Arrow_Left,       0x125},
                { Arrow_Down,       0x128},
                { Arrow_Right,      0x127},

                { Insert,           0x12d},
                { PageUp,           0x121},
                { Delete,           0x12e},
                { PageDown,         0x122},

                { NumLck,           0x90 },
                { Numpad_Divid,     0x6f },
                { Numpad_Multiply,  0x6a },
                { Numpad_Minus,     0x6d },
                { Numpad_Plus,      0x6b },
                { Numpad_Enter,     0x10d},
                { Numpad_0,         0x60 },
                { Numpad_Dot,       0x6e },
                { Numpad_1,         0x61 },
                { Numpad_2,         0x62 },
                { Numpad_3,         0x63 },
                { Numpad_4,         0x64 },
                { Numpad_5,         0x65 },
                { Numpad_6,         0x66 },
                { Numpad_7,         0x67 },
                { Numpad_8,         0x68 },
                { Numpad_9,         0x69 },

                { Oem6,             0xdc }
            };

            // Reverse map used to find the button for a code stored in a Hotkey when painting or
            // clearing keys.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();

            foreach (var KeyButton in m_MapKbLayoutToKeyInfo)
            {
                try
                {
                    // Add runs before the handlers are attached, so a duplicate code throws here,
                    // the message box shows it, and that button is left without handlers.
                    m_MapKeyInfoToKbLayout.Add(KeyButton.Value, KeyButton.Key);

                    KeyButton.Key.MouseEnter += kb_MouseEnter;
                    KeyButton.Key.MouseLeave += kb_MouseLeave;
                    KeyButton.Key.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;

                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message);
                }
            }
        }

        /// <summary>
        /// Restores the plain look after hovering, but only on untagged buttons so keys painted as
        /// assigned keep their colour.
        /// </summary>
        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton HoverKeyButton = sender as KeyButton;

            if (HoverKeyButton.Tag == null)
            {
                HoverKeyButton.RectBackground = __COLOR_BRUSH_DEFAULT__;
                HoverKeyButton.EnterStatic = "Normal";
            }
        }

        /// <summary>
        /// Previews the bound hotkey's type colour and visual state on a free key; a type outside
        /// the four listed cases leaves the key unchanged.
        /// </summary>
        private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton HoverKeyButton = sender as KeyButton;
            if (HoverKeyButton.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        HoverKeyButton.RectBackground = __COLOR_BRUSH_MACRO__;
                        HoverKeyButton.EnterStatic = "Macro";
                        break;
                    case Hotkey.HotkeyType.Message:
                        HoverKeyButton.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        HoverKeyButton.EnterStatic = "Message";
                        break;
                    case Hotkey.HotkeyType.Disabled:
                       HoverKeyButton.RectBackground = __COLOR_BRUSH_DISABLED__;
                        HoverKeyButton.EnterStatic = "Disabled";
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        HoverKeyButton.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        HoverKeyButton.EnterStatic = "Launcher";
                        break;
                }
            }
        }


        /// <summary>
        /// Empty handler; layout setup happens in the constructor and DataContext handler.
        /// </summary>
        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 蜜汁繫結方式：
        /// 繫結是繫結在D結構中(D.HotkeyKeyCode.KeyFlag,D.HotkeyKeyCode.KeyValue)，
        /// 而D.DataContext為一個結構。
        /// </summary>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears all paint first so keys of a previously bound hotkey or profile do not stay
            // coloured.
            UI_Reset_Color();

            if (this.DataContext != null)
            {
                // A null DataContext skips this block, so m_Hotkey and m_UI_CurrentHotkeyKeyInfo
                // keep their previous values while the keys stay reset.
                m_Hotkey = (Hotkey)this.DataContext;

                // Paints every hotkey in the selected profile, not just the bound one: a Disabled
                // hotkey paints each key in its disabled list, any other type paints its single
                // packed key code. Codes with no matching button are skipped because
                // UI_ChangeKbLayoutColor indexes the map without checking.
                foreach (Hotkey D in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys )
                {
                    if (D.Type == Hotkey.HotkeyType.Disabled)
                    {
                        foreach (int DisabledKeyInfo in D.DisabledKey.DisabledKeyInfo )
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)DisabledKeyInfo))
                            {
                                UI_ChangeKbLayoutColor((uint)DisabledKeyInfo, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                    else
                    {
                        if (m_MapKeyInfoToKbLayout.ContainsKey(D.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(D.HotkeyKeyCode.GetFlagAndValue(), D.Type);  
                        }
                    }
                }

                // Recorded last so the next click on another key knows which key of the bound
                // hotkey to unpaint.
                m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
            }
        }

        /// <summary>
        /// Sets every mapped button back to transparent background, white text, normal style and
        /// null Tag, making all keys free for hover again.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (var KbItem in m_MapKeyInfoToKbLayout)
            {
                KbItem.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                KbItem.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                KbItem.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                KbItem.Value.Tag = null;
            }
        }

        /// <summary>
        /// Unpaints the previously recorded key first, then paints the new one, so clicking the
        /// same key again ends painted rather than cleared; the tracker is updated last.
        /// </summary>
        private void UI_ChangeToNewHotkey(UInt32 newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_UI_CurrentHotkeyKeyInfo))
            {
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].Tag = null;
            }

            UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }

        /// <summary>
        /// Precondition: the code must be in the map, as the indexer throws otherwise. Tag is set
        /// to true up front, and only the default branch sets it back to null, so a type not listed
        /// here leaves the key looking and behaving as free.
        /// </summary>
        private void UI_ChangeKbLayoutColor(UInt32 newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true;

            Hotkey.HotkeyType e = hotkeyType;
            switch (e)
            {
                case Hotkey.HotkeyType.Macro:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MACRO__;
                    // Text gets the same brush as the background for assigned types; the button
                    // style chosen alongside decides how that pair is shown.
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_MACRO__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.macro;
                    break;
                case Hotkey.HotkeyType.Message:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MESSAGE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_MESSAGE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.message;
                    break;
                case Hotkey.HotkeyType.Disabled:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                    break;
                case Hotkey.HotkeyType.Launcher:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_LAUNCHER__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_LAUNCHER__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.launcher;
                    break;
                default:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;
                    break;
            }
        }

        /// <summary>
        /// Returns 1 for the nine keys whose packed codes carry 0x100 and 0 for the rest; for
        /// Insert that gives 1 &lt;&lt; 8 | 0x2d = 0x12d, its map value.
        /// </summary>
        private Int32 DetFlagFromKbLayout(KeyButton input)
        {
            if( input == Numpad_Enter ||
                input == Insert ||
                input == Delete ||
                input == PageUp ||
                input == PageDown ||
                input == Arrow_Up ||
                input == Arrow_Down ||
                input == Arrow_Left||
                input == Arrow_Right)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The profile's Exist result of 0 counts as not used; any other result counts as used.
        /// With no profiles it returns false before the selected index is read.
        /// </summary>
        private Boolean ExistInHotkey(UInt32 KeyInfo)
        {
            if (m_Setting.Profiles.Count == 0)
            {
                return false;
            }
            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks only the disabled lists, which store packed codes as int, so the cast keeps the
        /// same value for the codes in the map.
        /// </summary>
        private Boolean ExistInDisabledKey(UInt32 KeyInfo)
        {
            // Every hotkey of type Disabled is consulted.
            foreach (Hotkey Hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys )
            {
                if (Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                        return true;
                }
            }
            return false;
        }

        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Sender is always a mapped button, since the click handler is attached only to
            // buttons that are in the map.
            uint group_key = m_MapKbLayoutToKeyInfo[(KeyButton)sender];
            uint key_value = group_key & 0xff;
            // Splits the code, for example Numpad_Enter 0x10d gives key value 0x0d and flag 1;
            // recombining with flag_value << 8 | key_value gives back 0x10d, so the lookups below
            // use the same code.
            uint flag_value = group_key >> 8;

            // First branch handles keys no hotkey in the profile uses; a key used by the selected
            // hotkey is cleared in the else-if, and a key used by another hotkey falls through
            // unchanged except for the save.
            if (!ExistInHotkey(group_key))
            {
                // For a Disabled hotkey a click toggles the key in its disabled list: present
                // means unpaint and remove, absent means paint and add.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)(flag_value << 8 | key_value)))
                    {
                        // 重設顏色
                        m_MapKeyInfoToKbLayout[flag_value << 8 | key_value].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[flag_value << 8 | key_value].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[flag_value << 8 | key_value].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[flag_value << 8 | key_value].Tag = null;

                        // 移除按鍵
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)(flag_value << 8 | key_value));
                    }
                    else
                    {
                        // Caps the list at four keys; a fifth click on a new key does nothing and
                        // the key stays unpainted.
                        if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                        {
                            // 更改顏色
                            m_MapKeyInfoToKbLayout[flag_value << 8 | key_value].RectBackground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[flag_value << 8 | key_value].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[flag_value << 8 | key_value].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                            m_MapKeyInfoToKbLayout[flag_value << 8 | key_value].Tag = true;

                            // 加入按鍵
                            m_Hotkey.DisabledKey.AddDisabledKey((int)(flag_value << 8 | key_value));
                        }
                    }
                }

                else
                {
                    // Other types move their single key here, unless the key already sits in some
                    // Disabled hotkey's list, in which case the click changes nothing.
                    if (!ExistInDisabledKey(group_key))
                    {
                        UI_ChangeToNewHotkey(group_key, m_Hotkey.Type);

                        // Writes the split code into the bound Hotkey, so bindings on KeyFlag and
                        // KeyValue see the new key after the buttons are repainted.
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (Int32)(((UInt32)group_key >> 8));
                        m_Hotkey.HotkeyKeyCode.KeyValue = ((UInt32)group_key & 0xff);
                    }
                }
            }
            else if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(group_key) == (uint)m_Setting.SelectedHotkeyIndex)
            {
                m_MapKeyInfoToKbLayout[group_key].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[group_key].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[group_key].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[group_key].Tag = null;

                m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                m_Hotkey.HotkeyKeyCode.KeyValue = 0;
            }

            // Save runs on every click, including clicks that changed nothing.
            m_Setting.Save();
        }

        /// <summary>
        /// 這個tbox的textbox購xml是隱藏的，有需求可以改Visibility為Visible試試看
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }

        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Writes the current disabled key count to the console when this box's DataContext
            // changes; nothing else happens here.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);

            // Only the exact, case-sensitive text "CLEAR" triggers clearing; any other text only
            // logs the count.
            if ( ((TextBox)sender).Text.Equals("CLEAR") )
            {
                // Each disabled key that has a button is reset to the free look; the list is
                // cleared only after this loop, so the loop never changes the list it walks.
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach( (keyinfo) =>
                {
                    if( m_MapKeyInfoToKbLayout.ContainsKey((UInt32)keyinfo) )
                    {
                        m_MapKeyInfoToKbLayout[(UInt32)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(UInt32)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(UInt32)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(UInt32)keyinfo].Tag = null;
                    }

                });

                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }
    }
}
