/*
 * Draws a clickable on-screen keyboard that shows and edits which keys the hotkeys of the selected
 * profile use, with each key tinted by the type of hotkey that holds it. Two dictionaries link
 * each KeyButton to a key code (flag << 8 plus key value) and back, and every code lookup depends
 * on them. DataContextChanged repaints the whole board from the shared Setting, and mouse clicks
 * then assign, clear or toggle keys on the bound Hotkey before saving. A button's Tag is set to
 * true while it is assigned, and the hover handlers use it to leave such buttons alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using Hotkey_Config.Data;
using System;
using System.Windows.Media;

namespace Hotkey_Config
{
    public partial class RussianKeyboard : UserControl
    {
       /// <summary>
       /// Stays a fresh Hotkey until a non-null DataContext arrives, so hover tinting and clicks
       /// before binding act on this detached object.
       /// </summary>
       Hotkey m_Hotkey = new Hotkey();
        
        // 資料結構:左邊為鍵盤佈局, 右邊為Key Infomation
        private Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        /// <summary>
        /// Reverse of the map above, filled in the constructor. Each code must be unique, because
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;

        /// <summary>
        /// Code of the key that currently shows the bound hotkey, so UI_ChangeToNewHotkey knows
        /// which button to reset before it paints the new one.
        /// </summary>
        private uint m_UI_CurrentHotkeyKeyInfo;

        /// <summary>
        /// Key tints: transparent when unassigned, one colour for each hotkey type, and white as
        /// the normal key text colour.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 73, 112, 1));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(System.Windows.Media.Colors.White);

        /// <summary>
        /// Shared settings object that holds the profiles, the selected profile and hotkey indices,
        /// and Save.
        /// </summary>
        private Setting m_Setting;

        /// <summary>
        /// Builds the layout maps and wires the mouse handlers for every mapped key. When the flag
        /// is set, Right_Win and Fn trade places in the bottom row.
        /// </summary>
        public RussianKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            InitializeComponent();

            // Both buttons are removed before either is inserted, so indices 1 and 6 count
            // positions in the row with both missing; doing it in another order would land them
            // elsewhere.
            if (isChangeWinAndFnKeyLocation)
            {
                this.row_6.Children.Remove(this.Right_Win);
                this.row_6.Children.Remove(this.Fn);
                this.row_6.Children.Insert(1, this.Right_Win);
                this.row_6.Children.Insert(6, this.Fn);
            }

            // Requires the application's MainWindow to be a MainWindow that holds a
            // "HotkeySettings" resource of type Setting, or the casts and FindResource throw here.
            m_Setting = (Setting)((MainWindow)System.Windows.Application.Current.MainWindow).FindResource("HotkeySettings");
          
            // 資料結構:左邊為鍵盤佈局, 右邊為Key Infomation

            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint> { 
                                { this.ESC,    0x1B },  { this.F1,     0x70 }, { this.F2,       0x71 }, { this.F3,          0x72 }, { this.F4,               0x73 }, { this.F5,           0x74 }, { this.F6,              0x75 }, { this.F7,              0x76 }, { this.F8,             0x77 }, { this.F9,       0x78 }, { this.F10,    0x79 }, { this.F11,        0x7A }, { this.F12,              0x7B }, { this.PrtLck,      0x2C }, { this.ScrLck,      0x91 }, { this.Pause,     0x13 },
                                { this.Tilde,  0xC0 },  { this._1,     0x31 }, { this._2,       0x32 }, { this._3,          0x33 }, { this._4,               0x34 }, { this._5,           0x35 }, { this._6,              0x36 }, { this._7,              0x37 }, { this._8,             0x38 }, { this._9,       0x39 }, { this._0,     0x30 }, { this.Minus,      0xBD }, { this.Plus,             0xBB }, { this.Backspace,   0x08 },
                                { this.Tab,    0x09 },  { this.Q,      0x51 }, { this.W,        0x57 }, { this.E,           0x45 }, { this.R,                0x52 }, { this.T,            0x54 }, { this.Y,               0x59 }, { this.U,               0x55 }, { this.I,              0x49 }, { this.O,        0x4F }, { this.P,      0x50 }, { this.Open_Bracket, 0xDB }, { this.Close_Bracket, 0xDD }, { this.Back_Slash, 0xDC }, 
                                { this.CapsLck,0x14 },  { this.A,      0x41 }, { this.S,        0x53 }, { this.D,           0x44 }, { this.F,                0x46 }, { this.G,            0x47 }, { this.H,               0x48 }, { this.J,               0x4A }, { this.K,              0x4B }, { this.L,        0x4C }, { this.Semicolon, 0xBA }, { this.Apostrophe, 0xDE }, { this.Enter,        0x0D },
                                { this.Left_Shift,    0xA0 }, { this.Z,      0x5A }, { this.X,        0x58 }, { this.C,           0x43 }, { this.V,                0x56 }, { this.B,            0x42 }, { this.N,               0x4E }, { this.M,               0x4D }, { this.LT,             0xBC }, { this.GT,       0xBE }, { this.Question_Mark, 0xBF }, { this.Right_Shift,0xA1 }, { this.Arrow_Up,      0x126 },
                                { this.Left_Ctrl,   0xA2 }, { this.Left_Alt, 0xA4 }, { this.Space,   0x20 }, { this.Menu,     0xE2 }, { this.Right_Alt, 0xA5 }, { this.Right_Win, 0x5B }, { this.Right_Ctrl, 0xA3 }, { this.Arrow_Left, 0x125 }, { this.Arrow_Down, 0x128 }, { this.Arrow_Right, 0x127 },
                                /*num*/
                                { this.Insert,  0x12D }, { this.PageUp,   0x121 }, { this.Delete,   0x12E }, { this.PageDown,   0x122 },
                                { this.NumLck,  0x90 }, { this.Numpad_Divid,   0x6F }, { this.Numpad_Multiply,   0x6A }, { this.Numpad_Minus,   0x6D }, { this.Numpad_Plus,   0x6B }, { this.Numpad_Enter,   0x10D },
                                { this.Numpad_0,0x60}, { this.Numpad_Dot,  0x6E }, { this.Numpad_1,    0x61 }, { this.Numpad_2,    0x62 }, { this.Numpad_3,    0x63 }, { this.Numpad_4,    0x64 }, { this.Numpad_5,    0x65 }, { this.Numpad_6,    0x66 }, { this.Numpad_7,    0x67 }, { this.Numpad_8,    0x68 }, { this.Numpad_9,    0x69 },
                              };

            // Dictionay 反向儲存 (Number : Button)
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();
            
            // Fn is not in the map, so it gets no handlers and never takes part in hotkey editing.
            foreach (KeyValuePair<KeyButton, uint> item in m_MapKbLayoutToKeyInfo)
            {
                // Throws if two buttons share a code, such as both Shift keys mapped to one value.
                m_MapKeyInfoToKbLayout.Add(item.Value, item.Key);

                KeyButton aTempButton = item.Key as KeyButton;


                // Hover previews the colour and the click does the real edit, so all three
                // handlers are needed for each key.
                aTempButton.MouseEnter += kb_MouseEnter;
                aTempButton.MouseLeave += kb_MouseLeave;
                aTempButton.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
            }

            
        }

       

        /// <summary>
        /// Only unassigned buttons (Tag null) fall back to transparent, so an assigned key keeps
        /// its type colour after the pointer leaves.
        /// </summary>
        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton aTempButton = sender as KeyButton;
            if (aTempButton.Tag == null)
                aTempButton.RectBackground = __COLOR_BRUSH_DEFAULT__;
        }

        /// <summary>
        /// Previews the colour that a click would give, using the bound hotkey's type, on
        /// unassigned keys only.
        /// </summary>
        private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton aTempButton = sender as KeyButton;

            if (aTempButton.Tag == null)
            {
                // Any type other than these four leaves the background as it is.
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        aTempButton.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;

                    case Hotkey.HotkeyType.Message:
                        aTempButton.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;

                    case Hotkey.HotkeyType.Disabled:
                        aTempButton.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;

                    case Hotkey.HotkeyType.Launcher:
                        aTempButton.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                }
            }
        }

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Repaints the board for a newly bound hotkey, marking every key that any hotkey in the
        /// selected profile uses, not just the bound one.
        /// </summary>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UI_Reset_Color();

            // The cast throws if the DataContext is set to something other than a Hotkey; null
            // skips the repaint and keeps the previous m_Hotkey.
            if ((Hotkey)this.DataContext != null)
            {
                m_Hotkey = (Hotkey)this.DataContext;
                // Non-Disabled hotkeys colour their single key, while a Disabled hotkey colours
                // each code in its disabled list. Codes that have no button on this layout are
                // skipped.
                foreach (Hotkey item in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    if (item.Type != Hotkey.HotkeyType.Disabled)
                    {
                        if (m_MapKeyInfoToKbLayout.ContainsKey(item.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(item.HotkeyKeyCode.GetFlagAndValue(), item.Type);
                        }
                    }
                    else
                    {
                        foreach (int i in item.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)i))
                            {
                                UI_ChangeKbLayoutColor((uint)i, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }
                // Recorded so that a later click can clear this hotkey's old key before marking
                // the new one.
                m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
            }
        }

        /// <summary>
        /// Returns every mapped button to transparent background, white text, normal style and Tag
        /// null.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (KeyValuePair<uint, KeyButton> item in m_MapKeyInfoToKbLayout)
            {
                item.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                item.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                item.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                item.Value.Tag = null;
            }
        }

        /// <summary>
        /// Moves the bound hotkey's mark: it resets the previously recorded key (if that key has a
        /// button), paints the new one, and then records it as current.
        /// </summary>
        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // Key Disable
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_UI_CurrentHotkeyKeyInfo))
            {
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].Tag = null;
            }

            //// Key Change
            UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);

            //// Record
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a code with no button, so callers check
        /// ContainsKey or pass a code taken from the map.
        /// </summary>
        private void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // Set before the switch so the hover handlers skip this key; only the default branch
            // clears it again.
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

                // An unknown type leaves the key looking unassigned, with Tag reset to null.
                default:
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;
                    break;
            }
        }

        
        /// <summary>
        /// Returns 1 for the nine navigation and Numpad Enter keys and 0 for the rest. This matches
        /// the map, where exactly those keys carry codes above 0xFF, e.g. Insert 0x12D has flag 1.
        /// </summary>
        private int DetFlagFromKbLayout(KeyButton input)
        {
            if (input == this.Numpad_Enter || input == this.Insert || input == this.Delete || input == this.PageUp || input == this.PageDown ||
                input == this.Arrow_Up || input == this.Arrow_Down || input == this.Arrow_Left || input == this.Arrow_Right)
            {
                return 1;
            }
            return 0;
        }
        

        /// <summary>
        /// Reports whether any hotkey in the selected profile already uses this code. Exist
        /// returning 0 counts as absent and any other value as present.
        /// </summary>
        private bool ExistInHotkey(uint KeyInfo)
        {
            if (m_Setting.Profiles.Count == 0)
                return false;

            // The same Exist result is compared with SelectedHotkeyIndex in the click handler to
            // tell whether the key belongs to the selected hotkey.
            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true when the code sits in the disabled list of any Disabled-type hotkey in the
        /// selected profile.
        /// </summary>
        private bool ExistInDisabledKey(uint KeyInfo)
        {
            // Every hotkey of type Disabled is consulted. Unlike ExistInHotkey, this needs at
            // least one profile.
            foreach (Hotkey item in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (item.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (item.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles a click on a key. Free keys are either toggled in the bound Disabled hotkey's
        /// list or made the bound hotkey's key, and a key that already belongs to the selected
        /// hotkey is unassigned. Settings are saved after every click, even when nothing changed.
        /// </summary>
        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Example: Arrow_Left gives 0x125, which is flag 1 with value 0x25.
            uint KeyInfo = m_MapKbLayoutToKeyInfo[(KeyButton)sender]; // (keyflag << 8) + keyvalue

            if (!ExistInHotkey(KeyInfo))
            {
                // A Disabled hotkey holds a list of keys, not a single key code, so a click
                // toggles the key in that list.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    // When the list already has 4 entries and the key is not one of them, neither
                    // branch runs, which caps the list at 4 keys.
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                    {
                        m_MapKeyInfoToKbLayout[KeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[KeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[KeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[KeyInfo].Tag = null;
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)KeyInfo);
                    }
                    else if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                    {
                        m_MapKeyInfoToKbLayout[KeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[KeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[KeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                        m_MapKeyInfoToKbLayout[KeyInfo].Tag = true;
                        m_Hotkey.DisabledKey.AddDisabledKey((int)KeyInfo);
                    }
                }
                else
                {
                    // A key disabled by any Disabled hotkey can't become a regular hotkey, so the
                    // click does nothing then.
                    if (!ExistInDisabledKey(KeyInfo))
                    {
                        UI_ChangeToNewHotkey(KeyInfo, m_Hotkey.Type);
                        // Splits the code back into its parts: 0x126 (Arrow_Up) gives KeyFlag 1
                        // and KeyValue 0x26.
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)KeyInfo >> 8;
                        m_Hotkey.HotkeyKeyCode.KeyValue = KeyInfo & 0xff;
                    }
                }
            }
            else
            {
                // Only a key held by the selected hotkey is cleared; clicking a key that another
                // hotkey owns changes nothing.
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == m_Setting.SelectedHotkeyIndex)
                {
                    m_MapKeyInfoToKbLayout[KeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[KeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[KeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[KeyInfo].Tag = null;
                    // Zero flag and value mark the hotkey as having no key.
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }
            }
            // Runs on every path, so each click persists the current settings.
            m_Setting.Save();
        }

        /// <summary>
        /// Repaints the bound hotkey's key in the colour of its current type when the bound type
        /// text changes.
        /// </summary>
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            // trigger by live setting;
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }
        /// <summary>
        /// Only writes the bound hotkey's disabled-key count to the console.
        /// </summary>
        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // trigger by type change
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }
        /// <summary>
        /// The text "CLEAR" signals that all disabled keys were removed: each of those buttons is
        /// reset and then the list is emptied.
        /// </summary>
        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // trigger by delete all disable keys
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
            // Any other text only writes the count to the console and changes nothing.
            if (((TextBox)sender).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach((int keyinfo) =>
                {
                    if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }
                });
                // Emptied after the ForEach and not inside it, since changing a List during
                // ForEach throws; the loop also needs the codes to find the buttons.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }
    }
}
