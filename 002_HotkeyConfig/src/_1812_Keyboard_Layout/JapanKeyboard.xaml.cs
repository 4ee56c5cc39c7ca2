/*
 * Draws a Japanese keyboard whose key buttons are each tied to a packed key code, colours the keys
 * that the selected profile already uses, and lets the user click keys to assign or disable them
 * for the hotkey in the DataContext. The constructor builds a dictionary from buttons to codes and
 * its reverse, and attaches hover and click handlers to every mapped button. When the DataContext
 * changes, every key is reset and then recoloured from all hotkeys in the selected profile of the
 * shared "HotkeySettings" resource. Clicks edit the current hotkey's key code or its disabled-key
 * list and then save the settings. A button's Tag set to true marks it as assigned, which stops
 * hover previews from repainting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Hotkey_Config.Data;


namespace Hotkey_Config._1812_Keyboard_Layout
{
    /// <summary>
    /// JapanKeyboard.xaml 的互動邏輯
    /// </summary>
    public partial class JapanKeyboard : UserControl
    {
        /// <summary>
        /// Maps each on-screen button to its packed code, built as flag &lt;&lt; 8 | key value; the
        /// second byte holds the flag and the low byte holds the key value.
        /// </summary>
        private Dictionary<KeyButton, uint>  m_MapKbLayoutToKeyInfo;
        /// <summary>
        /// Reverse of the first map, filled in the constructor, used to find the button for a
        /// stored code; a code appears here only if its Add succeeded.
        /// </summary>
        private Dictionary<uint, KeyButton>  m_MapKeyInfoToKbLayout;
        /// <summary>
        /// Packed code of the key currently painted as the edited hotkey, so that
        /// UI_ChangeToNewHotkey can repaint it to default before painting a new one.
        /// </summary>
        private uint m_UI_CurrentHotkeyKeyInfo;
        /// <summary>
        /// Hotkey being edited; replaced from the DataContext, and its key code and disabled list
        /// are changed directly by clicks.
        /// </summary>
        private Hotkey   m_Hotkey = new Hotkey();
        /// <summary>
        /// Shared settings object taken from the main window's resources; its selected profile and
        /// hotkey indexes decide which hotkeys are checked and compared.
        /// </summary>
        private Setting  m_Setting;

        /// <summary>
        /// Brushes shared by the hover preview and by the colours of assigned keys; DEFAULT is
        /// transparent and WHITE is the normal label colour.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__      = new SolidColorBrush(Colors.Transparent);
        public SolidColorBrush __COLOR_BRUSH_MACRO__        = new SolidColorBrush(Color.FromArgb(255, 195, 239, 034));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__      = new SolidColorBrush(Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__     = new SolidColorBrush(Color.FromArgb(255, 148, 000, 018)); 
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__     = new SolidColorBrush(Color.FromArgb(255, 073, 112, 001));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);
        public JapanKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            this.InitializeComponent();

            // Moves Right_Win and Fn within the bottom row. Both are removed before either insert,
            // so indexes 1 and 8 count positions in the row after both buttons are gone.
            if (isChangeWinAndFnKeyLocation)
            {
                row_6.Children.Remove(Right_Win);
                row_6.Children.Remove(Fn);
                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(8, Fn);
            }

            // FindResource throws if the resource is missing, and the cast throws if the main
            // window is not a MainWindow, so the control needs that window already in place.
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");

            // Each entry packs a flag and a key value; with a flag of 1 and a key value of 27,
            // 1<<8|27 gives 283. Arrow and navigation keys use the Extended flag, and the other
            // keys use KeyDown.
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>
            {   
                { ESC     , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Escape   },
                { F1      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F1       },
                { F2      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F2       },
                { F3      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F3       },
                { F4      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F4       },
                { F5      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F5       },
                { F6      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F6       },
                { F7      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F7       },
                { F8      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F8       },
                { F9      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F9       },
                { F10     , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F10      },
                { F11     , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F11      },
                { F12     , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F12      },
                { PrtLck  , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Snapshot },
                { ScrLck  , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Scroll   },
                { Pause   , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Pause    },
                { Half    , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Oemtilde },
                { _1      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._1       },
                { _2      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._2       },
                { _3      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._3       },
                { _4      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._4       },
                { _5      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._5       },
                { _6      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._6       },
                { _7      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._7       },
                { _8      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._8       },
                { _9      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._9       },
                { _0      , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys._0       },
                { Minus   , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.OemMinus },
                { Plus    , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Oemplus  },
                { Backspace, (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Back    },
                { Tab , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Tab   },
                { Q , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Q       },
                { W , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.W       },
                { E , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.E       },
                { R , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.R       },
                { T , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.T       },
                { Y , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Y       },
                { U , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.U       },
                { I , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.I       },
                { O , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.O       },
                { P , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.P       },
                { Open_Bracket , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.OemOpenBrackets },
                { Close_Bracket , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.OemCloseBrackets},
                { Back_Slash , (uint)KeyCodeFlags.KeyDown<<8|193u},
                { CapsLck , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Capital},
                { A , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.A },
                { S , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.S },
                { D , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.D },
                { F , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.F },
                { G , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.G },
                { H , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.H },
                { J , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.J },
                { K , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.K },
                { L , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.L },
                { Semicolon , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Oem1 },
                { Apostrophe , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Oem7 },
                { Enter , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Enter },
                { Left_Shift, (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.LeftShift  },
                { Z , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Z                  },
                { X , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.X                  },
                { C , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.C                  },
                { V , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.V                  },
                { B , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.B                  },
                { N , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.N                  },
                { M , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.M                  },
                { LT , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.OemComma           },
                { GT , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.OemPeriod          },
                { Question_Mark , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.OemQuestion     },
                { Right_Shift, (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.RightShift },
                { Left_Ctrl, (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.LeftControl },
                { Left_Alt, (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.LeftAlt },
                { Space , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.Space },
                { Right_Alt , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.RightAlt },
                { Right_Win , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.LeftWin },
                { Right_Ctrl , (uint)KeyCodeFlags.KeyDown<<8|(uint)Keys.RightControl },
                { Arrow_Up, (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Up  },
                { Arrow_Left , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Left },
                { Arrow_Down , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Down },
                { Arrow_Right , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Right },
                { Insert , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Insert },
                { Home , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Home },
                { PageUp , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Prior },
                { Delete , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Delete },
                { End , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.End },
                { PageDown , (uint)KeyCodeFlags.Extended<<8|(uint)Keys.Next },
                { Oem6 , (uint)KeyCodeFlags.KeyDown<<8|220u }
            };

            // Built from the forward map so both maps stay consistent for every code that was
            // added.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();

            foreach (var key in m_MapKbLayoutToKeyInfo)
            {
                try
                {
                    // Add runs before the handlers are attached, so if two buttons pack to the
                    // same code it throws, the message box shows the error, and the later button
                    // gets no hover or click handlers.
                    m_MapKeyInfoToKbLayout.Add(key.Value, key.Key);
                    var kb = key.Key;
                    kb.MouseEnter +=  new MouseEventHandler(kb_MouseEnter);
                    kb.MouseLeave += new MouseEventHandler(kb_MouseLeave);
                    kb.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
                }
                catch (Exception exe)
                {
                    MessageBox.Show(exe.Message);
                }
            }           
             
        }

        /// <summary>
        /// Restores the default look on leave, but only for buttons with a null Tag, so keys
        /// already assigned keep their colours.
        /// </summary>
        void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton kb = sender as KeyButton;
            if (kb.Tag == null)
            {
                kb.RectBackground      = __COLOR_BRUSH_DEFAULT__;
                kb.EnterStatic   = "Normal";
            }
            
        }

        /// <summary>
        /// Previews, in the colour of the current hotkey's type, what a click would assign.
        /// Assigned keys are skipped, and an unlisted type leaves the button unchanged.
        /// </summary>
        void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton kb = sender as KeyButton;
            if (kb.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        kb.RectBackground    = __COLOR_BRUSH_MACRO__;
                        kb.EnterStatic = "Macro";
                        break;
                    case Hotkey.HotkeyType.Message:
                        kb.RectBackground    = __COLOR_BRUSH_MESSAGE__;
                        kb.EnterStatic = "Message";
                        break;
                    case Hotkey.HotkeyType.Disabled:
                        kb.RectBackground = __COLOR_BRUSH_DISABLED__;
                        kb.EnterStatic = "Disabled";
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        kb.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        kb.EnterStatic = "Launcher";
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
        /// Repaints the whole keyboard for the new hotkey. The reset runs first so that colours
        /// from the previous hotkey or profile do not remain. If the DataContext is null, only the
        /// reset happens and m_Hotkey keeps the old object.
        /// </summary>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UI_Reset_Color();
            if (this.DataContext != null)
            {
                m_Hotkey = (Hotkey)this.DataContext;
                var profile = m_Setting.Profiles[m_Setting.SelectedProfileIndex];

                // Paints every hotkey in the selected profile, not only the edited one. A disabled
                // hotkey paints each key in its disabled list, and any other type paints its
                // single key code.
                foreach (var hotkey in profile.Hotkeys)
                {
                    if (hotkey.Type != Hotkey.HotkeyType.Disabled)
                    {
                        // The ContainsKey guard skips codes that have no button on this layout,
                        // because UI_ChangeKbLayoutColor indexes the map directly and would throw
                        // for them.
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
                {
                    // Records the edited hotkey's own code so the next key change can restore this
                    // button first.
                    uint current_hotkey = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
                    m_UI_CurrentHotkeyKeyInfo = current_hotkey;
                }
            }
            
        }

        /// <summary>
        /// Returns every mapped button to the unassigned look. Clearing Tag lets hover previews
        /// work on the button again.
        /// </summary>
        public void UI_Reset_Color()
        {
            foreach (var key in m_MapKeyInfoToKbLayout)
            {

                key.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                key.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                key.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                key.Value.Tag = null;
            }
        }

        /// <summary>
        /// Moves the edited hotkey's highlight: the previously recorded key is restored if it is on
        /// the layout, then the new key is painted and recorded. The new code must be in the map,
        /// because the final paint indexes it directly.
        /// </summary>
        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            //back to default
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
        /// Paints one key by hotkey type and sets Tag first, so the key counts as assigned. The
        /// default branch undoes that and returns the key to normal. The code must be in the map,
        /// or the indexer throws.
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
        /// Returns the Extended flag for Insert, Delete, PageUp, PageDown and the four arrows, and
        /// KeyDown for any other button.
        /// </summary>
        private int DetFlagFromKbLayout(KeyButton input)
        {
            if (input == Insert || input == Delete || input == PageUp ||
                input == PageDown || input == Arrow_Up || input == Arrow_Down ||
                input == Arrow_Left || input == Arrow_Right)
            {
                return (int)KeyCodeFlags.Extended;
            }
            return (int)KeyCodeFlags.KeyDown;
        }

        /// <summary>
        /// Returns false when there are no profiles or when the selected profile's Exist gives 0;
        /// any other result counts as in use.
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
        /// Returns true if any Disabled-type hotkey in the selected profile, including the one
        /// being edited, lists the code. The code is compared as an int, matching how the lists
        /// store it.
        /// </summary>
        private bool ExistInDisabledKey(uint KeyInfo)
        {
            foreach (var hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                if (hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    if(hotkey.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                    {
                        return true;
                    }
                }                          
            }
            return false;
        }

        /// <summary>
        /// Handles a click on a key. It toggles membership in a Disabled hotkey's list, or moves a
        /// normal hotkey to the key, or clears the edited hotkey if it already owns the key. The
        /// settings are saved after every click, even when nothing changed.
        /// </summary>
        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            var key = m_MapKbLayoutToKeyInfo[(KeyButton)sender];

            if (!ExistInHotkey(key))
            {
                // A Disabled-type hotkey collects a list of keys rather than one key code, so
                // clicks toggle list membership here.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    // A second click on a key already in the list removes it and returns the
                    // button to its unassigned look.
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)key))
                    {
                        //color back to default
                        m_MapKeyInfoToKbLayout[key].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[key].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[key].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[key].Tag = null;
                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)key);
                    }
                    else
                    {
                        // The list holds at most four keys. With four entries already present,
                        // Count < 4 is false and the click is silently ignored.
                        if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                        {
                            //color to disable color
                            m_MapKeyInfoToKbLayout[key].RectBackground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[key].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[key].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                            m_MapKeyInfoToKbLayout[key].Tag = true;
                            m_Hotkey.DisabledKey.AddDisabledKey((int)key);
                        }
                    }
                }
                else
                {
                    // A key already disabled by some hotkey cannot become another hotkey's
                    // trigger, so that click does nothing.
                    if (!ExistInDisabledKey(key))
                    {
                        UI_ChangeToNewHotkey(key, m_Hotkey.Type);
                        // The packed code is split back into its parts; 283 gives 283 >> 8 = 1 for
                        // the flag and 283 & 0xFF = 27 for the value. The highlight moves first,
                        // using the code still recorded for the old key.
                        m_Hotkey.HotkeyKeyCode.KeyFlag  = (int)key >> 8;
                        m_Hotkey.HotkeyKeyCode.KeyValue = (key & 0xFF);
                    }
                }
            }
            else
            {
                // Only the hotkey that owns the key can release it. A click on a key owned by
                // another hotkey in the profile changes nothing.
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(key) == m_Setting.SelectedHotkeyIndex)
                {
                    m_MapKeyInfoToKbLayout[key].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[key].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[key].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[key].Tag = null;
                    // Flag and value 0 leave the hotkey with no key. m_UI_CurrentHotkeyKeyInfo is
                    // not updated here, so it still holds the cleared code.
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }
            }

            m_Setting.Save();
        }

        /// <summary>
        /// When the type text changes, the edited hotkey's key is repainted in its new type's
        /// colour. A code with no button, such as 0 after clearing, is skipped.
        /// </summary>
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }

       

        /// <summary>
        /// Only writes the edited hotkey's disabled-key count to the console.
        /// </summary>
        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
            // The exact, case-sensitive text "CLEAR" resets every key in the disabled list. The
            // buttons are restored before the list is cleared, because the loop needs the codes
            // still in the list.
            if (((TextBox)(sender)).Text.Equals("CLEAR"))
            {
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach((int keyinfo) => {
                    if (m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }                    
                });
                
                // The list is emptied only after all its buttons are repainted. The settings are
                // not saved here, unlike after a click.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }
    }
    
    
}
