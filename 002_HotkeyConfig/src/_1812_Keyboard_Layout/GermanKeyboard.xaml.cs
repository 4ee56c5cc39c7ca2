/*
 * Draws a German keyboard whose keys stand for key-info codes, and lets the user pick the key for
 * the hotkey set as the control's DataContext. The constructor pairs each mapped KeyButton with a
 * code in a two-way map and hooks hover and click handlers to it. When the DataContext changes,
 * all keys are reset and then painted with the colors of the selected profile's hotkeys and
 * disabled keys. A click either toggles the key in a disabled-type hotkey's list or moves the
 * current hotkey onto it, and the shared Setting is saved after each click. A key whose Tag is
 * true counts as painted, so hover effects leave it alone.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Hotkey_Config.Data;
using System.Windows;
using System;

namespace Hotkey_Config._1812_Keyboard_Layout
{
    /// <summary>
    /// Interaction logic for GermanKeyboard.xaml
    /// </summary>
    public partial class GermanKeyboard : UserControl
    {
        #region GLOBAL VARIABLE
        /// <summary>
        /// Hotkey being edited. It starts as an empty Hotkey so the handlers have an object before
        /// any DataContext arrives. It keeps its last value when the DataContext becomes null.
        /// </summary>
        Hotkey m_Hotkey = new Hotkey();

        /// <summary>
        /// Background of unassigned keys; also used to reset a key.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// Per-type brushes. Each one is used both as the background and as the text foreground of
        /// a key painted for that type.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(255, 73, 112, 1));
        /// <summary>
        /// Text color of unassigned keys.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);

        /// <summary>
        /// Button-to-code map filled in the constructor; it gives the code of a clicked button.
        /// </summary>
        Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        /// <summary>
        /// Reverse of the map above, so codes held by hotkeys can find their button. A code not in
        /// it, such as 0, has no button.
        /// </summary>
        Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;

        /// <summary>
        /// Code of the key last recorded as the current hotkey, so UI_ChangeToNewHotkey can clear
        /// that key before painting another. It starts at 0, which has no button.
        /// </summary>
        uint m_UI_CurrentHotkeyKeyInfo;
        /// <summary>
        /// Shared settings holding the profiles and the selected profile and hotkey indexes; looked
        /// up once in the constructor.
        /// </summary>
        Setting m_Setting;
        #endregion

        #region CONSTRUCTOR
        public GermanKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            // Must run first, so the named buttons exist before they are moved and mapped.
            InitializeComponent();

            // Switch WinKey and Fn key location to make sure location is correct.
            if (isChangeWinAndFnKeyLocation)
            {
                // Both buttons are removed before either is inserted, so the insert indexes count
                // only the remaining children. Right_Win goes in at 1 before Fn goes in at 6, so
                // index 6 already counts Right_Win.
                row_6.Children.Remove(Right_Win);
                row_6.Children.Remove(Fn);

                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(6, Fn);
            }

            // FindResource throws if the resource is missing. The casts throw if the main window
            // is not a MainWindow or if the resource is not a Setting.
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");

            #region Map Kb to keyInfo

            // Assign "keyInfo value" to each "uxKey button" 
            // keyInfo = [FLags][Value]
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>
            {
                {ESC          ,  27},// * 
                {F1           , 112},// * F1
                {F2           , 113},// * F2
                {F3           , 114},// * F3
                {F4           , 115},// * F4 
                {F5           , 116},// * F5
                {F6           , 117},// * F6
                {F7           , 118},// * F7
                {F8           , 119},// * F8
                {F9           , 120},// * F9
                {F10          , 121},// * F10
                {F11          , 122},// * F11
                {F12          , 123},// * F12

                {PrtLck       ,  44}, // PrtSc
                {ScrLck       , 145}, // ScrLck
                {Pause        ,  19}, // Pause

                {Tilde        , 220}, // `
                {_1           ,  49}, // 1
                {_2           ,  50}, // 2
                {_3           ,  51}, // 3
                {_4           ,  52}, // 4
                {_5           ,  53}, // 5
                {_6           ,  54}, // 6
                {_7           ,  55}, // 7
                {_8           ,  56}, // 8
                {_9           ,  57}, // 9
                {_0           ,  48}, // 0
                {Minus        , 219}, // -
                {Plus         , 221}, // +
                {Backspace    ,   8}, // Back Space

                {Tab          ,   9}, // Tab
                {Q            ,  81},
                {W            ,  87},
                {E            ,  69},
                {R            ,  82},
                {T            ,  84},
                {Y            ,  89},
                {U            ,  85},
                {I            ,  73},
                {O            ,  79},
                {P            ,  80},
                {Open_Bracket ,  186}, // [
                {Close_Bracket,  187}, // ]
                {Back_Slash   ,  191}, // \

                {CapsLck      ,  20},
                {A            ,  65},
                {S            ,  83},
                {D            ,  68},
                {F            ,  70},
                {G            ,  71},
                {H            ,  72},
                {J            ,  74},
                {K            ,  75},
                {L            ,  76},
                {Semicolon    , 192}, // ;
                {Apostrophe   , 222}, // '
                {Enter        , 13},  // Enter kEnter

                {Left_Shift   , 160}, // kLShiftKeyInputCode 
                {Z            ,  90},
                {X            ,  88},
                {C            ,  67},
                {V            ,  86},
                {B            ,  66},
                {N            ,  78},
                {M            ,  77},
                {LT           ,  188}, // <
                {GT           ,  190}, // >
                {Question_Mark,  189}, // /
                {Right_Shift  , 161}, // kRShiftKeyInputCode 

                {Left_Ctrl    , 162}, // kLCtrlKeyInputCode
                {Left_Alt     , 164}, // kAltKeyInputCode 
                {Space        ,  32}, // Space
                {Right_Alt    , 165}, // kAltKeyInputCode 
                {Right_Win    ,  91}, // Win
                {Menu         ,  93}, // Menu
                {Right_Ctrl   , 163}, // kRCtrlKeyInputCode
          
                {Arrow_Up     , 294},
                {Arrow_Left   , 293},
                {Arrow_Down   , 296},
                {Arrow_Right  , 295},

                {Insert       , 301}, // Insert
                {Home         , 292}, // Home
                {PageUp       , 289}, // PgUp
                {Delete       , 302}, // Delete
                {End          , 291}, // End
                {PageDown     , 290}  // PgDn       
            };
            // Each code holds a flag in the high byte and a value in the low byte; Arrow_Up's 294
            // is flag 1, value 38. Add throws on a repeated code, so every code in the map must be
            // unique.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();
            foreach (var element in m_MapKbLayoutToKeyInfo)
            {
                m_MapKeyInfoToKbLayout.Add(element.Value, element.Key);

                // Only mapped buttons get handlers. Fn is not in the map and gets none.
                element.Key.MouseEnter += kb_MouseEnter;
                element.Key.MouseLeave += kb_MouseLeave;
                element.Key.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
            }
            #endregion

        }

        /// <summary>
        /// Restores the blank background only for untagged keys, so painted keys keep their colors
        /// when the mouse leaves.
        /// </summary>
        void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton thisKey = sender as KeyButton;

            if (thisKey.Tag == null)
            {
                thisKey.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }

        }
        /// <summary>
        /// Previews the current hotkey's type color on untagged keys. A type outside the four
        /// listed leaves the key unchanged.
        /// </summary>
        void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton thisKey = sender as KeyButton;
            if (thisKey.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        thisKey.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;
                    case Hotkey.HotkeyType.Message:
                        thisKey.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;
                    case Hotkey.HotkeyType.Disabled:
                        thisKey.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        thisKey.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Colors are reset first, so keys painted for the previous hotkey don't linger. With a
        /// null DataContext only the reset happens, and m_Hotkey keeps its old object. The cast
        /// throws if the DataContext is not a Hotkey.
        /// </summary>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UI_Reset_Color();

            if ((Hotkey)(this.DataContext) != null)
            {
                m_Hotkey = (Hotkey)(this.DataContext);

                #region Color existing hotkeys & disabled keys
                // Paints every hotkey of the selected profile. Non-disabled types are painted at
                // their own key code, and disabled types at each key in their list. Codes with no
                // button on this layout are skipped.
                foreach (Hotkey element in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    if (element.Type != Hotkey.HotkeyType.Disabled) // Hotkey is not disabled type 
                    {
                        if (m_MapKeyInfoToKbLayout.ContainsKey(element.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(element.HotkeyKeyCode.GetFlagAndValue(), element.Type);
                        }
                    }
                    else // Hotkey is in disable type 
                    {
                        foreach (var foo in element.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)foo))
                            {
                                UI_ChangeKbLayoutColor((uint)foo, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }
                #endregion

                #region Color current hotkey

                // The code is only recorded here, not painted. The record lets the next
                // UI_ChangeToNewHotkey clear this key.
                uint currentKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
                m_UI_CurrentHotkeyKeyInfo = currentKeyInfo;
                #endregion

            }
        }

        #region UI HELPER FUNCTION
        /// <summary>
        /// Sets every mapped key to a blank background, white text, normal style and no Tag, which
        /// makes each key take hover previews again.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (var element in m_MapKeyInfoToKbLayout)
            {
                element.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                element.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                element.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                element.Value.Tag = null;
            }
        }
        /// <summary>
        /// The previously recorded key is cleared first; that step is skipped when the code has no
        /// button, such as 0. Then the new key is painted and its code recorded. If the old and new
        /// codes are equal, the key is cleared and then repainted.
        /// </summary>
        void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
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
        void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // The code must be in the map, or the indexer throws KeyNotFoundException. The Tag is
            // set before the switch, and only the default branch clears it again, so an unlisted
            // type leaves the key blank and open to hover.
            m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true; // add tag to do not change it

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
        /// if the KeyButton is in numpad 
        /// This function will return flag (as 0x01) for HTK_Mouse & HTK_Key.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        int DetFlagFromKbLayout(KeyButton input)
        {
            // Buttons are matched by reference to the eight named ones; any other button yields 0.
            if (input == Insert || input == Delete || input == PageUp || input == PageDown ||
                input == Arrow_Up || input == Arrow_Down ||
                input == Arrow_Left || input == Arrow_Right)
            {
                return 1; // return flag (0x01) because the input is in numpad
            }

            return 0;
        }
        /// <summary>
        /// This function determine if the hotkey exist.
        /// </summary>
        /// <param name="KeyInfo">"key info" for hotkey(send mouse/send keyboard) ONLY (which means, it does not have to be "key info" for disable key)</param>
        /// <returns></returns>
        bool ExistInHotkey(uint KeyInfo)
        {
            #region If there are no profiles return false
            // Guards the profile indexing below when no profile exists.
            if (m_Setting.Profiles.Count == 0)
            {

                return false;
            }
            #endregion

            // Any nonzero result of the profile's Exist counts as a match.
            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) != 0)
            {

                return true;
            }
            else
            {

                return false;
            }
        }
        bool ExistInDisabledKey(uint KeyInfo)
        {
            // Scans only the disabled-type hotkeys of the selected profile. The code is cast to
            // int because those lists hold int.
            foreach (Hotkey element in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (element.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (element.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                    {
                        return true;
                    }
                }
            }
            // return false by default
            return false;
        }

        #endregion

        #region KeyButton events
        void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // The cast and the lookup hold because this handler is attached only to mapped
            // buttons.
            uint newKeyInfo = m_MapKbLayoutToKeyInfo[(KeyButton)sender];

            if (!ExistInHotkey(newKeyInfo)) /* Hotkey does NOT exist, so the main window should do: (i)Change keyboard layout color */
            {
                // A disabled-type hotkey toggles the key in its own list. A listed key is cleared
                // and removed. An unlisted key is painted and added only while the list holds
                // fewer than 4, so a fifth click does nothing.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled) // If hotkey is disabled key 
                {
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)newKeyInfo))
                    {
                        m_MapKeyInfoToKbLayout[newKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[newKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[newKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[newKeyInfo].Tag = null;
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)newKeyInfo);
                    }
                    else
                    {
                        if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                        {
                            m_MapKeyInfoToKbLayout[newKeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[newKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[newKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                            m_MapKeyInfoToKbLayout[newKeyInfo].Tag = true;
                            m_Hotkey.DisabledKey.AddDisabledKey((int)newKeyInfo);
                        }
                    }
                }
                else if (!ExistInDisabledKey(newKeyInfo)) // otherwise 
                {
                    // For other types, a key already disabled by any disabled-type hotkey can't be
                    // chosen. Otherwise the code is split: 294 gives KeyFlag 294 >> 8 = 1 and
                    // KeyValue 294 & 0xFF = 38, and 65 gives flag 0 and value 65.
                    UI_ChangeToNewHotkey(newKeyInfo, m_Hotkey.Type);
                    m_Hotkey.HotkeyKeyCode.KeyFlag = (int)newKeyInfo >> 8;
                    m_Hotkey.HotkeyKeyCode.KeyValue = newKeyInfo & 0xFF;
                }
            }
            else /* Hotkey exist, so that key cannot be selected !!! */
            {
                // A key already used by a hotkey can only be released, and only when Exist returns
                // the selected hotkey index. Releasing clears the key and sets the code to flag 0,
                // value 0. Keys held by other hotkeys stay as they are.
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(newKeyInfo) == m_Setting.SelectedHotkeyIndex)
                {
                    m_MapKeyInfoToKbLayout[newKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[newKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[newKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[newKeyInfo].Tag = null;
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;

                }
            }

            // Saved after every click, including clicks that changed nothing.
            m_Setting.Save();
        }
        #endregion

        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Repaints the current key in the hotkey's type color when the type text changes. A
            // released hotkey's code of 0 has no button and is skipped.
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }

        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only writes the current disabled-key count to the console; no state changes.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);

            // Acts only on the exact, case-sensitive text CLEAR. The keys are unpainted before
            // Clear, because afterwards the list is empty and can no longer name them.
            if (((TextBox)sender).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach((keyinfo) =>
                {
                    if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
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
    }
}
