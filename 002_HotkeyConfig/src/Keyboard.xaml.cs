/*
 * Draws an on-screen keyboard and lets the user pick keys for the hotkey bound as DataContext,
 * coloring each key by the type of hotkey that uses it. Two dictionaries link each KeyButton to a
 * numeric key code and back: the low byte of that code is the key value, and any bits above it are
 * a flag. When the DataContext changes, every hotkey of the selected profile is painted onto the
 * keys. A left click assigns, toggles or clears a key on the bound hotkey, then saves the
 * settings. The Tag of each button records whether it is painted, so that hover previews never
 * overwrite a real assignment.
 */
using Hotkey_Config.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Hotkey_Config
{
    /// <summary>
    /// Interaction logic for Keyboard.xaml
    /// </summary>
    public partial class Keyboard : UserControl
    {
        // Section : [Data]
        //---------------------------

        // Member
        Dictionary<KeyButton, uint> m_MapKbLayoutToKeyInfo;
        /// <summary>
        /// Reverse of m_MapKbLayoutToKeyInfo, built in the constructor; lookups by code from
        /// settings go through it, so callers check ContainsKey first for codes that may lie
        /// outside this layout.
        /// </summary>
        Dictionary<uint, KeyButton> m_MapKeyInfoToKbLayout;
        /// <summary>
        /// The hotkey being edited; replaced by the DataContext when one is set, and it supplies
        /// the type used for hover colors and for clicks.
        /// </summary>
        Hotkey m_Hotkey = new Hotkey();
        /// <summary>
        /// Code of the key last painted for the bound hotkey, so UI_ChangeToNewHotkey can un-paint
        /// it when the assignment moves.
        /// </summary>
        uint m_UI_CurrentHotkeyKeyInfo;
        /// <summary>
        /// Shared settings object looked up from the main window's resources; the selected profile
        /// and selected hotkey index decide which hotkeys are drawn and checked.
        /// </summary>
        Setting m_Setting;

        // Property
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush((Colors.Transparent));
        /// <summary>
        /// Each hotkey type has one brush, used both for a painted key's background and its label
        /// text, and again for the hover preview in kb_MouseEnter.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 195, 239, 34)); //Macro Color
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(255, 120, 158, 0)); //Message Color
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(255, 148, 0, 18)); // Disable Color
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(255, 73, 112, 1)); //Launcher Color
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White); //White 


        ///---------------------------
        // Section : [Function]


        // [UI FUNCTION AREA]
        #region UI FUNCTION AREA

        // 处理创建时需要执行的动作
        public Keyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            // Must run first, since the named KeyButtons used below are only created by
            // InitializeComponent.
            InitializeComponent();

            // 由于不同设备的键盘结构存在差异，因此需要将 winkey 和 fnkey 置换。
            if (isChangeWinAndFnKeyLocation == true)
            {
                // Both buttons are removed before either is inserted, so indices 1 and 6 refer to
                // row_6 without them; inserting first would shift the positions.
                row_6.Children.Remove(Right_Win);
                row_6.Children.Remove(Fn);
                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(6, Fn);
            }

            // Requires the application's main window to be a MainWindow holding a "HotkeySettings"
            // resource when this control is constructed; the cast fails otherwise.
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");
            // Each code packs a flag above the low byte: for example Arrow_Up is 294, which gives
            // flag 294 >> 8 = 1 and value 294 & 0xff = 38, while Numpad_Enter 269 shares value 13
            // with Enter and differs only by flag 1.
            m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>()
            {
                {ESC        ,27       },
                {F1         ,112      },{F2         ,113      },{F3    ,114      },{F4          ,115      },{F5     ,116      },
                {F6         ,117      },{F7         ,118      },{F8    ,119      },{F9          ,120      },{F10    ,121      },
                {F11        ,122      },{F12        ,123      },{PrtLck,44       },{ScrLck      ,145      },{Pause  ,19       },
                {Tilde      ,192      },{_1         ,49       },{_2    ,50       },{_3          ,51       },{_4     ,52       },
                {_5         ,53       },{_6         ,54       },{_7    ,55       },{_8          ,56       },{_9     ,57       },
                {_0         ,48       },{Minus      ,189      },{Plus  ,187      },{Backspace   ,8        },{Tab    ,9        },
                {Q          ,81       },{W          ,87       },{E     ,69       },{R           ,82       },{T      ,84       },
                {Y          ,89       },{U          ,85       },{I     ,73       },{O           ,79       },{P      ,80       },
                {Open_Bracket,219     },{Close_Bracket,221    },{Back_Slash,220  },{CapsLck     ,20       },{A      ,65       },
                {S          ,83       },{D          ,68       },{F     ,70       },{G           ,71       },{H      ,72       },
                {J          ,74       },{K          ,75       },{L     ,76       },{Semicolon   ,186      },{Apostrophe,222   },
                {Enter      ,13       },{Left_Shift ,160      },{Z     ,90       },{X           ,88       },{C      ,67       },
                {V          ,86       },{B          ,66       },{N     ,78       },{M           ,77       },{LT     ,188      },
                {GT         ,190      },{Question_Mark,191    },{Right_Shift,161 },{Left_Ctrl   ,162      },{Left_Alt,164      },
                {Space      ,32       },{Right_Alt  ,165      },{Right_Win,91    },{Menu        ,226      },{Right_Ctrl,163   },
                {Arrow_Up   ,294      },{Arrow_Left ,293      },{Arrow_Down,296  },{Arrow_Right ,295      },{Insert ,301      },
                {PageUp     ,289      },{Delete     ,302      },{PageDown,290    },{NumLck      ,144      },{Numpad_Divid,111 },
                {Numpad_Multiply,106  },{Numpad_Minus,109      },{Numpad_Plus,107 },{Numpad_Enter,269     },{Numpad_0,96       },
                {Numpad_Dot ,110      },{Numpad_1   ,97       },{Numpad_2,98     },{Numpad_3    ,99       },{Numpad_4,100     },
                {Numpad_5   ,101      },{Numpad_6   ,102      },{Numpad_7,103    },{Numpad_8    ,104      },{Numpad_9,105     },

            };

            // Dictionary.Add throws on a repeated key, so every code in the table above must
            // belong to exactly one button.
            m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>(); 
            foreach (var element in m_MapKbLayoutToKeyInfo)
            {
                m_MapKeyInfoToKbLayout.Add(element.Value, element.Key);
                KeyButton kb = element.Key;
                // Hover handlers are attached only to buttons listed in the table, so any other
                // button gets no preview.
                kb.MouseEnter += kb_MouseEnter;
                kb.MouseLeave += kb_MouseLeave;
            }
        }

        /// <summary>
        /// Returns every mapped key to the unassigned look and clears its Tag, so that hover
        /// previews apply to it again.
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
        // [判断是否已经存在于快捷键中]
        private bool ExistInHotkey(uint KeyInfo)
        {
            // With no profiles there is nothing to look up, so every key counts as free.
            if (m_Setting.Profiles.Count == 0)
            {
                return false;
            }

            // Exist is read only as zero or non-zero here: a result of 0 means the code is not
            // used by the selected profile, and any other result means it is.
            if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
            {
                return false;
            }

            return true;
        }

        // [判断是否Disable快捷键]
        private bool ExistInDisabledKey(uint KeyInfo)
        {

            // Every hotkey of type Disabled is consulted.
            foreach (var element in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                // Only Disabled hotkeys are searched, and only their disabled-key lists, not their
                // own key code.
                if (element.Type == Hotkey.HotkeyType.Disabled)
                {
                    // The list stores int while codes are uint, hence the cast; mapped codes are
                    // all well below int.MaxValue.
                    if (element.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                        return true;
                } 
            }

            return false;
        }
        // [改变当前热键至新 Layout ]
        private void UI_ChangeToNewHotkey(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // 如果是 NONE,则按下时 排除掉原始位置存在的 Key
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_UI_CurrentHotkeyKeyInfo))              // 判断是否在当前的 Kb Layout 内
            {
                // Restores the previous key to the unassigned look; this runs before painting the
                // new key, so when old and new are the same key it still ends up painted.
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].Tag = null;
            }

            UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);

            // Recorded last, so the next call knows which key to clear.
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }

        // [颜色改变 UI]
        private void UI_ChangeKbLayoutColor(uint newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {

            // Tag is set to true before the switch and marks the key as painted; the default
            // branch below clears it again for types without a color.
            m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true; 
            // Indexing m_MapKeyInfoToKbLayout throws for a code not in the layout, so callers
            // either check ContainsKey or pass a code taken from the map itself.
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

        // [判断是否是需要设置 Flag-Bit 的键盘Layout]
        private int DetFlagFromKbLayout(KeyButton input)
        {
            // The nine buttons listed here are exactly those whose codes in the table exceed 255,
            // so 1 matches the flag those codes carry above their low byte.
            if( input == Numpad_Enter ||
                input == Insert ||
                input == Delete ||
                input == PageUp||
                input == PageDown ||
                input == Arrow_Up ||
                input == Arrow_Down ||
                input == Arrow_Left ||
                input == Arrow_Right)
                return 1;

            return 0;
        }


        private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        // 改变数据
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clears all painting first, so keys from a previous DataContext do not stay colored.
            UI_Reset_Color();

            if (this.DataContext != null)
            {
                // A non-Hotkey DataContext makes this cast throw.
                m_Hotkey = ((Hotkey)this.DataContext);

                foreach (var element in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
                {
                    // Ordinary hotkeys paint the one key named by their code; a Disabled hotkey
                    // instead paints each key in its disabled list.
                    if (element.Type != Hotkey.HotkeyType.Disabled)
                    {
                        // Codes from settings may name keys this layout does not have, so they are
                        // skipped instead of being looked up.
                        if (m_MapKeyInfoToKbLayout.ContainsKey(element.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(element.HotkeyKeyCode.GetFlagAndValue(), element.Type);
                        }
                    }
                    else
                    {
                        foreach (var KeyInfo in element.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)KeyInfo))
                            {
                                UI_ChangeKbLayoutColor((uint)KeyInfo, Hotkey.HotkeyType.Disabled);
                            }
                        }
                    }
                }

                {
                    // Takes the bound hotkey's own code as the current key, so moving its
                    // assignment later un-paints the right key.
                    uint keyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
                    m_UI_CurrentHotkeyKeyInfo = keyInfo;
                }
            }
        }

        #endregion UI FUNCTION AREA

        // [EVENT FUNCTION AREA]
        #region EVENT AREA

        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            // Handlers are attached in the constructor only to KeyButtons, so the cast is expected
            // to succeed.
            KeyButton keyBtn = sender as KeyButton;

            // 因为 Tag 记录的是已有被上以下的颜色，所以如果不为 null，则 MouseLeave 需要保持颜色
            if (keyBtn.Tag == null)
            {
                // Only the background is reset, because kb_MouseEnter changes only the background.
                keyBtn.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }
        }

        // 在鼠标移动至按键处显示不同键盘
        private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            // Shows in advance the color the key would take for the bound hotkey's type; painted
            // keys (Tag not null) keep their color.
            KeyButton keyBtn = sender as KeyButton;

            // 因为 Tag 记录的是已有被上以下的颜色，所以如果不为 null，则 MouseLeave 需要保持颜色
            if (keyBtn.Tag == null)
            {
                // Types without a case leave the background unchanged on hover.
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        keyBtn.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;
                    case Hotkey.HotkeyType.Message:
                        keyBtn.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;
                    case Hotkey.HotkeyType.Disabled:
                        keyBtn.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        keyBtn.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;
                }
            }
        }

        /// <summary>
        /// Several outcomes are possible: a free key is toggled in the disabled list or becomes the
        /// bound hotkey's key; a key already used by the selected hotkey is cleared; a key used by
        /// any other hotkey is left alone.
        /// </summary>
        private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Throws if the sender is not a KeyButton from the table.
            uint KeyInfo = m_MapKbLayoutToKeyInfo[(KeyButton)sender];

            if (ExistInHotkey(KeyInfo) == false)
            {
                // A Disabled hotkey collects several keys, so a click toggles the key in its list
                // instead of moving a single assignment.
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
                    else if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)   // 最多禁用4个键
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
                    // Keys that any Disabled hotkey blocks cannot become an ordinary hotkey's key.
                    if (ExistInDisabledKey(KeyInfo) == false)
                    {
                        UI_ChangeToNewHotkey(KeyInfo, m_Hotkey.Type);
                        // The packed code is split back into its parts, for example 294 gives
                        // KeyFlag 1 and KeyValue 294 & 0xff = 38.
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)(KeyInfo >> 8);
                        m_Hotkey.HotkeyKeyCode.KeyValue = KeyInfo & 0xff;
                    }
                }
            }
            else if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo) == m_Setting.SelectedHotkeyIndex)
            {
                m_MapKeyInfoToKbLayout[KeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[KeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[KeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[KeyInfo].Tag = null;
                
                // A flag and value of 0 leaves the hotkey with no key.
                m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                m_Hotkey.HotkeyKeyCode.KeyValue = 0;
            }
            

            // Settings are saved on every click, including clicks that changed nothing.
            m_Setting.Save();

        }

        // trigger when codemapping has change
        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Repaints only the bound hotkey's key, in its current type's color, when the bound
            // type text changes; other painted keys are untouched.
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }

        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Writes the disabled-key count to the console and changes nothing else.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);

        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);

            // Text is compared exactly and with case, so only "CLEAR" triggers the reset.
            if (((TextBox)sender).Text.Equals("CLEAR"))
            {
                // Keys are un-painted before the list is emptied, since the list supplies the
                // codes and cannot be changed while ForEach walks it.
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach((int keyinfo) =>
                {
                    if(m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }
                }

                );
                // Empties the bound hotkey's disabled list once every listed key has been restored
                // to its plain look.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }


        #endregion EVENT AREA

    }
}
