/*
 * Draws a Spanish-layout keyboard and colors its KeyButtons to show which keys the selected
 * profile's hotkeys use. A click assigns, unassigns or toggles keys for the hotkey held in
 * DataContext. The constructor builds a two-way table between each KeyButton and a numeric key
 * code, whose bits above 8 hold a flag and whose low byte holds a value, and wires hover and click
 * handlers on every mapped button. A DataContext change repaints the whole board from the Setting
 * resource, and clicks then edit m_Hotkey in place and save that Setting. A KeyButton's Tag marks
 * it as painted: true keeps its color through hover, and null lets hover preview and reset it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using Hotkey_Config.Data;

namespace Hotkey_Config
{

    public partial class SpainKeyboard : UserControl
    {
        public SpainKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            InitializeComponent();

            // change windows key and fn key from right to left side
            if (isChangeWinAndFnKeyLocation)
            {
                // Both buttons are removed before either is inserted, so indices 1 and 6 count
                // positions in row_6 without them. Right_Win goes in first, so index 6 for Fn
                // already counts it.
                row_6.Children.Remove(this.Right_Win);
                row_6.Children.Remove(this.Fn);
                row_6.Children.Insert(1,this.Right_Win);
                row_6.Children.Insert(6,this.Fn);
            }
            
            // The casts throw if the application's main window is not a MainWindow or the
            // HotkeySettings resource is not a Setting. The whole control reads profiles through
            // this one shared object.
            m_Setting = (Setting)(((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings"));

            // Setup key info <-> Keyboard layout Mapping
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>{
                {ESC, 27}, {F1, 112}, {F2, 113}, {F3, 114}, {F4, 115}, {F5, 116}, {F6, 117}, {F7, 118}, {F8, 119}, {F9, 120}, {F10, 121}, {F11, 122}, {F12, 123}, {PrtLck, 44}, {ScrLck, 145}, {Pause, 19},
                {Tilde, 220}, {_1, 49}, {_2, 50}, {_3, 51}, {_4, 52}, {_5, 53}, {_6, 54}, {_7, 55}, {_8, 56}, {_9, 57}, {_0, 48}, {Minus,219}, {Plus, 221}, {Backspace, 8},
                {Tab, 9}, {Q, 81}, {W, 87}, {E, 69}, {R, 82}, {T, 84}, {Y, 89}, {U, 85}, {I, 73}, {O, 79}, {P, 80}, {Open_Bracket, 186}, {Close_Bracket, 187}, {Back_Slash, 191},
                {CapsLck, 20}, {A, 65}, {S, 83}, {D, 68}, {F, 70}, {G, 71}, {H, 72}, {J, 74}, {K, 75}, {L, 76}, {Semicolon, 192}, {Apostrophe, 222}, {Enter, 13},
                {Left_Shift, 160}, {Z, 90}, {X, 88}, {C, 67}, {V, 86}, {B, 66}, {N, 78}, {M, 77}, {LT, 188}, {GT, 190}, {Question_Mark, 189}, {Right_Shift, 161},
                {Left_Ctrl, 162}, {Left_Alt, 164}, {Space, 32}, {Right_Alt, 165}, {Right_Win, 91}, {Menu, 226}, {Right_Ctrl, 163},
                {Arrow_Up, 294}, {Arrow_Left, 293}, {Arrow_Down, 296 }, {Arrow_Right, 295},
                {Insert, 301}, {PageUp, 289}, {Delete, 302}, {PageDown, 290},
                {NumLck, 144}, {Numpad_Divid, 111}, {Numpad_Multiply, 106}, {Numpad_Minus, 109}, {Numpad_Plus, 107}, {Numpad_Enter, 269}, {Numpad_0, 96}, {Numpad_Dot, 110},
                {Numpad_1, 97}, {Numpad_2, 98}, {Numpad_3, 99}, {Numpad_4, 100}, {Numpad_5, 101}, {Numpad_6, 102}, {Numpad_7, 103}, {Numpad_8, 104}, {Numpad_9, 105}
            };
            // The reverse table lets stored codes find their button. Add throws on a repeated
            // code, so every value in the table above must stay distinct. Buttons left out of the
            // table, such as Fn, get no handlers and are never painted by this control.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();
            foreach (KeyValuePair<KeyButton, uint> pair in m_MapKbLayoutToKeyInfo)
            {
                m_MapKeyInfoToKbLayout.Add(pair.Value, pair.Key);

                KeyButton kb_control = pair.Key;
                kb_control.MouseEnter += kb_MouseEnter;
                kb_control.MouseLeave += kb_MouseLeave;
                kb_control.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
            }

        }

        /// <summary>
        /// Hover only changes untagged keys, so a painted hotkey keeps its color when the pointer
        /// leaves.
        /// </summary>
        private void kb_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            KeyButton kb_control = (KeyButton)sender;
            if (kb_control.Tag == null)
            {
                kb_control.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }
        }

        private void kb_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            KeyButton kb_control = (KeyButton)sender;
            if (kb_control.Tag == null)
            {
                // Previews a click in the current hotkey's type color; for any other type the key
                // is left as it is.
                switch(m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        kb_control.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;
                    case Hotkey.HotkeyType.Message:
                        kb_control.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;
                    case Hotkey.HotkeyType.Disabled:
                        kb_control.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        kb_control.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                    default:
                        return;

                }
            }
        }

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Repaints the board for the newly bound hotkey. Everything is reset first, then each
        /// hotkey of the selected profile paints its own key, except that a Disabled hotkey paints
        /// every key in its disabled list instead. Codes with no button on this layout are skipped,
        /// since UI_ChangeKbLayoutColor indexes the table directly and would throw. A null
        /// DataContext leaves the board blank and keeps the previous m_Hotkey.
        /// </summary>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UI_Reset_Color();
            if (this.DataContext != null)
            {
                m_Hotkey = (Hotkey)this.DataContext;

                foreach (Hotkey hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    if (hotkey.Type != Hotkey.HotkeyType.Disabled)
                    {
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hotkey.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(hotkey.HotkeyKeyCode.GetFlagAndValue(), hotkey.Type);
                        }
                    }
                    else
                    {
                        foreach (int key in hotkey.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)key))
                            {
                                UI_ChangeKbLayoutColor((uint)key, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }
                // Records which key is painted for this hotkey so the next reassignment can
                // unpaint it.
                m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
            }
        }

        /// <summary>
        /// Returns every mapped key to the transparent background, white text and normal style, and
        /// clears its Tag so hover works on it again.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (KeyValuePair<uint, KeyButton> pair in m_MapKeyInfoToKbLayout)
            {
                pair.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                pair.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                pair.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                pair.Value.Tag = null;
            }
        }

        /// <summary>
        /// Moves the painted mark from the previously recorded key to newHotkeyInfo. The old key is
        /// only unpainted if it has a button; the initial value 0 matches none, so the first move
        /// just paints.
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
        /// The caller must pass a code that exists in the table, since the indexer throws
        /// otherwise. Tag is set first so each typed branch leaves the key marked. The default
        /// branch undoes that and resets the key, so an unknown type leaves it unpainted.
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
        /// Returns 1 for exactly the nine buttons whose codes in the table exceed 255 (Insert is
        /// 301, and 301 &gt;&gt; 8 is 1). This matches the flag the click handler derives for them.
        /// Every other button returns 0.
        /// </summary>
        private int DetFlagFromKbLayout(KeyButton input)
        {
            if (input == Numpad_Enter ||
                input == Insert ||
                input == Delete ||
                input == PageUp ||
                input == PageDown ||
                input == Arrow_Up ||
                input == Arrow_Down ||
                input == Arrow_Left ||
                input == Arrow_Right)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Treats an empty profile list, or a 0 result from the selected profile's Exist, as the
        /// key not being taken by any hotkey.
        /// </summary>
        private bool ExistInHotkey(uint KeyInfo)
        {
            if (m_Setting.Profiles.Count == 0)
                return false;

            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Checked before moving a non-Disabled hotkey, so a key already in some Disabled hotkey's
        /// list cannot also become a hotkey key.
        /// </summary>
        private bool ExistInDisabledKey(uint KeyInfo)
        {
            // Every hotkey of type Disabled is checked.
            foreach (Hotkey h in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (h.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (h.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles a click on a mapped key. The key's code first decides whether any hotkey in the
        /// selected profile already uses it. The branches then edit m_Hotkey in place, and the
        /// Setting is saved at the end whatever happened.
        /// </summary>
        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            KeyButton kb_control = (KeyButton)(sender);

            uint KeyInfo = m_MapKbLayoutToKeyInfo[kb_control];

            if (!ExistInHotkey(KeyInfo)) // Click new hotkey
            {
                // For a Disabled hotkey a click toggles the key in its disabled list. A listed key
                // is unpainted and removed. An unlisted key is painted and added only while fewer
                // than 4 are listed, so clicking a fifth new key does nothing.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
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
                    // A key held by any Disabled hotkey is refused; otherwise the hotkey moves to
                    // this key.
                    if (!ExistInDisabledKey(KeyInfo))
                    {
                        UI_ChangeToNewHotkey(KeyInfo, m_Hotkey.Type);
                        // Splits the code into flag and value. For 294 that gives flag 294 >> 8 =
                        // 1 and value 294 & 0xFF = 38; for 81 it gives flag 0 and value 81.
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)KeyInfo >> 8 ;
                        m_Hotkey.HotkeyKeyCode.KeyValue = KeyInfo & 0xFF;
                    }
                }
            }
            else // Click hotkey
            {
                // When the selected profile's Exist result for this code equals
                // SelectedHotkeyIndex, the key is unpainted and the hotkey's flag and value are
                // set to 0. Any other result leaves everything unchanged.
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == m_Setting.SelectedHotkeyIndex)
                {
                    m_MapKeyInfoToKbLayout[KeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[KeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[KeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[KeyInfo].Tag = null;
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }
            }
            // Saves on every click, including clicks that changed nothing.
            m_Setting.Save();
        }

        /// <summary>
        /// Repaints the current hotkey's key in its type color when the type text changes, if that
        /// key has a button. The earlier color is simply overwritten.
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
            // Only writes the disabled-key count to the console; no state changes.
            System.Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            
            System.Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);                    
            // Text equal to CLEAR unpaints every key in the current hotkey's disabled list and
            // then empties the list. The list must be walked before Clear, or the painted keys
            // would stay colored.
            if(((TextBox)sender).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach(keyinfo=>{
                    if(m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }
                });
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }

        /// <summary>
        /// Starts as a fresh Hotkey and is replaced on each non-null DataContext change. Click and
        /// text handlers edit whichever instance is current.
        /// </summary>
        Hotkey m_Hotkey = new Hotkey();
        /// <summary>
        /// Transparent is the unpainted background. The other brushes pair with hotkey types, and a
        /// painted key uses the same brush for both its background and its text.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(255, 73, 112, 1));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);

        /// <summary>
        /// Maps a button to its code for click handling; the reverse table below serves painting
        /// from stored codes.
        /// </summary>
        Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;

        /// <summary>
        /// Code of the key painted for m_Hotkey; 0 matches no button.
        /// </summary>
        uint m_UI_CurrentHotkeyKeyInfo = 0;

        /// <summary>
        /// Shared settings from the main window resource. They are read for the selected profile on
        /// repaint and click, and saved after each click.
        /// </summary>
        Setting m_Setting;
    }
}
