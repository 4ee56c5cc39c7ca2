/*
 * Shows an on-screen keyboard that colours keys by the hotkeys of the selected profile in the
 * shared "HotkeySettings" resource, and lets a click assign or clear the hotkey held in the
 * control's DataContext. The constructor builds a two-way map between each KeyButton and a packed
 * key number, with a flag in the high byte and a value in the low byte, and it wires the mouse
 * handlers. Each DataContext change repaints every key from the profile. Clicks then update the
 * DataContext hotkey, its disabled-key list and the key colours, and save the settings. Each
 * KeyButton's Tag marks its state: null means free and true means painted, which stops hover from
 * overwriting a painted key.
 */
namespace Hotkey_Config
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Windows;
    using global::System.Windows.Controls;
    using global::System.Windows.Input;
    using global::System.Windows.Media;
    using global::Hotkey_Config.Data;

    /// <summary>
    /// Interaction logic for KoreanKeyboard.xaml
    /// </summary>
    public partial class KoreanKeyboard : UserControl
    {
        /// <summary>
        /// Mapping keyboardLayout to KeyboardInfo
        /// key tbis the state of key
        /// </summary>
        private Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;

        /// <summary>
        /// Mapping KeyboardInfo to KeyboardLayout
        /// </summary>
        private Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;

        /// <summary>
        /// Hotkey
        /// </summary>
        private Hotkey m_Hotkey = new Hotkey();

        /// <summary>
        /// current KeyBToKeyI
        /// </summary>
        private uint m_UI_CurrentHotkeyKeyInfo;

        /// <summary>
        /// One brush per hotkey type, used both for hover previews and for painted keys; the
        /// default brush is transparent and white is the normal label colour.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(255, 73, 112, 1));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);
        
        //hotkey settings
        private Setting m_Setting;

        /// <summary>
        /// Constructor
        /// </summary>
        public KoreanKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            // The named KeyButton fields exist only after InitializeComponent, so the maps below
            // must be built after this call.
            InitializeComponent();
            if (isChangeWinAndFnKeyLocation)
            {
                // Both buttons are removed before either is inserted, so indexes 1 and 6 count
                // positions in the row without them; this swaps where Right_Win and Fn appear in
                // the sixth row.
                row_6.Children.Remove(Right_Win);
                row_6.Children.Remove(Fn);
                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(6, Fn);
            }
            // The cast needs the application's main window to be a MainWindow that can resolve
            // "HotkeySettings"; otherwise construction throws.
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");

            // Values pack a flag in the high byte and a key value in the low byte; for example
            // Arrow_Up 0x0126 gives flag 1 and value 0x26. Only keys listed here get handlers or
            // colours, so Fn stays inert.
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>()
            {   {ESC,0x001B},
                {F1,0x0070},
                {F2,0x0071},
                {F3,0x0072},
                {F4,0x0073},
                {F5,0x0074},
                {F6,0x0075},
                {F7,0x0076},
                {F8,0x0077},
                {F9,0x0078},
                {F10,0x0079},
                {F11,0x007A},
                {F12,0x007B},
                {PrtLck,0x002C},
                {ScrLck,0x0091},
                {Pause,0x0013},
                {Tilde,0x00C0},
                {_1,0x0031},
                {_2,0x0032},
                {_3,0x0033},
                {_4,0x0034},
                {_5,0x0035},
                {_6,0x0036},
                {_7,0x0037},
                {_8,0x0038},
                {_9,0x0039},
                {_0,0x0030},
                {Minus,0x00BD},
                {Plus,0x00BB},
                {Backspace,0x0008},
                {Tab,0x0009},
                {Q,0x0051},
                {W,0x0057},
                {E,0x0045},
                {R,0x0052},
                {T,0x0054},
                {Y,0x0059},
                {U,0x0055},
                {I,0x0049},
                {O,0x004F},
                {P,0x0050},
                {Open_Bracket,0x00DB},
                {Close_Bracket,0x00DD},
                {Back_Slash,0x00DC},
                {CapsLck,0x0014},
                {A,0x0041},
                {S,0x0053},
                {D,0x0044},
                {F,0x0046},
                {G,0x0047},
                {H,0x0048},
                {J,0x004A},
                {K,0x004B},
                {L,0x004C},
                {Semicolon,0x00BA},
                {Apostrophe,0x00DE},
                {Enter,0x000D},
                {Left_Shift,0x00A0},
                {Z,0x005A},
                {X,0x0058},
                {C,0x0043},
                {V,0x0056},
                {B,0x0042},
                {N,0x004E},
                {M,0x004D},
                {LT,0x00BC},
                {GT,0x00BE},
                {Question_Mark,0x00BF},
                {Right_Shift,0x00A1},
                {Left_Ctrl,0x00A2},
                {Left_Alt,0x00A4},
                {Space,0x0020},
                {Right_Alt,0x0015},
                {Right_Win,0x005B},
                {Menu,0x00E2},
                {Right_Ctrl,0x0019},
                {Arrow_Up,0x0126},
                {Arrow_Left,0x0125},
                {Arrow_Down,0x0128},
                {Arrow_Right,0x0127},
                {Insert,0x012D},
                {PageUp,0x0121},
                {Delete,0x012E},
                {PageDown,0x0122},
                {NumLck,0x0090},
                {Numpad_Divid,0x006F},
                {Numpad_Multiply,0x006A},
                {Numpad_Minus,0x006D},
                {Numpad_Plus,0x006B},
                {Numpad_Enter,0x010D},
                {Numpad_0,0x0060},
                {Numpad_Dot,0x006E},
                {Numpad_1,0x0061},
                {Numpad_2,0x0062},
                {Numpad_3,0x0063},
                {Numpad_4,0x0064},
                {Numpad_5,0x0065},
                {Numpad_6,0x0066},
                {Numpad_7,0x0067},
                {Numpad_8,0x0068},
                {Numpad_9,0x0069}
            };

            // Reverse map used to find the button for a stored key number; Dictionary.Add throws
            // if two buttons share a value, so the values above must stay unique.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();

            foreach (KeyValuePair<KeyButton, uint> data in m_MapKbLayoutToKeyInfo)
            {
                m_MapKeyInfoToKbLayout.Add(data.Value, data.Key);

                //Mouse Enter Event
                data.Key.MouseEnter += kb_MouseEnter;

                //Mouse Leave Event
                data.Key.MouseLeave += kb_MouseLeave;
                // Hover and click handlers are attached once per mapped button; the constructor is
                // the only place they are added.
                data.Key.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
            }
        }

        /// <summary>
        /// kb to leave event
        /// default background color to when the cursor out
        /// if the key is not curernt key
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event</param>
        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton kBtn = sender as KeyButton;
            // Only free keys (Tag null) drop back to transparent, so painted hotkeys keep their
            // colour after the cursor leaves.
            if (kBtn.Tag == null)
            {
                kBtn.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }
        }

        /// <summary>
        /// kb to enter event
        /// default background color to when the cursor enter
        /// if the key is not curernt key
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event</param>
        private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton kBtn = sender as KeyButton;
            if (kBtn.Tag == null)
            {
                // The hover preview uses the colour of the type of the hotkey being edited; a type
                // outside the four listed leaves the background unchanged.
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        kBtn.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;
                    case Hotkey.HotkeyType.Message:
                        kBtn.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;
                    case Hotkey.HotkeyType.Disabled:
                        kBtn.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        kBtn.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                    default:
                        break;
                }
            }
        }

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// watching if user change hotkey in datagrid
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event</param>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Every key is cleared first, so keys of a previously shown hotkey or profile do not
            // keep their colour.
            UI_Reset_Color();

            if (this.DataContext != null)
            {
                // When DataContext becomes null, m_Hotkey keeps the previous hotkey, because only
                // the non-null branch reassigns it.
                m_Hotkey = (Hotkey)this.DataContext;

                // Assumes SelectedProfileIndex is a valid index into Profiles; each hotkey in that
                // profile is painted, not just the one being edited.
                foreach (Hotkey hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    if (hotkey.Type != Hotkey.HotkeyType.Disabled)
                    {
                        // A hotkey whose packed code is not in the map, such as one with no key
                        // set, is skipped rather than making the indexer throw.
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hotkey.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(hotkey.HotkeyKeyCode.GetFlagAndValue(), hotkey.Type);
                        }
                    }
                    else
                    {
                        // A Disabled hotkey is drawn by its list of disabled keys rather than by
                        // its own key code; each listed key that is on this layout is painted red.
                        foreach (int keyinfo in hotkey.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                            {
                                UI_ChangeKbLayoutColor((uint)keyinfo, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }

                {
                    // Records the edited hotkey's key so that UI_ChangeToNewHotkey can later
                    // unpaint it when another key is clicked.
                    uint k = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
                    m_UI_CurrentHotkeyKeyInfo = k;
                }
            }
        }

        /// <summary>
        /// resets the colour of every key
        /// </summary>
        public void UI_Reset_Color()
        {
            // Resets colour, label, style and the Tag marker on every mapped key, so afterwards
            // hover previews apply to all keys again.
            foreach (KeyValuePair<uint, KeyButton> data in m_MapKeyInfoToKbLayout)
            {
                data.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                data.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                data.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                data.Value.Tag = null;
            }
        }

        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            //original hotkey dismiss
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_UI_CurrentHotkeyKeyInfo))
            {
                // The old key is cleared before the new one is painted; if both are the same key,
                // this order leaves it painted rather than blank.
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].Tag = null;
            }

            //new hotkey come up
            UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);

            //new hotkey record
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }

        /// <summary>
        /// The caller must make sure newHotkeyInfo is in the map, since the indexer throws for
        /// unknown keys. Tag is set first and is cleared again only in the default branch.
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
                // An unknown type undoes the Tag set above, so the key returns to the free,
                // hoverable state.
                default:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;
                    break;
            }
        }

        /// <summary>
        /// Returns 1 for the nine keys whose packed values above are 0x01xx (Numpad_Enter, Insert,
        /// Delete, Page Up/Down and the arrows), matching the high-byte flag, and 0 for all others.
        /// </summary>
        private int DetFlagFromKbLayout(KeyButton input)
        {
               if (input.Equals(Numpad_Enter) || input.Equals(Insert) || input.Equals(Delete)
                || input.Equals(PageUp) || input.Equals(PageDown) || input.Equals(Arrow_Up)
                || input.Equals(Arrow_Down) || input.Equals(Arrow_Left) || input.Equals(Arrow_Right))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Checks whether the key is already used by a hotkey
        /// </summary>
        /// <param name="KeyInfo"></param>
        /// <returns>
        /// true if it's in there 
        /// false if it does not exist
        /// </returns>
        private bool ExistInHotkey(uint KeyInfo)
        {
            //if its empty, return false
            if (m_Setting.Profiles.Count == 0)
            {
                // With no profiles, every key counts as free, and the profile index below is never
                // read.
                return false;
            }

            // The result of Exist is treated as 0 for no match; any other result, including
            // another hotkey's index, counts as taken.
            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                return false;
            }

          
           return true;
        }

        private bool ExistInDisabledKey(uint KeyInfo)
        {
            // Every hotkey of type Disabled is examined.
            foreach (Hotkey hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    // The key number is cast to int because the disabled lists store int values; a
                    // key can be blocked by any Disabled hotkey in the profile, not only the one
                    // being edited.
                    if (hotkey.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// select key
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender is always a mapped button, because the constructor attaches this handler
            // only to buttons in the map.
            uint tmpKeyInfo = m_MapKbLayoutToKeyInfo[(KeyButton)sender];
            // if not exist, hotkey type will change into keyinfo
            if (!ExistInHotkey(tmpKeyInfo))
            {
                //when hotkey is disabled type, the keyinfo will cause to disabled key
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    //when already disabled key, and click it again it means to enable it again
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)tmpKeyInfo))
                    {
                        // Clicking a key that this Disabled hotkey already blocks toggles it off:
                        // the key is unpainted, its Tag is cleared so hover works again, and it is
                        // removed from the list.
                        m_MapKeyInfoToKbLayout[tmpKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[tmpKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[tmpKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[tmpKeyInfo].Tag = null;
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)tmpKeyInfo);
                    }
                    //normal condition
                    else if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                    {
                        // A new key is added only while the list holds fewer than four keys; a
                        // fifth click does nothing to the UI or the data.
                        m_MapKeyInfoToKbLayout[tmpKeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[tmpKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[tmpKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                        m_MapKeyInfoToKbLayout[tmpKeyInfo].Tag = true;
                        m_Hotkey.DisabledKey.AddDisabledKey((int)tmpKeyInfo);
                    }
                    
                }
                else if(!ExistInDisabledKey(tmpKeyInfo)) 
                {
                    //unless type is DISABLED
                    UI_ChangeToNewHotkey(tmpKeyInfo, m_Hotkey.Type);
                    // Splits the packed number back into parts: for example Delete 0x012E gives
                    // KeyFlag 0x012E >> 8 = 1 and KeyValue 0x012E & 0xFF = 0x2E. The key is
                    // refused if a Disabled hotkey already blocks it.
                    m_Hotkey.HotkeyKeyCode.KeyFlag = (int)tmpKeyInfo >> 8;
                    m_Hotkey.HotkeyKeyCode.KeyValue = tmpKeyInfo & 0x000000FF;
                }
            }
            else
            {
                //hotkey exists and is the currently selected one
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(tmpKeyInfo) == m_Setting.SelectedHotkeyIndex)
                {
                    //UI Reset
                    m_MapKeyInfoToKbLayout[tmpKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    // Clicking the edited hotkey's own key clears it; keys owned by other hotkeys
                    // fall through unchanged because their Exist result differs from
                    // SelectedHotkeyIndex.
                    m_MapKeyInfoToKbLayout[tmpKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[tmpKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[tmpKeyInfo].Tag = null;

                    //no setting
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    // A flag and value of 0 leave the hotkey with no key; a later DataContext
                    // change skips it unless 0 is in the map.
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }
            }

            //Save
            m_Setting.Save();
        }

        /// <summary>
        /// Repaints the edited hotkey's key whenever the bound type text changes, so a type change
        /// shows at once; a hotkey with an unmapped key is ignored.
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
            // Only writes the size of the disabled-key list to the console; no state changes here.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);

            // The exact text "CLEAR" in this box clears the list: each listed key on the layout is
            // unpainted before the list is emptied, so no painted key is left without an entry.
            if (((TextBox)sender).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach(keyinfo =>
                {
                    if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }
                });
                // The list is cleared after the ForEach finishes, because changing a List during
                // its own ForEach throws.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }

    }
}
