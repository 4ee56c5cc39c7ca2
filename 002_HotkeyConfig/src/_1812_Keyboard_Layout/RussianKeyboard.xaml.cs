/*
 * Shows an on-screen keyboard whose buttons are coloured by the hotkeys of the selected profile,
 * and lets clicks assign, clear or disable keys on the hotkey bound as DataContext. A fixed table
 * links each KeyButton to a numeric key info. A reverse table built from it turns stored key infos
 * back into buttons for painting. When the DataContext changes, every button is reset and then
 * repainted from all hotkeys in the profile. A click then edits either the bound hotkey's key code
 * or its disabled-key list and saves the settings, while a button's Tag marks it as painted so
 * hover previews leave it alone.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Hotkey_Config.Data;
using System;
using System.Linq;
namespace Hotkey_Config._1812_Keyboard_Layout
{
    public partial class RussianKeyboard : UserControl
    {
        /// <summary>
        /// The hotkey being edited. It is replaced by the DataContext once one is set, so this
        /// default instance only serves handlers that run before that.
        /// </summary>
        Hotkey m_Hotkey = new Hotkey();
        /// <summary>
        /// Forward table from button to key info. The click handler unpacks each key info into a
        /// flag from the bits above the low byte and a key value from the low byte.
        /// </summary>
        private Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        private Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;
        /// <summary>
        /// Key info of the button currently painted for m_Hotkey, kept so UI_ChangeToNewHotkey can
        /// unpaint it. Its starting value 0 has no button, so the first change skips the unpaint.
        /// </summary>
        private uint m_UI_CurrentHotkeyKeyInfo;
        private Setting m_Setting;
        /// <summary>
        /// Brushes per hotkey type. An assigned key gets the same brush on both its rectangle and
        /// its label, while an unassigned key uses this transparent default with white text.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 73, 112, 1));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(System.Windows.Media.Colors.White);

        public RussianKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            InitializeComponent();
            // Both buttons are removed first, so insert positions 1 and 6 are counted in the row
            // without them. Fn has no entry in the key table below, so it gets no handlers here.
            if (isChangeWinAndFnKeyLocation)
            {
                this.row_6.Children.Remove(Right_Win);
                this.row_6.Children.Remove(Fn);
                this.row_6.Children.Insert(1, Right_Win);
                this.row_6.Children.Insert(6, Fn);
            }
            // Requires the application's main window to be a MainWindow holding a Setting under
            // the HotkeySettings resource key; otherwise the cast or FindResource throws.
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>
            {
                {ESC         , 27  },
                {F1	         , 112 },
                {F2	         , 113 },
                {F3	         , 114 },
                {F4	         , 115 },
                {F5	         , 116 },
                {F6	         , 117 },
                {F7	         , 118 },
                {F8	         , 119 },
                {F9	         , 120 },
                {F10         , 121 },
                {F11         , 122 },
                {F12         , 123 },
                {PrtLck      , 44  },
                {ScrLck      , 145 },
                {Pause       , 19  },
                {Tilde       , 192 },
                {_1	         , 49  },
                {_2	         , 50  },
                {_3	         , 51  },
                {_4	         , 52  },
                {_5	         , 53  },
                {_6	         , 54  },
                {_7	         , 55  },
                {_8	         , 56  },
                {_9	         , 57  },
                {_0	         , 48  },
                {Minus       , 189 },
                {Plus	     , 187 },
                {Backspace	 , 8   },
                {Tab         , 9   },
                {Q	         , 81  },
                {W	         , 87  },
                {E	         , 69  },
                {R	         , 82  },
                {T	         , 84  },
                {Y	         , 89  },
                {U	         , 85  },
                {I	         , 73  },
                {O	         , 79  },
                {P	         , 80  },
                {Open_Bracket       , 219 },
                {Close_Bracket        , 221 },
                {Back_Slash     , 220 },
                {CapsLck     , 20  },
                {A	         , 65  },
                {S	         , 83  },
                {D	         , 68  },
                {F	         , 70  },
                {G	         , 71  },
                {H	         , 72  },
                {J	         , 74  },
                {K	         , 75  },
                {L	         , 76  },
                {Semicolon   , 186 },
                {Apostrophe    , 222 },
                {Enter       , 13  },
                {Left_Shift, 160 },
                {Z	         , 90  },
                {X	         , 88  },
                {C	         , 67  },
                {V	         , 86  },
                {B	         , 66  },
                {N	         , 78  },
                {M	         , 77  },
                {LT      , 188 },
                {GT       , 190 },
                {Question_Mark       , 191 },
                {Right_Shift        , 161 },
                {Left_Ctrl         , 162 },
                {Left_Alt          , 164 },
                {Space       , 32  },
                {Right_Alt         , 165 },
                {Right_Win         , 91  },
                {Menu        , 226 },
                {Right_Ctrl        , 163 },
                {Arrow_Up          , 294 },
                {Arrow_Left        , 293 },
                {Arrow_Down        , 296 },
                {Arrow_Right        , 295 },
                {Insert        , 301 },
                {Home        , 292 },
                {PageUp        , 289 },
                {Delete        , 302 },
                {End        , 291 },
                {PageDown        , 290 }
        };

            // Dictionary.Add throws on a repeated key, so every key info in the table above must
            // be unique for this reverse table to build.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();
            foreach (KeyValuePair<KeyButton, uint> item in m_MapKbLayoutToKeyInfo)
            {
                m_MapKeyInfoToKbLayout.Add(item.Value, item.Key);

                // handle mouse enter
                KeyButton b = item.Key;
                // Every mapped button gets hover preview and click handling, and buttons absent
                // from the table get none.
                b.MouseEnter += kb_MouseEnter;
                b.MouseLeave += kb_MouseLeave;
                b.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
            }
        }

        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears a hover preview, but only on an unpainted button (Tag null), so assigned keys
            // keep their colour.
            KeyButton b = sender as KeyButton;
            if(b.Tag == null)
            {
                b.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }
        }
        private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton b = sender as KeyButton;
            if(b.Tag == null)
            {
                // Previews the key in the colour of the edited hotkey's type. A type outside the
                // four cases leaves the background as it is.
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        b.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;

                    case Hotkey.HotkeyType.Message:
                        b.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;

                    case Hotkey.HotkeyType.Disabled:
                        b.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;

                    case Hotkey.HotkeyType.Launcher:
                        b.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                    default:
                        break;
                }
            }
        }
        #region User Control Code
        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
           

        }

        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The reset runs even when the new DataContext is null, which leaves a blank keyboard
            // and the previous m_Hotkey in place.
            UI_Reset_Color();
            if (this.DataContext != null)
            {
                // change ref of m_hotkey
                m_Hotkey = (Hotkey)this.DataContext;

                // iterate through each hotkey
                foreach (Hotkey hk in this.m_Setting.Profiles[this.m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    // Hotkeys of type Disabled are painted from their disabled-key list rather than
                    // from their own key code.
                    if (hk.Type != Hotkey.HotkeyType.Disabled)
                    {
                        // highlight keyboard layout 
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hk.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            // The ContainsKey guard is needed because UI_ChangeKbLayoutColor
                            // indexes the reverse table and would throw for a key info with no
                            // button on this layout.
                            UI_ChangeKbLayoutColor(hk.HotkeyKeyCode.GetFlagAndValue(), hk.Type);
                        }

                    }
                    else
                    {
                        // current hotkey_content is disabled hotkey
                        // highlight those disabled keys
                        foreach (int _keyinfo in hk.DisabledKey.DisabledKeyInfo)
                        {
                            // The disabled list stores ints, so each entry is cast to uint to look
                            // it up; entries with no button are skipped.
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)_keyinfo))
                            {
                                UI_ChangeKbLayoutColor((uint)_keyinfo, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }

                }
                // Recorded after painting, so a later click can unpaint this key when the hotkey
                // moves to another key.
                m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
            }


        }
        #endregion

        #region Coloring Keyboard Layout
        /// <summary>
        /// Returns every mapped button to the default background, white text and normal style.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (KeyValuePair<uint, KeyButton> kvp in m_MapKeyInfoToKbLayout)
            {
                kvp.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                kvp.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                kvp.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                // Clearing Tag re-enables hover previews on every button.
                kvp.Value.Tag = null;
            }
        }
        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // Only a previous key that has a button is unpainted. Its Tag is cleared so hovering
            // works on it again.
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_UI_CurrentHotkeyKeyInfo))
            {
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].Tag = null;
            }

            // The new key is painted before it is recorded, so the next change unpaints this one.
            UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }
        private void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // The caller must make sure newHotkeyInfo has a button, because the indexer throws
            // otherwise. Tag is set first and only the default branch undoes it, so a type outside
            // the four leaves the button unpainted and open to hover.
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
        private int DetFlagFromKbLayout(KeyButton input)
        {
            // Returns 1 for the eight listed buttons and 0 for all others.
            if (input == Insert || input == Delete
                || input == PageUp || input == PageDown
                || input == Arrow_Up || input == Arrow_Down || input == Arrow_Left || input == Arrow_Right)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        #endregion

        #region private use
        private bool ExistInHotkey(uint KeyInfo)
        {
            // With no profiles there is nothing to search, and returning here also avoids indexing
            // an empty list.
            if (m_Setting.Profiles.Count == 0)
            {
                return false;
            }

            // A result of 0 from Exist is taken as not found. Any other result is compared with
            // SelectedHotkeyIndex by the click handler.
            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                return false;
            }

            return true;
        }
        private bool ExistInDisabledKey(uint KeyInfo)
        {
            // Every hotkey of type Disabled is examined.
            foreach (Hotkey hk in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                // Only Disabled hotkeys are checked, and the first list containing the key info
                // ends the search with true.
                if (hk.Type == Hotkey.HotkeyType.Disabled)
                {
                    // The list holds ints, so the key info is cast before the lookup.
                    if (hk.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        // condition : match selected hotkeyinfo -> delete it
        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // get keyinfo by reverse lookup in dict
            uint selected_keyinfo = m_MapKbLayoutToKeyInfo[sender as KeyButton];



            // case (1) : remove a hotkey(ui + model)
            if (ExistInHotkey(selected_keyinfo))
            {
                // Case (1): the clicked key already belongs to a hotkey. It is cleared only when
                // it belongs to the selected hotkey, and a key owned by another hotkey is left
                // unchanged.
                int _selectedhotkey_index = m_Setting.SelectedHotkeyIndex;
                // delete selected hotkeyinfo
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(selected_keyinfo) == _selectedhotkey_index)
                {

                    // Unpaints the button and clears Tag so hovering works on it again.
                    m_MapKeyInfoToKbLayout[selected_keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[selected_keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[selected_keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[selected_keyinfo].Tag = null;

                    // Both parts are set to 0, which drops the key from the edited hotkey.
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }
            }
            // case (2) : change type of hotkey between macro or disabled
            else
            {
                // A hotkey of type Disabled holds the disabled-key list. Clicking toggles the key in
                // that list instead of assigning it.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    // case (2.1) : disabled 
                    // add hotkeyinfo to disabledkeylist
                    // remove disabled hotkeyinfo from keymapping is also reflect change in ui
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)selected_keyinfo))
                    {
                        // Clicking a key that is already in the list unpaints it and removes it,
                        // so the click acts as a toggle.
                        m_MapKeyInfoToKbLayout[selected_keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[selected_keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[selected_keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[selected_keyinfo].Tag = null;

                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)selected_keyinfo);
                    }
                    else if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                    {
                        // case (2.2) : can not add a disabled hotkeyinfo
                        // while limit of max disabled key count is achieved
                        m_MapKeyInfoToKbLayout[selected_keyinfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[selected_keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[selected_keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                        m_MapKeyInfoToKbLayout[selected_keyinfo].Tag = true;

                        // At most four keys are kept in the list. When four are already held, a
                        // click on a new key changes nothing, though the settings are still saved.
                        m_Hotkey.DisabledKey.AddDisabledKey((int)selected_keyinfo);
                    }
                }
                else // type = macro or message or launcher
                {
                    // A key that any Disabled hotkey in the profile is blocking cannot be
                    // assigned.
                    if (!ExistInDisabledKey(selected_keyinfo))
                    {
                        // change ui(highlighted keyboard layout)
                        UI_ChangeToNewHotkey(selected_keyinfo, m_Hotkey.Type);

                        // change data(model)
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)(selected_keyinfo >> 8);
                        // For key info 294 the flag is 294 >> 8 = 1 and the value is 294 & 0xFF =
                        // 38; for 81 they are 0 and 81.
                        m_Hotkey.HotkeyKeyCode.KeyValue = (selected_keyinfo & 0xFF);
                    }
                }
            }

            // Saved on every click, including clicks that changed nothing.
            m_Setting.Save();
        }

        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Repaints the edited hotkey's key in the colour of its type when the text changes,
            // but only if that key has a button here.
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }

        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Writes the size of the disabled-key list to the console.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {

            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
            // Only the exact, case-sensitive text CLEAR triggers the wipe.
            if (((TextBox)sender).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach(keyinfo =>
                {
                    // Keys with no button on this layout are skipped.
                    if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }
                });
                // Clear is called after ForEach finishes, because changing a list during
                // List.ForEach makes it throw.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }
    }
}
