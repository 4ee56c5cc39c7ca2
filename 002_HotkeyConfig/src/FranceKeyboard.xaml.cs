using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Hotkey_Config.Data;

namespace Hotkey_Config
{
    /// <summary>
    /// Interaction logic for FranceKeyboard.xaml
    /// </summary>
    public partial class FranceKeyboard : UserControl
    {

        /// <summary>
        /// Tag on a KeyButton marks it as coloured for an assignment (true) or free (null); the
        /// hover handlers only touch free keys.
        /// </summary>
        private Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        private Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;
        /// <summary>
        /// Starts with an empty Hotkey so the hover handlers have a Type to read before any
        /// DataContext arrives.
        /// </summary>
        private Hotkey m_Hotkey = new Hotkey();
        /// <summary>
        /// Combined flag-and-value code of the key marked for the edited hotkey, kept so it can be
        /// unmarked when another key is chosen.
        /// </summary>
        private uint m_UI_CurrentHotkeyKeyInfo;
        private Setting m_Setting;

        /////////////////////////////////////////
        //          Brushes Setting            //
        /////////////////////////////////////////
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// Assigned keys get the same brush for background and text.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 73, 112, 1));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);

        /// <summary>
        /// Builds the key map and hover handlers; the Setting resource must already exist on the
        /// main window, and the main window must be a MainWindow, or the lookup or cast throws.
        /// </summary>
        public FranceKeyboard(bool changeLocationFnAndWinKey=false)
        {
            this.InitializeComponent();
            // Swaps Fn and Right_Win in the bottom row; both are removed first, so indices 1 and 6
            // are counted on the shortened row. Result: Left_Ctrl, Right_Win, Left_Alt, Space,
            // Menu, Right_Alt, Fn, Right_Ctrl, then the arrows.
            if (changeLocationFnAndWinKey)
            {
                row_6.Children.Remove(Fn);
                row_6.Children.Remove(Right_Win);
                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(6, Fn);
            }

            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");
            // Each value packs a flag in the high byte and a key value in the low byte. Arrow_Up
            // 0x0126 is flag 1, value 0x26; ESC 0x001b is flag 0, value 0x1b. Fn has no entry, so
            // it gets no hover handlers and is never recoloured.
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>() 
            {
                { ESC       , 0x001b },
                { F1        , 0x0070 },
                { F2        , 0x0071 },
                { F3        , 0x0072 },
                { F4        , 0x0073 },
                { F5        , 0x0074 },
                { F6        , 0x0075 },
                { F7        , 0x0076 },
                { F8        , 0x0077 },
                { F9        , 0x0078 },
                { F10       , 0x0079 },
                { F11       , 0x007a },
                { F12       , 0x007b },
                { PrtLck    , 0x002c },
                { ScrLck    , 0x0091 },
                { Pause     , 0x0013 },
                { Tilde     , 0x00de },
                { _1        , 0x0031 },
                { _2        , 0x0032 },
                { _3        , 0x0033 },
                { _4        , 0x0034 },
                { _5        , 0x0035 },
                { _6        , 0x0036 },
                { _7        , 0x0037 },
                { _8        , 0x0038 },
                { _9        , 0x0039 },
                { _0        , 0x0030 },
                { Minus     , 0x00db },
                { Plus      , 0x00bb },
                { Backspace , 0x0008 },
                { Tab       , 0x0009 },
                { Q         , 0x0051 },
                { W         , 0x0057 },
                { E         , 0x0045 },
                { R         , 0x0052 },
                { T         , 0x0054 },
                { Y         , 0x0059 },
                { U         , 0x0055 },
                { I         , 0x0049 },
                { O         , 0x004f },
                { P         , 0x0050 },
                { Open_Bracket        , 0x00dd },
                { Close_Bracket        , 0x00ba },
                { Back_Slash        , 0x00dc },
                { CapsLck   , 0x0014 },
                { A         , 0x0041 },
                { S         , 0x0053 },
                { D         , 0x0044 },
                { F         , 0x0046 },
                { G         , 0x0047 },
                { H         , 0x0048 },
                { J         , 0x004a },
                { K         , 0x004b },
                { L         , 0x004c },
                { Semicolon       , 0x00bc },
                { Apostrophe       , 0x00c0 },
                { Enter     , 0x000d },
                { Left_Shift, 0x00a0 },
                { Z         , 0x005a },
                { X         , 0x0058 },
                { C         , 0x0043 },
                { V         , 0x0056 },
                { B         , 0x0042 },
                { N         , 0x004e },
                { M         , 0x004d },
                { LT         , 0x00be },
                { GT         , 0x00bf },
                { Question_Mark, 0x00df},
                { Right_Shift, 0x00a1},
                { Left_Ctrl, 0x00a2},
                { Left_Alt, 0x00a4 },
                { Space, 0x0020 },
                { Right_Alt, 0x00a5 },
                { Right_Win, 0x005b  },
                { Menu     , 0x00e2  },
                { Right_Ctrl, 0x00a3},
                { Arrow_Up, 0x0126},
                { Arrow_Left, 0x0125},  //125
                { Arrow_Down, 0x0128},  //128
                { Arrow_Right, 0x0127 },  //127
                { Insert, 0x012d},
                { PageUp, 0x0121 },  //121
                { Delete, 0x012e },
                { PageDown, 0x0122},  //122
                { NumLck, 0x0090 }, //0x0090
                { Numpad_Divid, 0x006f }, //0x006f
                { Numpad_Multiply, 0x006a }, //0x006a
                { Numpad_Minus, 0x006d }, //0x006d
                { Numpad_Plus, 0x006b }, //0x006b
                { Numpad_Enter, 0x010d }, //0x010d
                { Numpad_0, 0x0060}, //60
                { Numpad_Dot, 0x006e}, //6e
                { Numpad_1, 0x0061}, //61
                { Numpad_2, 0x0062}, //62
                { Numpad_3, 0x0063}, //63
                { Numpad_4, 0x0064}, //64
                { Numpad_5, 0x0065}, //65
                { Numpad_6, 0x0066}, //66
                { Numpad_7, 0x0067}, //67
                { Numpad_8, 0x0068}, //68
                { Numpad_9, 0x0069}, //69
            };


            // Dictionary.Add throws on a duplicate key, so no two buttons in the table may share a
            // code.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();
            foreach (KeyValuePair<KeyButton, uint> pair in m_MapKbLayoutToKeyInfo)
            {
                m_MapKeyInfoToKbLayout.Add(pair.Value, pair.Key);
                var kbLayoutKey = ((KeyButton)pair.Key); 
                kbLayoutKey.MouseEnter += new System.Windows.Input.MouseEventHandler(kb_MouseEnter);
                kbLayoutKey.MouseLeave += new System.Windows.Input.MouseEventHandler(kb_MouseLeave);
                kbLayoutKey.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;

            }
        }

        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            var kbLayoutKey = sender as KeyButton;
            // Keys with a Tag keep their assignment colour; only a hover preview is undone here.
            if (kbLayoutKey.Tag == null)
            {
                kbLayoutKey.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }
        }


