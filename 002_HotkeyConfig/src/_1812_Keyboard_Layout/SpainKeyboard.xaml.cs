/*
 * Shows an on-screen keyboard whose buttons are colored by the hotkeys of the selected profile,
 * and lets the user set the current hotkey's key by clicking a button. The constructor pairs each
 * key button with a numeric key info in two dictionaries, one for each direction, and hooks hover
 * and click handlers on every mapped button. When the data context becomes a Hotkey, that object
 * is kept in m_Hotkey, all buttons are reset, and each hotkey of the selected profile in the
 * shared HotkeySettings resource is painted by its type. Clicks then change m_Hotkey itself, by
 * moving its key, toggling its disabled-key list or clearing its key, and every click ends by
 * saving the settings. A button's Tag is true while it is painted as assigned and null while it is
 * free, and hover previews only touch free buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Hotkey_Config.Data;

namespace Hotkey_Config._1812_Keyboard_Layout
{
    /// <summary>
    /// Interaction logic for SpainKeyboard.xaml
    /// </summary>
    public partial class SpainKeyboard : System.Windows.Controls.UserControl
    {
        #region Private Variables
        /// <summary>
        /// Button-to-key-info map, filled once in the constructor; only buttons listed here get
        /// handlers, so a button missing from it, such as Fn, cannot be previewed or clicked.
        /// </summary>
        private Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        /// <summary>
        /// Reverse of the map above, used to find the button for a stored key info; every key info
        /// must be unique, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        private Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;

        /// <summary>
        /// Key info of the button currently painted as the selected hotkey, so that
        /// UI_ChangeToNewHotkey can unpaint it when the hotkey moves to another key.
        /// </summary>
        private uint m_UI_CurrentHotkeyKeyInfo;
        /// <summary>
        /// Starts as an empty Hotkey, so the hover handler can read Type before any data context
        /// arrives; afterwards it holds the data context object itself, so edits made here change
        /// that object.
        /// </summary>
        Hotkey m_Hotkey = new Hotkey();
        Hotkey_Config.Data.Setting m_Setting;
        #endregion
        /// <summary>
        /// Transparent background for free buttons; the type brushes below are used for hover
        /// previews and, on assigned buttons, for both the background and the label text.
        /// </summary>
        public System.Windows.Media.SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);

        public System.Windows.Media.SolidColorBrush __COLOR_BRUSH_MACRO__ = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 195, 239, 34));
        public System.Windows.Media.SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 120, 158, 0));
        public System.Windows.Media.SolidColorBrush __COLOR_BRUSH_DISABLED__ = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 148, 0, 18));
        public System.Windows.Media.SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 73, 112, 1));
        public System.Windows.Media.SolidColorBrush __COLOR_BRUSH_WHITE__ = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
        

        public SpainKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            InitializeComponent();
            #region Change Win & Fn key Location Temporary
            // Moves the two buttons by removing both first and then inserting them; the insert
            // indexes 1 and 6 count positions in row_6 after both removals.
            if (isChangeWinAndFnKeyLocation == true)
            {
                row_6.Children.Remove(Right_Win);
                row_6.Children.Remove(Fn);
                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(6, Fn);
            }
            #endregion

            // Reads the shared settings from the main window's resources; the cast throws if the
            // main window is not a MainWindow or the resource is not a Setting.
            m_Setting = (Setting)((MainWindow)System.Windows.Application.Current.MainWindow).FindResource("HotkeySettings");

            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>
            {
                { ESC, 27 },
                { F1, 112 },
                { F2, 113 },
                { F3, 114 },
                { F4, 115 },
                { F5, 116 },
                { F6, 117 },
                { F7, 118 },
                { F8, 119 },
                { F9, 120 },
                { F10, 121 },
                { F11, 122 },
                { F12, 123 },

                { PrtLck, 44 },
                { ScrLck, 145 },
                { Pause, 19 },

                { Tilde, 220 },
                { _1, 49 },
                { _2, 50 },
                { _3, 51 },
                { _4, 52 },
                { _5, 53 },
                { _6, 54 },
                { _7, 55 },
                { _8, 56 },
                { _9, 57 },
                { _0, 48 },
                { Minus, 219 },
                { Plus, 221 },
                { Backspace, 8 },

                { Tab, 9 },
                { Q, 81 },
                { W, 87 },
                { E, 69 },
                { R, 82 },
                { T, 84 },
                { Y, 89 },
                { U, 85 },
                { I, 73 },
                { O, 79 },
                { P, 80 },
                { Open_Bracket, 186 },
                { Close_Bracket, 187 },
                { Back_Slash, 191 },

                { CapsLck, 20 },
                { A, 65 },
                { S, 83 },
                { D, 68 },
                { F, 70 },
                { G, 71 },
                { H, 72 },
                { J, 74 },
                { K, 75 },
                { L, 76 },
                { Semicolon, 192 },
                { Apostrophe, 222 },
                { Enter, 13 },

                { Left_Shift, 160 },
                { Z, 90 },
                { X, 88 },
                { C, 67 },
                { V, 86 },
                { B, 66 },
                { N, 78 },
                { M, 77 },
                { LT, 188 },
                { GT, 190 },
                { Question_Mark, 189 },
                { Right_Shift, 161 },

                { Left_Ctrl, 162 },
                { Left_Alt, 164 },
                { Space, 32 },
                { Right_Alt, 165 },

                { Right_Win, 91 },
                { Menu, 226 },
                { Right_Ctrl, 163 },

                { Arrow_Up, 294 },
                { Arrow_Left, 293 },
                { Arrow_Down, 296 },
                { Arrow_Right, 295 },

                { Insert, 301 },
                { Home, 292 },
                { PageUp, 289 },

                { Delete, 302 },
                { End, 291 },
                { PageDown, 290 }
            };
            // Built from the forward map in one pass, which also wires the mouse handlers, so each
            // mapped button gets exactly one set of handlers.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();

            foreach (KeyValuePair<KeyButton, uint> kb2ki in m_MapKbLayoutToKeyInfo)
            {
                m_MapKeyInfoToKbLayout.Add(kb2ki.Value, kb2ki.Key);

                kb2ki.Key.MouseEnter += new System.Windows.Input.MouseEventHandler(kb_MouseEnter);
                kb2ki.Key.MouseLeave += new System.Windows.Input.MouseEventHandler(kb_MouseLeave);
                kb2ki.Key.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
            }

        }
        
        #region Mouse Enter / Leave Event
        /// <summary>
        /// Restores a free button after a hover preview; painted buttons (Tag set) keep their
        /// assignment color.
        /// </summary>
        private void kb_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            KeyButton kb = sender as KeyButton;
            if (kb.Tag == null)
            {
                kb.RectBackground = this.__COLOR_BRUSH_DEFAULT__;
            }
        }

        /// <summary>
        /// Previews the current hotkey's type color on a free button. A type other than the four
        /// listed leaves the button unchanged.
        /// </summary>
        private void kb_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            KeyButton kb = sender as KeyButton;
            if (kb.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        kb.RectBackground = this.__COLOR_BRUSH_MACRO__;
                        break;
                    case Hotkey.HotkeyType.Message:
                        kb.RectBackground = this.__COLOR_BRUSH_MESSAGE__;
                        break;
                    case Hotkey.HotkeyType.Disabled:
                        kb.RectBackground = this.__COLOR_BRUSH_DISABLED__;
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        kb.RectBackground = this.__COLOR_BRUSH_LAUNCHER__; 
                        break;
                }
            }
        }
        #endregion

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region Show Current Selected Hotkey
        /// <summary>
        /// Repaints the whole keyboard for the selected hotkey: the reset runs first, so colors
        /// from the previous hotkey do not remain. The cast throws if the data context is not a
        /// Hotkey, and a null context leaves every button reset and m_Hotkey unchanged.
        /// </summary>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UI_Reset_Color();
            if ((Hotkey)this.DataContext != null)
            {
                m_Hotkey = (Hotkey)this.DataContext;
                // Found the selected hotkey and change the hotkey color
                foreach (Hotkey hotkey in
                    m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    // A non-disabled hotkey paints its single key, and is skipped when that key
                    // has no button here.
                    if (hotkey.Type != Hotkey.HotkeyType.Disabled) // If type isn't disabled
                    {
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hotkey.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(hotkey.HotkeyKeyCode.GetFlagAndValue(), hotkey.Type);
                        }
                    }
                    else // If type is disabled
                    {
                        // A disabled-type hotkey paints every key in its disabled list instead of
                        // its own key code.
                        foreach (int i in hotkey.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)i))
                            {
                                UI_ChangeKbLayoutColor((uint)i, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }

                // Recorded after painting so that the next key move knows which button to clear.
                uint tempHotkeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
                m_UI_CurrentHotkeyKeyInfo = tempHotkeyInfo;
            }
        }

        /// <summary>
        /// Returns every mapped button to the free state (transparent background, white text,
        /// normal style, Tag null).
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (KeyValuePair<uint, KeyButton> ki2kb in this.m_MapKeyInfoToKbLayout)
            {
                ki2kb.Value.RectBackground = this.__COLOR_BRUSH_DEFAULT__;
                ki2kb.Value.uxTextTextBlock.Foreground = this.__COLOR_BRUSH_WHITE__;
                ki2kb.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                ki2kb.Value.Tag = null;
            }              
        }
        /// <summary>
        /// Unpaints the button of the previous current key, if it has one, then paints the new key
        /// and records it. newHotkeyInfo must be in the reverse map, or the indexer throws.
        /// </summary>
        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            if (m_MapKeyInfoToKbLayout.ContainsKey(this.m_UI_CurrentHotkeyKeyInfo))
            {
                // Clear current hotkey
                m_MapKeyInfoToKbLayout[this.m_UI_CurrentHotkeyKeyInfo].RectBackground = this.__COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[this.m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[this.m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[this.m_UI_CurrentHotkeyKeyInfo].Tag = null;

            }

            // Set new hotkey
            UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);

            // Current hotkey assign with new hotkey
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }
        /// <summary>
        /// Sets Tag to true before choosing a color; for a type outside the four cases the default
        /// branch resets the style and sets Tag back to null, so the button stays free. The key
        /// must be in the reverse map.
        /// </summary>
        private void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // Set new hotkey
            m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true;
            switch (hotkeyType)
            {
                case Hotkey.HotkeyType.Macro:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = this.__COLOR_BRUSH_MACRO__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_MACRO__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.macro;
                    break;
                case Hotkey.HotkeyType.Message:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = this.__COLOR_BRUSH_MESSAGE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_MESSAGE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.message;
                    break;
                case Hotkey.HotkeyType.Disabled:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = this.__COLOR_BRUSH_DISABLED__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_DISABLED__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                    break;
                case Hotkey.HotkeyType.Launcher:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = this.__COLOR_BRUSH_LAUNCHER__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_LAUNCHER__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.launcher;
                    break;
                default:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = this.__COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;
                    break;
            }
        }
        #endregion

        #region Checking For Flag
        /// <summary>
        /// Returns the Extended flag for the eight listed navigation and arrow buttons and None for
        /// every other button.
        /// </summary>
        private int DetFlagFromKbLayout(KeyButton input)
        {
            if (
                (input == Insert) ||
                (input == Delete) ||
                (input == PageUp) ||
                (input == PageDown) ||
                (input == Arrow_Up) ||
                (input == Arrow_Down) ||
                (input == Arrow_Left) ||
                (input == Arrow_Right)
                )
            {
                return (int)HotkeyKeyCode.HotkeyKeyFlag.Extended;
            }
            else
            {
                return (int)HotkeyKeyCode.HotkeyKeyFlag.None;
            }
        }
        #endregion


        /// <summary>
        /// Reports false when there are no profiles; otherwise a result of 0 from Exist counts as
        /// absent and any other result as present.
        /// </summary>
        private bool ExistInHotkey(uint KeyInfo)
        {
            if (m_Setting.Profiles.Count == 0)
            {
                return false;
            }
            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Scans only disabled-type hotkeys of the selected profile and returns true at the first
        /// one whose disabled list holds this key info.
        /// </summary>
        private bool ExistInDisabledKey(uint KeyInfo)
        {
            foreach (Hotkey hotkey in
                m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (hotkey.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo) == true)
                    {
                        return true;
                    }

                }
            }
            return false;
        }
        /// <summary>
        /// Handles a click in three cases: the key is not in use per ExistInHotkey, the key belongs
        /// to the selected hotkey, or the key belongs to another hotkey, which changes nothing. The
        /// settings are saved in all three cases.
        /// </summary>
        private void Keyboard_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            KeyButton kb = (KeyButton)sender;
            uint selectedKeyInfo = m_MapKbLayoutToKeyInfo[kb];
            if (this.ExistInHotkey(selectedKeyInfo) == false) 
            {
                // Assignment new hotkey
                if (this.m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    // For a disabled-type hotkey a click toggles the key: a listed key is removed
                    // and its button freed, and an unlisted key is added only while the list has
                    // fewer than 4 entries, so the list never grows past 4.
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)selectedKeyInfo))
                    {

                        m_MapKeyInfoToKbLayout[selectedKeyInfo].RectBackground = this.__COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[selectedKeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[selectedKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[selectedKeyInfo].Tag = null;
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)selectedKeyInfo);
                    }
                    else if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                    {
                        m_MapKeyInfoToKbLayout[selectedKeyInfo].RectBackground = this.__COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[selectedKeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[selectedKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                        m_MapKeyInfoToKbLayout[selectedKeyInfo].Tag = true;
                        m_Hotkey.DisabledKey.AddDisabledKey((int)selectedKeyInfo);
                    }
                }
                else if (ExistInDisabledKey(selectedKeyInfo) == false)
                {
                    this.UI_ChangeToNewHotkey(selectedKeyInfo, m_Hotkey.Type);
                    // Splits the key info into its high byte as the flag and its low byte as the
                    // value; for example 294 gives flag 1 and value 38, and 65 gives flag 0 and
                    // value 65.
                    m_Hotkey.HotkeyKeyCode.KeyFlag = (int)selectedKeyInfo >> 8;
                    m_Hotkey.HotkeyKeyCode.KeyValue = selectedKeyInfo & 0x00FF; ;
                }
            }
            else if(m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(
                selectedKeyInfo) == m_Setting.SelectedHotkeyIndex) // Click the current hotkey
            {
                // Destroy keyboard button color
                m_MapKeyInfoToKbLayout[selectedKeyInfo].RectBackground = this.__COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[selectedKeyInfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[selectedKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[selectedKeyInfo].Tag = null;
                // Destroy hotkey
                m_Hotkey.HotkeyKeyCode.KeyFlag = (int)HotkeyKeyCode.HotkeyKeyFlag.None;
                m_Hotkey.HotkeyKeyCode.KeyValue = 0;
            }
            
            // Runs after every click, even when none of the branches changed anything.
            m_Setting.Save();
        }

        /// <summary>
        /// Repaints the current hotkey's button in the colors of its type when the type text
        /// changes; a key with no button here is skipped.
        /// </summary>
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
                if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
                {
                    UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
                }
        }

        /// <summary>
        /// Only writes the current disabled-key count to the console.
        /// </summary>
        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }
        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clear All Disabled Hotkey
            // step1 : Clear each disabled hotkey
            // step2 : Erase data in DisabledKeyInfo<List>
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
            // Acts only on the exact, case-sensitive text CLEAR. The buttons are freed before the
            // list is emptied, because the list is what says which buttons to reset; keys with no
            // button here are skipped.
            if ((sender as TextBox).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo
                    .ForEach(keyinfo =>
                    {
                        if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                        {
                            this.m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = this.__COLOR_BRUSH_DEFAULT__;
                            this.m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = this.__COLOR_BRUSH_WHITE__;
                            this.m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                            this.m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                        }
                    });
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }
    }
}
