/*
 * Shows an 87-key keyboard as a WPF user control, where clicking keys assigns a key to the bound
 * hotkey or toggles its disabled keys. The constructor builds a two-way map between key buttons
 * and numeric key infos and hooks hover and click handlers onto every mapped button. When the
 * DataContext changes, the control takes the new hotkey, clears all keys and paints every hotkey
 * of the selected profile in its type's colour. Clicks check the profile in the shared settings,
 * update both the button's look and the hotkey data, then save the settings. A button's Tag marks
 * it as coloured by an assignment so hover does not overwrite it, and m_UI_CurrentHotkeyKeyInfo
 * remembers which key shows the bound hotkey so moving it can clear the old key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Hotkey_Config
{
    /// <summary>
    /// Interaction logic for Keyboard_87key.xaml
    /// </summary>
    public partial class Keyboard_87key : UserControl
    {
        /// <summary>
        /// The hotkey being edited. It starts as a fresh object and is replaced by the DataContext
        /// once one is set, and its Type decides the hover colour and what a click does.
        /// </summary>
        Data.Hotkey m_Hotkey = new Data.Hotkey();
        /// <summary>
        /// Shared settings object holding the profiles, the selected profile and hotkey indexes,
        /// and Save. It is set once in the constructor.
        /// </summary>
        Data.Setting m_Setting;
        /// <summary>
        /// Maps each button to its key info. Key infos above 255 carry a flag in the bits above the
        /// low byte, as the click handler splits them.
        /// </summary>
        Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        /// <summary>
        /// Reverse of the map above, built in the constructor. Every lookup by key info goes
        /// through it, so a key info outside it has no button.
        /// </summary>
        Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;
        
        /// <summary>
        /// Key info of the button currently painted for the bound hotkey, so that choosing a new
        /// key can first reset the old one.
        /// </summary>
        uint m_UI_CurrentHotkeyKeyInfo;
        /// <summary>
        /// Transparent brush for unassigned keys. The other brushes below are used both as key
        /// background and as label colour for one hotkey type, and white is the normal label
        /// colour.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(0xff, 0x6b, 0xba, 0xa6));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(0xff, 0x90, 0x1b, 0x6e));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(0xff, 0xe5, 0x00, 0x12));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(0xff, 0xf2, 0x96, 0x00));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);

        public Keyboard_87key()
        {
            InitializeComponent();

            //find main profiles
            m_Setting = (Data.Setting)((Hotkey_Config.MainWindow)System.Windows.Application.Current.MainWindow).FindResource("HotkeySettings");

            // Init Keyboard Map
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>()
            {
                {ESC, 27},
                {F1, 112},
                {F2, 113},
                {F3, 114},
                {F4, 115},
                {F5, 116},
                {F6, 117},
                {F7, 118},
                {F8, 119},
                {F9, 120},
                {F10, 121},
                {F11, 122},
                {F12, 123},
                {PrtLck, 44},
                {ScrLck, 145},
                {Pause, 19},
                {Tilde, 192},
                {_1, 49},
                {_2, 50},
                {_3, 51},
                {_4, 52},
                {_5, 53},
                {_6, 54},
                {_7, 55},
                {_8, 56},
                {_9, 57},
                {_0, 48},
                {Minus, 189},
                {Plus, 187},
                {Backspace, 8},
                {Tab, 9},
                {Q, 81},
                {W, 87},
                {E, 69},
                {R, 82},
                {T, 84},
                {Y, 89},
                {U, 85},
                {I, 73},
                {O, 79},
                {P, 80},
                {Open_Bracket, 219},
                {Close_Bracket, 221},
                {Back_Slash, 220},
                {CapsLck, 20},
                {A, 65},
                {S, 83},
                {D, 68},
                {F, 70},
                {G, 71},
                {H, 72},
                {J, 74},
                {K, 75},
                {L, 76},
                {Semicolon, 186},
                {Apostrophe, 222},
                {Enter, 13},
                {Left_Shift, 160},
                {Z, 90},
                {X, 88},
                {C, 67},
                {V, 86},
                {B, 66},
                {N, 78},
                {M, 77},
                {LT, 188},
                {GT, 190},
                {Question_Mark, 191},
                {Right_Shift, 161},
                {Left_Ctrl, 162},
                {Left_Win, 91},
                {Left_Alt, 164},
                {Space, 32},
                {Right_Alt, 165},
                {Right_Win, 92},
                {Menu, 93},
                {Right_Ctrl, 163},
                {Arrow_Up, 294},
                {Arrow_Left, 293},
                {Arrow_Down, 296},
                {Arrow_Right, 295},
                {Insert, 301},
                {PageUp, 289},
                {Delete, 302},
                {PageDown, 290},
                {NumLck, 144},
                {Numpad_Divid, 111},
                {Numpad_Multiply, 106},
                {Numpad_Minus, 109},
                {Numpad_Plus, 107},
                {Numpad_Enter, 269},
                {Numpad_0, 96},
                {Numpad_Dot, 110},
                {Numpad_1, 97},
                {Numpad_2, 98},
                {Numpad_3, 99},
                {Numpad_4, 100},
                {Numpad_5, 101},
                {Numpad_6, 102},
                {Numpad_7, 103},
                {Numpad_8, 104},
                {Numpad_9, 105},
            };

            // Built from the forward map, so Add throws if two buttons share a key info. Every
            // value in the table above must stay unique.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();

            foreach (var subkey in m_MapKbLayoutToKeyInfo)
            {
                m_MapKeyInfoToKbLayout.Add(subkey.Value, subkey.Key);

                // Only mapped buttons get these handlers, so the click handler can index the
                // forward map with its sender without a check.
                subkey.Key.MouseEnter += new MouseEventHandler(kb_MouseEnter);
                subkey.Key.MouseLeave += new MouseEventHandler(kb_MouseLeave);
                subkey.Key.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Restores the transparent background after a hover preview, but only on untagged keys, so
        /// assigned keys keep their colour.
        /// </summary>
        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton kb = sender as KeyButton;

            if (kb.Tag == null)
            {
                kb.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }
        }

        /// <summary>
        /// Previews the current hotkey's type colour on an untagged key. Types outside the four
        /// listed leave the background unchanged.
        /// </summary>
        private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton kb = sender as KeyButton;

            if (kb.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Data.Hotkey.HotkeyType.Macro:
                        kb.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;
                    case Data.Hotkey.HotkeyType.Message:
                        kb.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;
                    case Data.Hotkey.HotkeyType.Disabled:
                        kb.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;
                    case Data.Hotkey.HotkeyType.Launcher:
                        kb.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                    default:
                        break;
                }
            }
        }

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Resetting first drops the colours and tags of the previous hotkey or profile, so
            // only the selected profile's assignments remain visible.
            UI_Reset_Color();
            
            // A DataContext that is not a Hotkey makes this cast throw. A null one leaves m_Hotkey
            // and all keys in their reset state.
            if((Data.Hotkey)DataContext != null)
            {
                m_Hotkey = (Data.Hotkey)DataContext;

                //draw keyboard
                foreach (Data.Hotkey hotkeyInProfile in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    // A non-Disabled hotkey colours its own key, while a Disabled hotkey colours each
                    // of its disabled keys. Keys outside the map are skipped. SelectedProfileIndex
                    // must be a valid index into Profiles.
                    if (hotkeyInProfile.Type != Data.Hotkey.HotkeyType.Disabled)
                    {
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hotkeyInProfile.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(hotkeyInProfile.HotkeyKeyCode.GetFlagAndValue(), hotkeyInProfile.Type);
                        }
                    }
                    else //disable type
                    {
                        foreach (int disabletKeyInfo in hotkeyInProfile.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)disabletKeyInfo))
                            {
                                UI_ChangeKbLayoutColor((uint)disabletKeyInfo, Data.Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }

                // Records the bound hotkey's key even when it is not in the map, for example when
                // the hotkey has no key yet. UI_ChangeToNewHotkey then skips resetting it.
                m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
            }
        }

        /// <summary>
        /// Returns every mapped key to the unassigned look and removes its Tag, so hover previews
        /// work on all keys again.
        /// </summary>
        public void UI_Reset_Color()
        {
            //clear all color
            foreach (var subMapPair in m_MapKeyInfoToKbLayout)
            {

                subMapPair.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                subMapPair.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                subMapPair.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                subMapPair.Value.Tag = null;
            }
        }

        /// <summary>
        /// Moves the bound hotkey's highlight: the previously recorded key is reset if it has a
        /// button, then the new key is painted and recorded. newHotkeyInfo must be in the map,
        /// since UI_ChangeKbLayoutColor indexes it without a check.
        /// </summary>
        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey_Config.Data.Hotkey.HotkeyType hotkeyType)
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
        /// Paints one key in the colour and button style of a hotkey type. The key info must be in
        /// the map, and every caller checks this first, because the indexer throws otherwise.
        /// </summary>
        private void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Data.Hotkey.HotkeyType hotkeyType)
        {
            // Tag true marks a key as coloured by an assignment, so hover and mouse leave do not
            // touch it. The default branch drops the mark again.
            m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true;

            switch (hotkeyType)
            {
                case Hotkey_Config.Data.Hotkey.HotkeyType.Macro:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MACRO__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_MACRO__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.macro;
                    break;
                case Hotkey_Config.Data.Hotkey.HotkeyType.Message:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MESSAGE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_MESSAGE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.message;
                    break;
                case Hotkey_Config.Data.Hotkey.HotkeyType.Disabled:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                    break;
                case Hotkey_Config.Data.Hotkey.HotkeyType.Launcher:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_LAUNCHER__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_LAUNCHER__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.launcher;
                    break;
                // Any type other than the four listed resets the key to the unassigned look and
                // clears the Tag set above.
                default:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;
                    break;
            }
        }

        /// <summary>
        /// Returns 1 for exactly the nine buttons whose key info in the map is above 255, such as
        /// Insert at 301 or Arrow_Up at 294, and 0 for all others.
        /// </summary>
        private int DetFlagFromKbLayout(KeyButton input)
        {
            if(input == Numpad_Enter ||
               input == Insert ||
               input == Delete ||
               input == PageUp||
               input == PageDown||
               input == Arrow_Up||
               input == Arrow_Down||
               input == Arrow_Left||
               input == Arrow_Right)
                return 1;
            else
                return 0;

        }


        /// <summary>
        /// Asks the selected profile whether any hotkey already uses this key info. A result of 0
        /// from Exist counts as absent, and any other result as present.
        /// </summary>
        private bool ExistInHotkey(uint KeyInfo)
        {
             

            //exist in hotkeyprofile
            if (m_Setting.Profiles.Count == 0) return false; //no profile

            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                //not exist
                return false;
            }

            return true;
        }


        private bool ExistInDisabledKey(uint KeyInfo)
        {
            // The disabled keys of every hotkey of type Disabled are checked.
            foreach (Data.Hotkey hkInProfile in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if(hkInProfile.Type == Data.Hotkey.HotkeyType.Disabled)
                {
                    if(hkInProfile.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                    {
                        return true;
                       
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// If the KeyInfo does not belong to an existing hotkey of the profile:
        ///     If the type of hotkey is key, the KeyInfo is toggled as a disabled key:
        ///         an existing disabled key is set back to the default color and removed,
        ///         otherwise it is highlighted and added, as long as fewer than 4 disabled keys exist.
        ///     Otherwise, unless the KeyInfo is a disabled key, it becomes the new key of the hotkey.
        /// If the KeyInfo belongs to the selected hotkey, the key is set back to the default color
        /// and the key code of the hotkey is cleared.
        /// The settings are saved afterwards.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
            // Maps the clicked button back to its key info. For example, the A button gives 65 and
            // Arrow_Up gives 294.
            uint KeyInfo = m_MapKbLayoutToKeyInfo[((KeyButton)sender)];
            
            if(!ExistInHotkey(KeyInfo))
            {
                // A Disabled hotkey has no key of its own. Clicking instead toggles the key in its
                // list of disabled keys.
                if (m_Hotkey.Type == Data.Hotkey.HotkeyType.Disabled)
                {
                    // A key already in this hotkey's disabled list is clicked off. It gets the
                    // unassigned look and its Tag is cleared so hover previews return.
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                    {
                        m_MapKeyInfoToKbLayout[KeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[KeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[KeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[KeyInfo].Tag = null;
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)KeyInfo);
                    }
                    else
                    {
                        // At most four disabled keys are kept. A fifth click leaves both the list
                        // and the key unchanged.
                        if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                        {
                            m_MapKeyInfoToKbLayout[KeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[KeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[KeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                            m_MapKeyInfoToKbLayout[KeyInfo].Tag = true;
                            m_Hotkey.DisabledKey.AddDisabledKey((int)KeyInfo);
                        }
                        
                    }
                    
                }
                else
                {
                    // A key that some Disabled hotkey of the profile has disabled cannot become a
                    // hotkey's key, so the click is ignored.
                    if (!ExistInDisabledKey(KeyInfo))
                    {
                        UI_ChangeToNewHotkey(KeyInfo, m_Hotkey.Type);
                        // Splits the key info into a flag and a value. For example, 294 gives a
                        // flag of 294 >> 8 = 1 and a value of 294 & 0xff = 38, while 65 gives flag
                        // 0 and value 65.
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)KeyInfo >> 8;
                        m_Hotkey.HotkeyKeyCode.KeyValue = KeyInfo & (uint)0xff;
                    }
                   
                }
            }
            else
            {
                // Only the selected hotkey can release its own key. Clicking a key owned by
                // another hotkey changes nothing.
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == m_Setting.SelectedHotkeyIndex)
                {
                    m_MapKeyInfoToKbLayout[KeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[KeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[KeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[KeyInfo].Tag = null;
                    // A flag and value of 0 leave the hotkey without a key. 0 has no button in the
                    // map.
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }
            }
            // Runs after every click, including clicks that changed nothing.
            m_Setting.Save();
        }

        /// <summary>
        /// Repaints the bound hotkey's key when the type text changes, so a changed type shows at
        /// once. Keys outside the map are ignored.
        /// </summary>
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {

            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(),m_Hotkey.Type);
            }

        }


        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Writes the current number of disabled keys to the console and changes nothing else.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Writes the number of disabled keys to the console before the text is checked.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
            // Only the exact text "CLEAR" resets the disabled keys. Key infos not in the map are
            // skipped.
            if(((TextBox)sender).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach(keyinfo =>
                {
                    if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo) )
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;

                    }
                });
                // Emptied only after the ForEach above has finished. Changing a List<T> during its
                // ForEach throws InvalidOperationException.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }

    }
}
