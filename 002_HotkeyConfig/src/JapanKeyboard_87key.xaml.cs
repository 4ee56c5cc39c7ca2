/*
 * Shows a clickable Japanese 87-key keyboard that lets the user pick the key for the hotkey in the
 * DataContext and color-codes every key already used in the selected profile. The constructor
 * builds a two-way map between the named KeyButton controls and numeric key info values, and
 * attaches the hover and click handlers to each button. A DataContext change repaints the whole
 * board from the shared Setting resource. Clicks change the bound Hotkey's key code or its
 * disabled-key list, then save the settings. Each button's Tag records its state: true means
 * assigned and colored, null means free; the hover handlers only repaint buttons whose Tag is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Hotkey_Config.Data;

namespace Hotkey_Config
{
    public partial class JapanKeyboard_87key : UserControl
    {
        /// <summary>
        /// Key info for each on-screen button. Values above 255 carry a flag in the high byte,
        /// which the click handler splits off with &gt;&gt; 8 and &amp; 0xFF.
        /// </summary>
        private Dictionary<KeyButton, UInt32> m_MapKbLayoutToKeyInfo;
        /// <summary>
        /// Inverse of m_MapKbLayoutToKeyInfo, filled in the constructor; every repaint looks
        /// buttons up here by key info.
        /// </summary>
        private Dictionary<UInt32, KeyButton> m_MapKeyInfoToKbLayout;

        /// <summary>
        /// Key info of the button currently painted as the edited hotkey's own key. It starts at 0,
        /// which no button maps to, so the first UI_ChangeToNewHotkey has no earlier highlight to
        /// clear.
        /// </summary>
        private UInt32 m_UI_CurrentHotkeyKeyInfo;
        /// <summary>
        /// Starts as an empty Hotkey so the hover and click handlers can read Type before any
        /// DataContext arrives. It is later replaced by the DataContext object itself, so the edits
        /// made by clicks go into that bound object.
        /// </summary>
        private Hotkey m_Hotkey = new Hotkey();
        /// <summary>
        /// Shared settings object. It supplies the profiles, the selected profile and hotkey
        /// indexes, and Save.
        /// </summary>
        private Setting m_Setting;

        /// <summary>
        /// Transparent marks a free key. Each type brush below serves both as the hover preview and
        /// as the background and text color of an assigned key.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 107, 186, 166));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(255, 144, 27, 110));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(255, 229, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(255, 242, 150, 0));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);

        public JapanKeyboard_87key()
        {
            // Must run before the map is built, because it creates the named KeyButton fields used
            // as dictionary keys.
            InitializeComponent();
            // Expects the application's main window to be a MainWindow that holds a
            // "HotkeySettings" resource of type Setting.
            m_Setting = (Setting)((MainWindow)System.Windows.Application.Current.MainWindow).FindResource("HotkeySettings");
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, UInt32>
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
                { Half, 243 },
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
                { Minus, 189 },
                { Plus, 222 },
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
                { Open_Bracket, 192 },
                { Close_Bracket, 219 },
                { Back_Slash, 226 },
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
                { Semicolon, 187 },
                { Apostrophe, 186 },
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
                { Question_Mark, 191 },
                { Right_Shift, 161 },
                { Left_Ctrl, 162 },
                { Left_Win, 91 },
                { Left_Alt, 164 },
                { Space, 32 },
                { Right_Alt, 165 },
                { Menu, 93 },
                { Right_Ctrl, 163 },
                { Arrow_Up, 294 },
                { Arrow_Left, 293 },
                { Arrow_Down, 296 },
                { Arrow_Right, 295 },
                { Insert, 301 },
                { PageUp, 289 },
                { Delete, 302 },
                { PageDown, 290 },
                { NumLck, 144 },
                { Numpad_Divid, 111 },
                { Numpad_Multiply, 106 },
                { Numpad_Minus, 109 },
                { Numpad_Plus, 107 },
                { Numpad_Enter, 269 },
                { Numpad_0, 96 },
                { Numpad_Dot, 110 },
                { Numpad_1, 97 },
                { Numpad_2, 98 },
                { Numpad_3, 99 },
                { Numpad_4, 100 },
                { Numpad_5, 101 },
                { Numpad_6, 102 },
                { Numpad_7, 103 },
                { Numpad_8, 104 },
                { Numpad_9, 105 },
                { Yen, 220 },
                { Oem6, 221 }
            };

            // If two buttons share a key info value, Add throws before the handlers below are
            // attached. That button then shows the error message and never reacts to the mouse.
            this.m_MapKeyInfoToKbLayout = new Dictionary<UInt32, KeyButton>();
            foreach (var kvp in m_MapKbLayoutToKeyInfo)
            {
                try
                {
                    m_MapKeyInfoToKbLayout.Add(kvp.Value, kvp.Key);
                    KeyButton button = kvp.Key as KeyButton;
                    button.MouseEnter += kb_MouseEnter;
                    button.MouseLeave += kb_MouseLeave;
                    button.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton keyButton = sender as KeyButton;

            // Only free keys lose their hover preview; assigned keys keep their type color.
            if (keyButton.Tag == null)
            {
                keyButton.RectBackground = __COLOR_BRUSH_DEFAULT__;
                keyButton.EnterStatic = KeyButton.MouseEnterSettings.Normal.ToString();
            }
        }

        private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton keyButton = sender as KeyButton;

            // The preview shows the color of the edited hotkey's type. A type outside the four
            // cases leaves the button unchanged.
            if (keyButton.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        keyButton.RectBackground = __COLOR_BRUSH_MACRO__;
                        keyButton.EnterStatic = KeyButton.MouseEnterSettings.Macro.ToString();
                        break;
                    case Hotkey.HotkeyType.Message:
                        keyButton.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        keyButton.EnterStatic = KeyButton.MouseEnterSettings.Message.ToString();
                        break;
                    case Hotkey.HotkeyType.Disabled:
                        keyButton.RectBackground = __COLOR_BRUSH_DISABLED__;
                        keyButton.EnterStatic = KeyButton.MouseEnterSettings.Disabled.ToString();
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        keyButton.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        keyButton.EnterStatic = KeyButton.MouseEnterSettings.Launcher.ToString();
                        break;
                }
            }
            return;
        }

        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            // Clears every button first, so no color from the previous hotkey or profile remains.
            UI_Reset_Color();

            if (((Hotkey)DataContext) != null)
            {
                m_Hotkey = (Hotkey)DataContext;
                // Paints every hotkey of the selected profile, not only the edited one, so the
                // user can see which keys are already taken.
                foreach (Hotkey hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    if (hotkey.Type != Hotkey.HotkeyType.Disabled)
                    {
                        // Key codes that map to no button are skipped, because
                        // UI_ChangeKbLayoutColor indexes the map directly and would throw.
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hotkey.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(hotkey.HotkeyKeyCode.GetFlagAndValue(), hotkey.Type);
                        }
                    }
                    else
                    {
                        // A Disabled hotkey has no single key. Each key in its disabled list is
                        // painted with the disabled color instead.
                        foreach (int disabledKeyinfo in hotkey.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)disabledKeyinfo))
                            {
                                UI_ChangeKbLayoutColor((uint)disabledKeyinfo, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }

                // Records the edited hotkey's key so the next click can clear its highlight before
                // moving it.
                m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
            }
        }




        /// <summary>
        /// Returns every mapped button to free: transparent background, white text, normal style
        /// and Tag null.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (KeyValuePair<UInt32, KeyButton> p in m_MapKeyInfoToKbLayout)
            {
                p.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                p.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                p.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                p.Value.Tag = null;
            }
        }


        /// <summary>
        /// Moves the edited hotkey's highlight. The old key is cleared first and the new one
        /// painted second, so if both are the same key it ends up painted.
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
            this.UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }

        /// <summary>
        /// The caller must pass key info that is present in the map, or the indexer throws
        /// KeyNotFoundException. For the four types the text takes the same brush as the
        /// background. Any other type undoes the Tag set at the start.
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
        /// Returns 1 for exactly the nine buttons whose map values exceed 255 (269 and 289 to 302).
        /// This matches the high byte the click handler takes with &gt;&gt; 8.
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
        /// A result of 0 from Exist is treated as "not in the profile"; any other result counts as
        /// found. With no profiles the answer is false.
        /// </summary>
        private bool ExistInHotkey(uint KeyInfo)
        {
            if (m_Setting.Profiles.Count == 0) return false;

            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                return false;
            }
            return true;
        }
        private bool ExistInDisabledKey(uint KeyInfo)
        {

            // Every Disabled-type hotkey in the profile is examined.
            foreach (Hotkey hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (hotkey.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                        return true;
                }
            }
            return false;
        }

        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Every handled sender comes from the map, so this lookup and the later indexer calls
            // with clicked_keyInfo always find their entries.
            UInt32 clicked_keyInfo = m_MapKbLayoutToKeyInfo[sender as KeyButton];

            if (this.ExistInHotkey(clicked_keyInfo))
            {
                // A key that belongs to the edited hotkey is unassigned: it is cleared and the key
                // code is set to flag 0, value 0. A key that belongs to a different hotkey is left
                // alone.
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(clicked_keyInfo) == m_Setting.SelectedHotkeyIndex)//user clicked the key of current shortcut key
                {
                    m_MapKeyInfoToKbLayout[clicked_keyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[clicked_keyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[clicked_keyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[clicked_keyInfo].Tag = null;
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }
            }
            else
            {

                // For a Disabled hotkey a click toggles the key in that hotkey's disabled list
                // instead of replacing a single key.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)clicked_keyInfo))
                    {
                        m_MapKeyInfoToKbLayout[clicked_keyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[clicked_keyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[clicked_keyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[clicked_keyInfo].Tag = null;

                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)clicked_keyInfo);
                    }
                    else
                    {
                        // The list is capped: a key is added only while fewer than 4 are listed,
                        // so a fifth click does nothing until one is removed.
                        if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                        {
                            m_MapKeyInfoToKbLayout[clicked_keyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[clicked_keyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[clicked_keyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                            m_MapKeyInfoToKbLayout[clicked_keyInfo].Tag = true;

                            m_Hotkey.DisabledKey.AddDisabledKey((int)clicked_keyInfo);

                        }
                    }
                }

                else
                {
                    // A key that some Disabled hotkey in the profile blocks cannot become a
                    // hotkey's key. Example: 294 gives KeyFlag 294 >> 8 = 1 and KeyValue 294 &
                    // 0xFF = 38, while 65 gives flag 0 and value 65.
                    if (!this.ExistInDisabledKey(clicked_keyInfo))
                    {
                        UI_ChangeToNewHotkey(clicked_keyInfo, m_Hotkey.Type);
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)clicked_keyInfo >> 8;
                        m_Hotkey.HotkeyKeyCode.KeyValue = clicked_keyInfo & 0xFF;
                    }
                }
            }

            // Runs after every click, even when none of the branches changed anything.
            m_Setting.Save();
        }
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Fires when the type text changes, and repaints the hotkey's key in the new type's
            // color. Unmapped key codes, such as flag 0 with value 0 after an unassign, are
            // skipped.
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                this.UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }

        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);

            // Only the exact, case-sensitive text "CLEAR" empties the disabled list. Any other
            // text changes only produce the console output above.
            if (((TextBox)sender).Text.Equals("CLEAR"))
            {
                // Each listed key that maps to a button is returned to the free state. Unmapped
                // values are skipped.
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach(
                    keyinfo =>
                    {
                        if (m_MapKeyInfoToKbLayout.ContainsKey((UInt32)keyinfo))
                        {
                            m_MapKeyInfoToKbLayout[(UInt32)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                            m_MapKeyInfoToKbLayout[(UInt32)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                            m_MapKeyInfoToKbLayout[(UInt32)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                            m_MapKeyInfoToKbLayout[(UInt32)keyinfo].Tag = null;
                        }
                    }
                    );
                // Runs after ForEach so the list is not changed while it is being enumerated.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }
    }
}
