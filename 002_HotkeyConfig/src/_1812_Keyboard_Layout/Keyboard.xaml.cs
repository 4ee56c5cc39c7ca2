/*
 * Draws an on-screen keyboard and colors each key button by how the selected profile's hotkeys use
 * it, and lets clicks assign, clear or block keys for the hotkey bound as DataContext. The
 * constructor builds two dictionaries that map each KeyButton to a packed key code and back. When
 * DataContext changes, every key is reset, then each hotkey of the selected profile paints its
 * trigger key, or a Disabled hotkey paints its blocked keys. A Tag of true marks a painted button
 * so hover previews skip it, and every click updates m_Hotkey and the visuals, then saves the
 * shared Setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Hotkey_Config.Data;

namespace Hotkey_Config._1812_Keyboard_Layout
{
    /// <summary>
    /// Interaction logic for Keyboard.xaml
    /// </summary>

    public partial class Keyboard : UserControl
    {
        /// <summary>
        /// Hotkey being edited. It starts as an empty Hotkey so the hover and click handlers can
        /// read its Type before any binding, and it is replaced whenever a non-null DataContext
        /// arrives.
        /// </summary>
        Hotkey m_Hotkey = new Hotkey();
        /// <summary>
        /// One brush per hotkey type, plus a transparent default and white label text; the same
        /// instances serve as hover fill, painted fill and painted label color.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C3EF22"));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#789E00"));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#940012"));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#497001"));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Button-to-code map filled in the constructor. Codes below 0x100 carry flag 0, while
        /// arrows, Insert, Home, PageUp, Delete, End and PageDown are stored as (1&lt;&lt;8)+value.
        /// For example, Arrow_Up is 256+38 = 294, which the click handler splits back into flag 1
        /// and value 38.
        /// </summary>
        Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        /// <summary>
        /// Inverse of the map above, built from it in the constructor, and used to find the button
        /// to paint for a given code.
        /// </summary>
        Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;
        /// <summary>
        /// Packed code of the key last painted as the bound hotkey's trigger; UI_ChangeToNewHotkey
        /// restores this key to default before painting a new one.
        /// </summary>
        uint m_UI_CurrentHotkeyKeyInfo;
        /// <summary>
        /// Shared settings; its selected profile and selected hotkey index drive both painting and
        /// the conflict checks on click.
        /// </summary>
        Setting m_Setting;



        /// <summary>
        /// The optional flag moves two buttons within the sixth row before the maps are built; the
        /// maps hold the same button instances, so only their position changes.
        /// </summary>
        public Keyboard(Boolean isChangeWinAndFnKeyLocation = false)
        {
            InitializeComponent();

            //This is for 1405p keyboard layout.
            if (isChangeWinAndFnKeyLocation)
            {
                // Both buttons are removed first so that Insert indexes 1 and 6 apply to the row
                // without them; Right_Win is inserted before Fn, so Fn's index 6 counts the
                // re-inserted Right_Win.
                row_6.Children.Remove(Right_Win);
                row_6.Children.Remove(Fn);

                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(6, Fn);
            }

            // Requires Application.Current.MainWindow to be a MainWindow with a HotkeySettings
            // resource of type Setting; otherwise the cast or lookup fails here in the
            // constructor.
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");

            //Handling Special Hotkey Mapping.
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>
            {
                {ESC            ,   0x1B},
                {F1             ,   0x70},
                {F2             ,   0x71},
                {F3             ,   0x72},
                {F4             ,   0x73},
                {F5             ,   0x74},
                {F6             ,   0x75},
                {F7             ,   0x76},
                {F8             ,   0x77},
                {F9             ,   0x78},
                {F10            ,   0x79},
                {F11            ,   0x7A},
                {F12            ,   0x7B},
                {PrtLck         ,   0x2C},
                {ScrLck         ,   0x91},
                {Pause          ,   0x13},


                {Tilde          ,   0xC0},
                {_1             ,   0x31},
                {_2             ,   0x32},
                {_3             ,   0x33},
                {_4             ,   0x34},
                {_5             ,   0x35},
                {_6             ,   0x36},
                {_7             ,   0x37},
                {_8             ,   0x38},
                {_9             ,   0x39},
                {_0             ,   0x30},
                {Minus          ,   0xBD},
                {Plus           ,   0xBB},
                {Backspace      ,   0x08},
                
                {Tab            ,   0x09},
                {Q              ,   0x51},
                {W              ,   0x57},
                {E              ,   0x45},
                {R              ,   0x52},
                {T              ,   0x54},
                {Y              ,   0x59},
                {U              ,   0x55},
                {I              ,   0x49},
                {O              ,   0x4F},
                {P              ,   0x50},
                {Open_Bracket   ,   0xDB},
                {Close_Bracket  ,   0xDD},
                {Back_Slash     ,   0xDC},

                {CapsLck        ,   0x14},
                {A              ,   0x41},
                {S              ,   0x53},
                {D              ,   0x44},
                {F              ,   0x46},
                {G              ,   0x47},
                {H              ,   0x48},
                {J              ,   0x4A},
                {K              ,   0x4B},
                {L              ,   0x4C},
                {Semicolon      ,   0xBA},
                {Apostrophe     ,   0xDE},
                {Enter          ,   0x0D},

                {Left_Shift     ,   0xA0},
                {Z              ,   0x5A},
                {X              ,   0x58},
                {C              ,   0x43},
                {V              ,   0x56},
                {B              ,   0x42},
                {N              ,   0x4E},
                {M              ,   0x4D},
                {LT             ,   0xBC},
                {GT             ,   0xBE},
                {Question_Mark  ,   0xBF},
                {Right_Shift    ,   0xA1},
                {Left_Ctrl      ,   0xA2},
                {Left_Alt       ,   0xA4},
                {Space          ,   0x20},
                {Right_Alt      ,   0xA5},
                {Right_Win      ,   0x5B},
                {Menu           ,   0xE2},
                {Right_Ctrl     ,   0xA3},
                {Arrow_Up      ,  (1<<8) + 38},
                {Arrow_Left    ,  (1<<8) + 37},
                {Arrow_Down    ,  (1<<8) + 40},
                {Arrow_Right   ,  (1<<8) +  39},


                {Insert ,  (1<<8) + 45},
                {Home ,  (1<<8) + 36},
                {PageUp ,  (1<<8) + 33},


                {Delete ,  (1<<8) + 46},
                {End ,  (1<<8) + 35},
                {PageDown ,  (1<<8) + 34},


            };


            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();

            // Only buttons listed in the map get hover handlers and can later be painted or
            // clicked through the maps.
            foreach (KeyValuePair<KeyButton, uint> entry in m_MapKbLayoutToKeyInfo)
            {
                // Add throws on a repeated code, so the constructor fails unless every button has
                // a distinct code.
                m_MapKeyInfoToKbLayout.Add(entry.Value, entry.Key);

                KeyButton kb = entry.Key;

                kb.MouseEnter += kb_MouseEnter;
                kb.MouseLeave += kb_MouseLeave;
            }



        }

        /// <summary>
        /// Clears the hover fill only on buttons whose Tag is null, so keys painted for a hotkey
        /// keep their color when the pointer leaves.
        /// </summary>
        void kb_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            KeyButton kb = sender as KeyButton;

            if (kb.Tag == null)
            {
                kb.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }

        }

        /// <summary>
        /// Previews the bound hotkey's type color on an unpainted button; a type not in the switch
        /// leaves the background unchanged.
        /// </summary>
        void kb_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

            KeyButton kb = sender as KeyButton;

            if (kb.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        kb.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;

                    case Hotkey.HotkeyType.Message:
                        kb.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;

                    case Hotkey.HotkeyType.Disabled:
                        kb.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;

                    case Hotkey.HotkeyType.Launcher:
                        kb.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                }
            }
        }




        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Repaints the whole layout for the newly bound hotkey. Resetting first removes marks left
        /// by the previous binding, and then every hotkey of the selected profile is painted, not
        /// just the bound one.
        /// </summary>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UI_Reset_Color();

            // When DataContext becomes null, the keys stay reset and m_Hotkey keeps its previous
            // value.
            if ((Hotkey)this.DataContext != null)
            {
                m_Hotkey = (Hotkey)this.DataContext;


                // A non-Disabled hotkey paints its trigger key in its type's colors, while a
                // Disabled hotkey paints each of its blocked keys with the Disabled brush.
                foreach (Hotkey key in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    if (key.Type != Hotkey.HotkeyType.Disabled)
                    {
                        // Codes absent from the layout are skipped, because UI_ChangeKbLayoutColor
                        // indexes the map directly and would throw on them.
                        if (m_MapKeyInfoToKbLayout.ContainsKey(key.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(key.HotkeyKeyCode.GetFlagAndValue(), key.Type);
                        }
                    }

                    else
                    {
                        foreach (Int32 val in key.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)val))
                            {
                                UI_ChangeKbLayoutColor((uint)val, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }


                // Recorded so the next trigger change can restore this key before painting
                // another.
                uint hotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();

                m_UI_CurrentHotkeyKeyInfo = hotkeyKeyInfo;



            }
        }

        /// <summary>
        /// Returns every mapped button to transparent fill, white label, normal style and a null
        /// Tag; the null Tag is what re-enables hover previews on it.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (KeyValuePair<uint, KeyButton> entry in m_MapKeyInfoToKbLayout)
            {
                entry.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                entry.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                entry.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                entry.Value.Tag = null;
            }

        }
        /// <summary>
        /// Moves the bound hotkey's mark. The previously recorded key, if it is on the layout, goes
        /// back to default, then the new key is painted and recorded. newHotkeyInfo must be a code
        /// in the map.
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

        /// <summary>
        /// Paints one key for a hotkey type, and the caller must pass a code present in the map or
        /// the indexer throws. Tag is set to true first and only the default branch sets it back to
        /// null, so an unlisted type leaves the key looking and acting unpainted.
        /// </summary>
        void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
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
        /// Returns 1 for the eight buttons listed and 0 for any other button.
        /// </summary>
        int DetFlagFromKbLayout(KeyButton input)
        {
            if (input == Insert || input == Delete || input == PageUp || input == PageDown ||
                input == Arrow_Up || input == Arrow_Down || input == Arrow_Left || input == Arrow_Right)
                return 1;

            return 0;
        }

        /// <summary>
        /// True when the selected profile's Exist gives a nonzero result for the code; with an
        /// empty profile list it returns false without reading SelectedProfileIndex.
        /// </summary>
        private Boolean ExistInHotkey(uint KeyInfo)
        {
            if (m_Setting.Profiles.Count == 0)
                return false;

            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
                return false;

            return true;


        }

        /// <summary>
        /// True when any Disabled hotkey in the selected profile, including the one being edited,
        /// already blocks the code.
        /// </summary>
        private Boolean ExistInDisabledKey(uint KeyInfo)
        {
            // Every hotkey of Disabled type is checked.
            foreach (Hotkey key in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (key.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (key.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo)) return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Handles a click on a mapped button, then saves. If the bound hotkey is Disabled, the key
        /// is toggled in its blocked list; otherwise the trigger moves to this key. A key that is
        /// already the selected hotkey's own trigger is unassigned instead.
        /// </summary>
        private void Keyboard_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            KeyButton curKB = (KeyButton)sender;
            // The indexer throws for a button that is not in the map, so this handler only works
            // on mapped buttons.
            uint hotkeyKeyInfo = this.m_MapKbLayoutToKeyInfo[curKB];

            // A key already used as a trigger by some hotkey in the selected profile is never
            // blocked or taken as a new trigger here.
            if (!ExistInHotkey(hotkeyKeyInfo))
            {
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    // Clicking a key this hotkey already blocks unblocks it and restores its
                    // default look.
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)hotkeyKeyInfo))
                    {

                        m_MapKeyInfoToKbLayout[hotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[hotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[hotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[hotkeyKeyInfo].Tag = null;

                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)hotkeyKeyInfo);
                    }
                    else
                    {
                        // At most four keys can be blocked per hotkey. With three blocked, a click
                        // adds the fourth and Count becomes 4, so later clicks on new keys do
                        // nothing.
                        if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                        {
                            m_MapKeyInfoToKbLayout[hotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[hotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[hotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                            m_MapKeyInfoToKbLayout[hotkeyKeyInfo].Tag = true;

                            m_Hotkey.DisabledKey.AddDisabledKey((int)hotkeyKeyInfo);
                        }
                    }



                }
                else
                {
                    // A key blocked by any Disabled hotkey cannot become a trigger, so the click
                    // is ignored.
                    if (!ExistInDisabledKey(hotkeyKeyInfo))
                    {
                        UI_ChangeToNewHotkey(hotkeyKeyInfo, m_Hotkey.Type);


                        // Splits the packed code into two fields. Arrow_Left is 256+37 = 293,
                        // which gives KeyFlag 1 (293 >> 8) and KeyValue 37 (293 & 0xFF), while the
                        // Q key, 0x51, gives flag 0 and value 0x51.
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)(hotkeyKeyInfo >> 8);
                        m_Hotkey.HotkeyKeyCode.KeyValue = hotkeyKeyInfo & 0xFF;

                    }
                }
            }

            else
            {
                // Only the selected hotkey's own trigger is cleared, so clicking a trigger owned
                // by another hotkey changes nothing. The result of Exist is compared directly with
                // SelectedHotkeyIndex.
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(hotkeyKeyInfo) == m_Setting.SelectedHotkeyIndex)
                {
                    m_MapKeyInfoToKbLayout[hotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[hotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[hotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[hotkeyKeyInfo].Tag = null;

                    // Zeroing both fields unassigns the trigger key from the bound hotkey.
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }

            }
            // Settings are saved after every click, including clicks that changed nothing.
            m_Setting.Save();
        }

        /// <summary>
        /// When this text box's text changes, the bound hotkey's trigger key is repainted in the
        /// colors of its current type; a code not on the layout is skipped.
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
            // Writes the blocked-key count to the console and changes no state.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
            // The text "CLEAR" resets every blocked key to the default look and empties the list.
            // Values not on the layout are skipped.
            if (((TextBox)sender).Text.Equals("CLEAR"))
            {
                // Each listed code is reset before the list is cleared, since clearing first would
                // lose the record of which buttons need resetting.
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
