/*
 * Shows a keyboard as WPF KeyButtons, each mapped to a numeric key code, and lets the user assign
 * the selected Hotkey by clicking keys. The constructor builds the two-way button/code maps and
 * hover handlers. When the DataContext becomes a Hotkey, every key is cleared and each hotkey of
 * the selected profile is repainted in its type colour. A click edits that Hotkey and the shared
 * Setting, then saves. A Tag of true marks a painted key so hover leaves it alone, and
 * m_UI_CurrentHotkeyKeyInfo records which key to erase when a new one is chosen.
 */
using Hotkey_Config.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Hotkey_Config._1812_Keyboard_Layout
{
    /// <summary>
    /// KoreanKeyboard.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class KoreanKeyboard : UserControl
    {
        /// <summary>
        /// KeyButton과 FlagValue의 값을 매핑해주는 Dictionary (KB_Layout -> Flag Value)
        /// </summary>
        Dictionary<KeyButton, UInt32> m_MapKbLayoutToKeyInfo;

        /// <summary>
        /// KeyButton과 FlagValue의 값을 매핑해주는 Dictionary (Flag Value -> KB_Layout)
        /// </summary>
        Dictionary<UInt32, KeyButton> m_MapKeyInfoToKbLayout;

        /// <summary>
        /// UI화면에서 현재 지정되어 있는 단축기의 정보
        /// Note: key값으로 Dictionary을 쓰고 있기 때문에 m_MapKeyInfoToKbLayout[m_CurrentKeyInfo]로 해당 UIElement의 정보를 가져올 수 있다
        /// </summary>
        uint m_UI_CurrentHotkeyKeyInfo;

        /// <summary>
        /// 현재 USER가 선택한 단축기
        /// </summary>
        Hotkey m_Hotkey = new Hotkey();

        /// <summary>
        /// 세팅 정보
        /// 변경된 단축기를 바로 적용시키기 위해 Setting의 정보를 직접 건드림
        /// </summary>
        Setting m_Setting;

        /// <summary>
        /// 각 단축기의 Type에 따라 배경색이 달라진다.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// Brushes shared by hover and assigned-key painting; the same brush is used for both
        /// background and text of an assigned key.
        /// </summary>
        public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 195, 239, 34));
        public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(255, 120, 158, 0));
        public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(255, 148, 0, 18));
        public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(255, 73, 112, 1));
        public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);

        /// <summary>
        /// 생성자
        /// 단축기의 KeyInfo와 UIElement를 mapping하는 역할
        /// </summary>
        /// <param name="isChangeWinAndFnKeyLocation"></param>
        public KoreanKeyboard(bool isChangeWinAndFnKeyLocation = false)
        {
            // Must run first: row_6, Right_Win, Fn and every KeyButton in the map below are
            // created by the XAML.
            this.InitializeComponent();

            // Both buttons are removed before either is inserted, so indexes 1 and 6 count
            // positions in row_6 after Right_Win has been put back at 1.
            if (isChangeWinAndFnKeyLocation)
            {
                row_6.Children.Remove(Right_Win);
                row_6.Children.Remove(Fn);

                row_6.Children.Insert(1, Right_Win);
                row_6.Children.Insert(6, Fn);
            }


            // The Setting is the MainWindow's resource instance, so edits made here change the
            // live settings other views use; the cast fails if the main window is not a
            // MainWindow.
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");

            // Dictionary Mapping
            this.m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>
                {
                    {ESC ,27},
                    {F1 ,112},       {F2 ,113},       {F3 ,114},     {F4 ,115},     {F5 ,116},     {F6 ,117},     {F7 ,118},     {F8 ,119},     {F9 ,120},     {F10 ,121},    {F11 ,122},    {F12 ,123},            {PrtLck ,44},    {ScrLck ,145},   {Pause ,19},
                    {Tilde ,192},    {_1 ,49},        {_2 ,50},      {_3 ,51},      {_4 ,52},      {_5 ,53},      {_6 ,54},      {_7 ,55},      {_8 ,56},      {_9 ,57},      {_0 ,48},      {Minus ,189}, {Plus ,187}, {Backspace ,8},           {Insert ,301}, {Home ,292},     {PageUp ,289},
                    {Tab ,9},        {Q ,81},         {W ,87},       {E ,69},       {R ,82},       {T ,84},       {Y ,89},       {U ,85},       {I ,73},       {O ,79},       {P ,80},       {Open_Bracket ,219},{Close_Bracket ,221},{Back_Slash ,220},      {Delete ,302}, {End ,291},      {PageDown ,290},
                    {CapsLck ,20},   {A ,65},         {S ,83},       {D ,68},       {F ,70},       {G ,71},       {H ,72},       {J ,74},       {K ,75},       {L ,76},       {Semicolon ,186},{Apostrophe ,222}, {Enter ,13},                    
                    {Left_Shift ,  160}, {Z ,90},         {X ,88},       {C ,67},       {V ,86},       {B ,66},       {N ,78},       {M ,77},       {LT ,   188},  {GT ,     190},  {Question_Mark ,191}, {Right_Shift , 161},     {Arrow_Up ,294},
                    {Left_Ctrl ,162},{Left_Alt ,164},   {Space ,32},  {Right_Alt ,21}, {Right_Win ,91},{Menu ,226},  {Right_Ctrl ,25},    {Arrow_Left ,293},{Arrow_Down ,296}, {Arrow_Right ,295}

                };
            // The reverse map lets a stored code find its button; Add throws if two buttons share
            // a code, so each value above must stay unique.
            this.m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();
            foreach (var pair in m_MapKbLayoutToKeyInfo)
            {
                // Only buttons in this map get hover handlers; Fn, moved in the constructor, is
                // not among them.
                m_MapKeyInfoToKbLayout.Add(pair.Value, pair.Key);               //Key(B) Value(A)로 바꾸기 위함
                pair.Key.MouseEnter += new MouseEventHandler(kb_MouseEnter);    //마우스를 키보드 배열 위로 올리면 색상이 반투명하게 변함
                pair.Key.MouseLeave += new MouseEventHandler(kb_MouseLeave);    //마우스를 키보드 배열 위에서 내리면 투명해짐
            }
        }

        /// <summary>
        /// 키보드 배열 위에서 마우스가 떨어질 때
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            // Tag is null only for keys not painted as assigned, so hover never overwrites an
            // assigned key's colour.
            var kb_layout = sender as KeyButton;
            if (kb_layout.Tag == null)
            {
                // Returns an unassigned key to the transparent default when the pointer leaves.
                kb_layout.RectBackground = __COLOR_BRUSH_DEFAULT__;
            }
        }

        /// <summary>
        /// 키보드 배열 위에 마우스가 들어가 있을 때
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            var kb_layout = sender as KeyButton;
            if (kb_layout.Tag == null)
            {
                // The hover preview uses the type of the Hotkey being edited; for any other type
                // the background is left as it is.
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        kb_layout.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;
                    case Hotkey.HotkeyType.Message:
                        kb_layout.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;
                    case Hotkey.HotkeyType.Disabled:
                        kb_layout.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;
                    case Hotkey.HotkeyType.Launcher:
                        kb_layout.RectBackground = __COLOR_BRUSH_LAUNCHER__;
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
        /// UI화면에 Background를 초기화시킨다.
        /// </summary>
        public void UI_Reset_Color()
        {
            // Resets every mapped button to transparent background, white text, normal style and
            // null Tag; m_UI_CurrentHotkeyKeyInfo is not changed here.
            foreach (var pair in m_MapKeyInfoToKbLayout)
            {
                pair.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
                pair.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                pair.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                pair.Value.Tag = null;
            }
        }

        //UI의 변화를 주는 함수들
        /// <summary>
        /// 키보드 배열의 기존의 Hotkey를  지우고 새로운 Hotkey로 대체해준다.
        /// </summary>
        /// <param name="newHotkeyInfo"></param>
        void UI_ChangeToNewHotkey(UInt32 newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {//예전 hotkey를 지운 뒤 새로운 hotkey 색칠해줌
            // The ContainsKey check covers a recorded code that no button has, such as the initial
            // 0; the old key is cleared before the new one is painted, so choosing the same key
            // again still leaves it painted.
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_UI_CurrentHotkeyKeyInfo))
            {
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].Tag = null;
            }

            // Recording the code after painting lets the next call erase this key.
            UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);
            m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
        }

        /// <summary>
        /// 키보드 배열의 색상을 바꿔준다
        /// </summary>
        /// <param name="newHotkeyInfo"></param>
        void UI_ChangeKbLayoutColor(UInt32 newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
        {
            // Indexes the map directly, so callers must make sure the code has a button or a
            // KeyNotFoundException is thrown.
            m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true; //키보드 배열 tag에서 사용하는 값이 있다는 걸 표시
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
                    // For a type with no colour the key is fully reset, including clearing the Tag
                    // set above, so hover works on it again.
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;
                    break;
            }
        }

        /// <summary>
        /// KeyButton의 Flag값을 정확하게 감지해주기 위해 필요한 함수
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        int DetFlagFromKbLayout(KeyButton input)
        {
            // Returns 1 only for these eight buttons and 0 for every other button, including Home
            // and End.
            if (input == Insert ||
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
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 현재 선택한 Hotkey가 존재하는지 알아보는 함수
        /// </summary>
        /// <param name="KeyInfo"></param>
        /// <returns></returns>
        bool ExistInHotkey(uint KeyInfo)
        {
            // Returns false for an empty profile list before SelectedProfileIndex is used as an
            // index.
            if (m_Setting.Profiles.Count == 0)
                return false;

            // A result of 0 from Exist is treated as "not found"; any other result counts as
            // present.
            if ((m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(KeyInfo)) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 현재 선택하도록 한 DisabledKey가 이전에 존재하던 Disabled/Overwrite Hotkey에 존재하는지 알아내는 함수
        /// </summary>
        /// <param name="KeyInfo"></param>
        /// <returns></returns>
        bool ExistInDisabledKey(uint KeyInfo)
        {
            // Every Disabled hotkey in the profile is consulted.
            foreach (var item in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
            {
                // Returns on the first Disabled hotkey whose list holds the code; codes are kept
                // as int there, hence the cast.
                if (item.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (item.DisabledKey.DisabledKeyInfo.Contains((int)KeyInfo))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        //Hotkey가 바뀌었을 때 생기는 이벤트 핸들러
        /// <summary>
        /// 키보드 배열이 바뀌었을 때
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Throws if the sender is a button absent from the map.
            uint key_info = m_MapKbLayoutToKeyInfo[(KeyButton)sender];

            // The key already belongs to a hotkey in the selected profile; only when that hotkey
            // is the one being edited does the click unassign it, otherwise the click changes
            // nothing.
            if (ExistInHotkey(key_info))
            {
                if (m_Setting.Profiles[m_Setting.SelectedProfileIndex].Exist(key_info) == m_Setting.SelectedHotkeyIndex)
                {
                    m_MapKeyInfoToKbLayout[key_info].RectBackground = __COLOR_BRUSH_DEFAULT__;
                    m_MapKeyInfoToKbLayout[key_info].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                    m_MapKeyInfoToKbLayout[key_info].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                    m_MapKeyInfoToKbLayout[key_info].Tag = null;

                    // Zeroing flag and value unassigns the key; the combined code becomes 0, which
                    // no button has, so later repaints skip it.
                    m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
                    m_Hotkey.HotkeyKeyCode.KeyValue = 0;
                }
            }
            else
            {
                // A Disabled hotkey holds a list of keys instead of one key, so a click toggles
                // the key's membership in that list.
                if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
                {
                    if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((int)key_info))
                    {
                        m_MapKeyInfoToKbLayout[key_info].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[key_info].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[key_info].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[key_info].Tag = null;

                        m_Hotkey.DisabledKey.RemoveDisabledKey((int)key_info);
                    }
                    else
                    {
                        // The list is capped at four keys; a click on a fifth unlisted key is
                        // ignored.
                        if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
                        {
                            m_MapKeyInfoToKbLayout[key_info].RectBackground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[key_info].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
                            m_MapKeyInfoToKbLayout[key_info].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
                            m_MapKeyInfoToKbLayout[key_info].Tag = true;

                            m_Hotkey.DisabledKey.AddDisabledKey((int)key_info);
                        }
                    }
                }
                else
                {
                    // Keys disabled by any Disabled hotkey in the profile cannot be assigned to a
                    // non-Disabled hotkey.
                    if (!ExistInDisabledKey(key_info)) //Disable 되어있는 키들엔 적용하지 않음
                    {
                        UI_ChangeToNewHotkey(key_info, m_Hotkey.Type);

                        // The stored code holds the flag above the low 8 bits: Insert's 301 gives
                        // flag 301 >> 8 = 1 and value 301 & 0xFF = 45, while A's 65 gives flag 0
                        // and value 65.
                        m_Hotkey.HotkeyKeyCode.KeyFlag = (int)key_info >> 8;
                        m_Hotkey.HotkeyKeyCode.KeyValue = key_info & 0xFF;
                    }
                }
            }
          
            // Settings are saved after every click, including clicks that changed nothing.
            m_Setting.Save();

        }

        /// <summary>
        /// Hotkey가 바뀌었을 때 발생하는 이벤트 핸들러
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Starting from a full reset means keys painted for the previous Hotkey never carry
            // over.
            UI_Reset_Color(); //색깔 초기화 (두 UC_hotkey_configs에서 공유하는 KB 레이아웃의 상태를 항상 동일하게 보여주기 위해 진행)

            // When the new DataContext is not a Hotkey the layout stays blank and m_Hotkey keeps
            // the previous object.
            if ((DataContext as Hotkey) != null) //DataContext가 null이 아닐 때
            {
                m_Hotkey = DataContext as Hotkey;

                // The whole profile is painted, not just the selected hotkey, so keys taken by
                // other hotkeys show their colours and ignore hover.
                foreach (var hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys) //색칠할 Hotkey(S)를 찾는다
                {
                    if (hotkey.Type != Hotkey.HotkeyType.Disabled)
                    {
                        // The combined flag-and-value code is looked up; codes no button has, such
                        // as 0 for an unset key, are skipped before UI_ChangeKbLayoutColor can
                        // throw.
                        if (m_MapKeyInfoToKbLayout.ContainsKey(hotkey.HotkeyKeyCode.GetFlagAndValue()))
                        {
                            UI_ChangeKbLayoutColor(hotkey.HotkeyKeyCode.GetFlagAndValue(), hotkey.Type);
                        }
                    }
                    else
                    {
                        // A Disabled hotkey has no single key; each listed code is painted in the
                        // disabled colour instead.
                        foreach (var key in hotkey.DisabledKey.DisabledKeyInfo)
                        {
                            if (m_MapKeyInfoToKbLayout.ContainsKey((uint)key))
                                UI_ChangeKbLayoutColor((uint)key, Hotkey.HotkeyType.Disabled);
                        }
                    }
                }

                // Records the edited hotkey's key so the next assignment erases it before painting
                // the new one.
                m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue(); //m_UI_CurrentHotkeyKeyInfo 값 변경
            }
        }

        private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Repaints the current hotkey's key in the colour of its current type; only that
            // single key is repainted, and its disabled-key list is not.
            if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
            {
                UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
            }
        }

        private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Writes the disabled-key count to the console.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
        }

        private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Writes the disabled-key count to the console before the text is checked.
            Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
           
            // The text "CLEAR" triggers the removal of every disabled key of the current Hotkey.
            if((sender as TextBox).Text.Equals("CLEAR"))
            {
                // Each listed key that has a button is reset to the unassigned look; the return
                // only ends the current item of ForEach.
                m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach(
                (int keyinfo) => 
                {
                    if(m_MapKeyInfoToKbLayout.ContainsKey((uint)keyinfo))
                    {
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
                        m_MapKeyInfoToKbLayout[(uint)keyinfo].Tag = null;
                    }
                return; 
                }
                );
                // The list is emptied only after ForEach finishes, because changing a List during
                // its ForEach throws an InvalidOperationException.
                m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
            }
        }
    }
}