        /// <summary>
        /// Previews on a free key the colour the key would get under the edited hotkey's type.
        /// </summary>
        private void kb_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var kbLayoutKey = sender as KeyButton;
            
            if (kbLayoutKey.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        kbLayoutKey.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;
                    case(Hotkey.HotkeyType.Message) :
                        kbLayoutKey.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;
                    case(Hotkey.HotkeyType.Disabled) :
                        kbLayoutKey.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;
                    case(Hotkey.HotkeyType.Launcher) :
                        kbLayoutKey.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                    default: break;
                }
            }
        }

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears every mark first so colours from the previous hotkey or profile don't remain.
            UI_Reset_Color();

            // The cast throws if DataContext is set to anything other than a Hotkey; null skips
            // the recolouring and leaves m_Hotkey unchanged.
            if ((Hotkey)DataContext != null)
            {
                m_Hotkey = (Hotkey)DataContext;
                // Colours every hotkey of the selected profile, not just the edited one, so keys
                // taken elsewhere show as used.
                foreach (Hotkey hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    if ((hotkey.Type != Hotkey.HotkeyType.Disabled))
                    {
                        // Codes with no button on this layout are skipped; UI_ChangeKbLayoutColor
                        // would throw on them.
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hotkey.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(hotkey.HotkeyKeyCode.GetFlagAndValue(), hotkey.Type);
                        }
                    }
                    else
                    {
                        // A Disabled hotkey has no single key; each of its disabled key codes is
                        // marked instead.
                        foreach (int keyinfo in hotkey.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                            {
                                UI_ChangeKbLayoutColor((uint)keyinfo, Hotkey.HotkeyType.Disabled);
                            } 
                        }
                    }

                }

                m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
            }

        }

        /// <summary>
        /// Puts every mapped key back to the unassigned look and frees it for hover preview.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (KeyValuePair<uint,KeyButton> MapItem in m_MapKeyInfoToKbLayout)
            {
                MapItem.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                MapItem.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                MapItem.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                MapItem.Value.Tag = null;
            }
        }
        /// <summary>
        /// Unmarks the old key before marking the new one, so clicking the same key again leaves it
        /// marked.
        /// </summary>
        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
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
        /// The code must be in the map or the indexer throws; callers check with ContainsKey first.
        /// Tag is set first and the default branch clears it again.
        /// </summary>
        private void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true;
            switch (hotkeyType)
            {
                case Hotkey.HotkeyType.Macro:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MACRO__;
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
        /// Returns 1 for exactly the buttons whose codes carry 0x01 in the high byte of the table.
        /// </summary>
        private int DetFlagFromKbLayout(KeyButton input)
        {
            if (input == this.Numpad_Enter || input == this.Insert || input == this.Delete || input == this.PageUp || input == this.PageDown || input == this.Arrow_Up || input == this.Arrow_Down || input == this.Arrow_Left || input == this.Arrow_Right)
            {
                return (1);
            }
            else
            {
                return (0);
            }

        }

        private bool ExistInHotkey(uint KeyInfo)
        {
            // An empty profile list returns before SelectedProfileIndex is used.
            if(m_Setting.Profiles.Count ==0)
            {
                return false;
            }
            else if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                return false;
            }
            else
            {
                
                return true;
            }
        }

        private bool ExistInDisabledKey(uint KeyInfo)
        {
            // Every Disabled hotkey in the profile is checked.
            foreach(Hotkey hotkeyItem in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (hotkeyItem.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (hotkeyItem.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo)) return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Click rules: a free key is assigned or toggled, a key of the current hotkey is cleared,
        /// and a key of another hotkey is left alone.
        /// </summary>
        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            uint currentKey = m_MapKbLayoutToKeyInfo[(KeyButton)sender];

            if (ExistInHotkey(currentKey) == false)
            {
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    // Disabled keys are stored as int, hence the casts.
                    if(m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)currentKey))
                    {
                        //e.g.: Close_bracket existed in _DisabledKeyInfo, we cancel it
                        m_MapKeyInfoToKbLayout[currentKey].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[currentKey].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[currentKey].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[currentKey].Tag = null;
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)currentKey);
                    }
                    else if(m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                    {

                        //e.g.: Close_bracket did not exist in _DisabledKeyInfo and disabled keys number is less than 4, we add it to _DisabledKeyInfo
                        m_MapKeyInfoToKbLayout[currentKey].RectBackground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[currentKey].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[currentKey].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                        m_MapKeyInfoToKbLayout[currentKey].Tag = true;
                        m_Hotkey.DisabledKey.AddDisabledKey((int)currentKey);
                    }

                }
                else
                { 
                    // A key already disabled can't be taken by a macro, message or launcher
                    // hotkey.
                    bool existDisabledKey = ExistInDisabledKey(currentKey);
                    if (!existDisabledKey)
                    {
                        //e.g.: Close_bracket Did not existed in two places: existInHotkey or DisabledKeyInfo, we set this key for current hotkey
                        UI_ChangeToNewHotkey(currentKey, m_Hotkey.Type);
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)currentKey >> 8;
                        m_Hotkey.HotkeyKeyCode.KeyValue = currentKey & 0X00FF;
                    }
                }
                
            }
            else if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(currentKey) == m_Setting.SelectedHotkeyIndex)
            {
                // the key that user clicked existed current hotkey, then we need to cancel it
                m_MapKeyInfoToKbLayout[currentKey].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[currentKey].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[currentKey].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[currentKey].Tag = null;
                m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                m_Hotkey.HotkeyKeyCode.KeyValue = 0;
            }
            // Saves after every click, including clicks that changed nothing.
            m_Setting.Save();
        }


        /// <summary>
        /// tbox_type is bound to Type, so this fires when the hotkey's type changes and recolours
        /// its key to match.
        /// </summary>
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
            
        }


        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
            // The text "CLEAR" empties the disabled key list; any other text does nothing.
            if( ((TextBox)sender).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach((keyinfo) =>
                {
                    if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        //e.g.: Close_bracket existed in _DisabledKeyInfo, we cancel it
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }
                }
                );
                // The list is emptied only after the loop, so the loop still sees and uncolours
                // every entry.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }

        }


    }
}
