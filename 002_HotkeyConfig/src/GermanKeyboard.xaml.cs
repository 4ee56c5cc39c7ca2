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
    /// Interaction logic for GermanKeyboard.xaml
    /// </summary>
    public partial class GermanKeyboard : UserControl
    {
        private Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;       // the map to map UI to keyvalue

        // this map is created to save the UI keyboard in the form of dictionary (given the ABC any abc)
        // this dictionary is mainly used as index so that I don't need to todo << if(input == A) >> for all 100 buttons
        // the reason why I don't need to do for all 100 buttons is that the keytype is always normal to press

        private Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;        //the map to map keyvalue to UI
        private uint m_UI_CurrentHotkeyKeyInfo;    // the current hotkeycode. used in the change hotkey in kb layout
        private Setting m_Setting;

        /// <summary>
        /// Starts as a fresh Hotkey so the hover handlers have a Type to read before any
        /// DataContext arrives.
        /// </summary>
        private Hotkey m_Hotkey = new Hotkey();
        
        /// <summary>
        /// Transparent lets the button's own background show through for unassigned keys.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 73, 112, 1));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(System.Windows.Media.Colors.White);

        #region constructor

        public GermanKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            InitializeComponent();

            if (isChangeWinAndFnKeyLocation == true)
            {
                //change the win and fn key in the keyboard layout to their correct location
                this.row_6.Children.Remove(this.Right_Win);
                // Both buttons are removed before either is inserted, so indices 1 and 6 count
                // from the shortened row. The result is Right_Win second and Fn just before
                // Right_Ctrl. Changing the order of these four calls moves the keys elsewhere.
                this.row_6.Children.Remove(this.Fn);
                this.row_6.Children.Insert(1, this.Right_Win);
                this.row_6.Children.Insert(6, this.Fn);             
            }
            // do setting file search
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");
            // Values combine a flag byte with an 8-bit key value, as (flag << 8) | value. Arrow_Up
            // 294 is flag 1, value 38. Numpad_Enter 269 is flag 1, value 13, which keeps it apart
            // from Enter 13. Every value must be unique, because the reverse map below uses Add,
            // which throws on a duplicate.
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>
            {
                {ESC,27},{F1,112},{F2,113},{F3,114},{F4,115},{F5,116},{F6,117},{F7,118},{F8,119},{F9,120},{F10,121},{F11,122},{F12,123},{PrtLck,44},{ScrLck,145},{Pause,19},
                {Tilde,220},{_1,49},{_2,50},{_3,51},{_4,52},{_5,53},{_6,54},{_7,55},{_8,56},{_9,57},{_0,48},{Minus,219},{Plus,221},{Backspace,8},
                {Tab,9},{Q,81},{W,87},{E,69},{R,82},{T,84},{Y,89},{U,85},{I,73},{O,79},{P,80},{Open_Bracket,186},{Close_Bracket,187},{Back_Slash,191},
                {CapsLck,20},{A,65},{S,83},{D,68},{F,70},{G,71},{H,72},{J,74},{K,75},{L,76},{Semicolon,192},{Apostrophe,222},{Enter,13},
                {Left_Shift,160},{Z,90},{X,88},{C,67},{V,86},{B,66},{N,78},{M,77},{LT,188},{GT,190},{Question_Mark,189},{Right_Shift,161},
                {Left_Ctrl,162},{Left_Alt,164},{Space,32},{Right_Alt,165},{Right_Win,91},{Menu,93},{Right_Ctrl,163},
                {Arrow_Up,294},{Arrow_Left,293},{Arrow_Down,296},{Arrow_Right,295},{Insert,301},{PageUp,289},{Delete,302},{PageDown,290},
                {NumLck,144},{Numpad_Divid,111},{Numpad_Multiply,106},{Numpad_Minus,109},{Numpad_Plus,107},{Numpad_Enter,269},{Numpad_0,96},{Numpad_Dot,110},
                {Numpad_1,97},{Numpad_2,98},{Numpad_3,99},{Numpad_4,100},{Numpad_5,101},{Numpad_6,102},{Numpad_7,103},{Numpad_8,104},{Numpad_9,105}
            };
            // combining 2 flag and 8 bit keyvalue as the id of each button

            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();
            foreach (KeyValuePair<KeyButton, uint> kvp in m_MapKbLayoutToKeyInfo)
            {
                // Building the reverse map here means a stored hotkey code can find its button
                // without a branch for each key. Fn has no entry in the forward map, so it gets no
                // reverse lookup and no hover handlers.
                m_MapKeyInfoToKbLayout.Add (kvp.Value, kvp.Key);

                // hook up mouse enter for all keyboardlayout
                kvp.Key.MouseEnter += new MouseEventHandler(kb_MouseEnter);
                kvp.Key.MouseLeave += new MouseEventHandler(kb_MouseLeave);
                kvp.Key.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
            }
        }

        #endregion

        #region mouse_event

        // mouse leave = set button to default color
        // not in hotkey = never reach anonymous delegate
        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton Senders = sender as KeyButton;
            // Only unpinned keys lose their hover preview. Keys with a Tag keep their assigned
            // colour.
            if (Senders.Tag == null)
            {
                Senders.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }
        }
        // if is in modify mode
        private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton Senders = sender as KeyButton;
            // Tag set means the key carries an assigned colour, so hover must not overwrite it.
            // The preview uses the colour of the hotkey being edited. Any other Type leaves the
            // background unchanged.
            if (Senders.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case (Hotkey.HotkeyType.Macro):
                        Senders.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;
                    case (Hotkey.HotkeyType.Message):
                        Senders.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;
                    case (Hotkey.HotkeyType.Disabled):
                        Senders.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;
                    case (Hotkey.HotkeyType.Launcher):
                        Senders.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                }
            }
        }

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        // when hotkey array change at 1st page, this function is called
        // this function can also be called by the UI itself when kblayout renew its layout
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears colours and Tags left by the previous hotkey or profile before the current
            // profile is repainted.
            UI_Reset_Color();   //start with making a clean slate 

            // DataContext must be null or a Hotkey, since anything else makes the cast throw. When
            // it is null, m_Hotkey keeps its previous value.
            if ((Hotkey)this.DataContext != null)
            {
                m_Hotkey = (Hotkey)this.DataContext;

                // check all element in hotkey_array that is inside the current profile
                foreach (Hotkey hotkeyElement in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    // Disabled entries are drawn from their DisabledKeyInfo list instead of
                    // HotkeyKeyCode.
                    if (hotkeyElement.Type != Hotkey.HotkeyType.Disabled)   // excluding disabled key (because it does not have keycode), process it in "else statement"
                    {
                        // UI_ChangeKbLayoutColor indexes the map directly and throws for codes
                        // that have no button here. The ContainsKey guards keep such hotkeys from
                        // reaching it.
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hotkeyElement.HotkeyKeyCode.GetFlagAndValue()))   // only change their button if the uxtext label is in our created map (to prevent for example Media control being changed in kbLayout)
                        {
                            UI_ChangeKbLayoutColor(hotkeyElement.HotkeyKeyCode.GetFlagAndValue(), hotkeyElement.Type);
                        }
                    }
                    else    // this is the disabled key to change in kblayout
                    {
                        foreach (int disableKeyInfo in hotkeyElement.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)disableKeyInfo))
                            {
                                UI_ChangeKbLayoutColor((uint)disableKeyInfo, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }

                // create/change the current macro text info for the onto be changed key
                uint hotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
                // Remembered so the next UI_ChangeToNewHotkey can repaint this button back to
                // default.
                m_UI_CurrentHotkeyKeyInfo = hotkeyKeyInfo;
            }
        }

        // reset the color kblayout to the original state (eg when hotkey index change)
        public void UI_Reset_Color()
        {
            foreach (KeyValuePair<uint, KeyButton> kvpInfoToLayout in m_MapKeyInfoToKbLayout)
            {
                kvpInfoToLayout.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                kvpInfoToLayout.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                kvpInfoToLayout.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                // A null Tag lets the hover handlers recolour the button again.
                kvpInfoToLayout.Value.Tag = null;
            }
        }

        // 1. reset the previous color kblayout - at (this.m_Hotkey_KeyInfo) position to default color
        // 2. change the new color kblayout - at (hotkeyKeyInfo) position to new hotkey change color
        // 3. Change the m_Hotkey_KeyInfo variable to new value
        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            //step 1
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_UI_CurrentHotkeyKeyInfo))
            {
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].Tag = null;
            }

            // step 2
            UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);

            // step 3
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }

        //change color of kblayout (when onto be changed button "keyInfo" whose type is "hotkeyType"
        private void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // Precondition: newHotkeyInfo must be a key of the map. The Tag is set first and only
            // the default branch clears it again.
            m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true;   // prevent mouse enter & leave change
            switch (hotkeyType)
            {
                case (Hotkey.HotkeyType.Macro):
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MACRO__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_MACRO__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.macro;
                    break;
                case (Hotkey.HotkeyType.Message):
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MESSAGE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_MESSAGE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.message;
                    break;
                case (Hotkey.HotkeyType.Disabled):
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                    break;
                case (Hotkey.HotkeyType.Launcher):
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

        #region independend function to help simplify work

        /* this function is used mainly for determining whether we need to put "00000001" AND 8 bit keyvalue
         * e.g (prtlck is 00000001 00101100) but A is (00000000 01000001)
         * NOTICE! Enter is also in the flag "00000001" -> prtlck is 00000001 00101100 and Enter is 00000001 00001101*/
        private int DetFlagFromKbLayout(KeyButton input)
        {
            // These are exactly the buttons whose map values exceed 255, so the returned flag
            // matches the high byte of their codes.
            if (input == this.Numpad_Enter || input == this.Insert || input == this.Delete || input == this.PageUp || input == this.PageDown || input == this.Arrow_Up || input == this.Arrow_Down || input == this.Arrow_Left || input == this.Arrow_Right)
            {
                return 1;
            }
            return 0;
        }

        // check if the key info exist in the hotkey array (inside the current profile)
        private bool ExistInHotkey(uint KeyInfo)
        {
            // With no profiles there is nothing to match, and the profile indexing below is
            // skipped.
            if (m_Setting.Profiles.Count == 0)
            {
                return false;
            }

            // A result of 0 from Exist is treated as not present.
            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                return false;
            }
            return true;
        }

        // check if the key info exist in the DISABLED KEY key array in hotkey array (inside the current profile)
        private bool ExistInDisabledKey(uint KeyInfo)
        {
            foreach (Hotkey hotkeyElement in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                // Every Disabled-type hotkey in the profile is examined.
                if (hotkeyElement.Type == Hotkey.HotkeyType.Disabled)  //this to make loop stop when reach other button like timeout circle 
                {
                    if (hotkeyElement.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region keyboard eventhanhder

        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender must be a button in the map, otherwise the indexer throws
            // KeyNotFoundException.
            uint key = m_MapKbLayoutToKeyInfo[(KeyButton)sender];

            if (this.ExistInHotkey(key) == false)   // key is not in hotkey list
            {
                // While a Disabled hotkey is being edited, a click toggles the key in its list. A
                // fifth key is refused because the list is capped at 4, and the click then changes
                // nothing.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)    //disable key
                {
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)key))    // Existing
                    {
                        m_MapKeyInfoToKbLayout[key].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[key].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[key].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[key].Tag = null;
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)key);
                    }
                    else if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)     // non existing
                    {
                        m_MapKeyInfoToKbLayout[key].RectBackground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[key].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                        m_MapKeyInfoToKbLayout[key].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                        // Pinned through the Tag so the hover handlers do not undo the red.
                        m_MapKeyInfoToKbLayout[key].Tag = true;       // to prevent mouse enter and leave changing (since the color will be changed manually by mouse click) 
                        m_Hotkey.DisabledKey.AddDisabledKey((int)key);
                    }
                }
                else if (this.ExistInDisabledKey(key) == false) // to modify the color of normal hotkey button in kblayout;
                {
                    // Repaints the previous key before colouring the new one, so only one key
                    // shows the selected hotkey.
                    UI_ChangeToNewHotkey(key, m_Hotkey.Type);

                    // needed to change the selected hotkey info so that user can reset to hotkey button in kblayout after clicked it
                    m_Hotkey.HotkeyKeyCode.KeyFlag = (int)key >> 8;
                    m_Hotkey.HotkeyKeyCode.KeyValue = key & 0xFF;
                }
            }
            else if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(key) == m_Setting.SelectedHotkeyIndex)        // if the clicked element is bitwised same to the current selected in listbox
            {
                m_MapKeyInfoToKbLayout[key].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[key].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[key].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[key].Tag = null;

                // needed to change the selected hotkey info so that user can reset to hotkey button in kblayout after clicked it
                m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                m_Hotkey.HotkeyKeyCode.KeyValue = 0;
            }

            // Runs on every click, including clicks that changed nothing.
            m_Setting.Save();
        }
        #endregion

        /// <summary>
        /// The hidden TextBox is bound OneWay to Type, so a text change signals that the hotkey's
        /// type changed and the key is recoloured to match.
        /// </summary>
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Hotkeys whose code has no button here are not drawn.
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))   // only change their button if the uxtext label is in our created map (to prevent for example Media control being changed in kbLayout)
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }

        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        // this is used in "hotkey advance setting" - button_clear_all_key (to clear all "red" key on kblayout, they cant reach this class)
        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
            // The text "CLEAR" is the signal to drop all disabled keys of the current hotkey.
            // Codes with no button here are skipped.
            if (((TextBox)sender).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach((keyinfo) =>   // anonymous method, for every key info in list, do the following
                {
                    if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }
                });
                // The list is cleared only after ForEach has finished, so the list is not modified
                // while ForEach is walking it.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }

        }
    }
}
