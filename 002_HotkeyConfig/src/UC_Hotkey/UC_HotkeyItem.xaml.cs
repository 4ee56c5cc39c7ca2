/*
 * Edits one Hotkey taken from DataContext. Three radio buttons set its type to macro, message or
 * launcher; this restyles the embedded key cap and saves settings when the type really changes.
 * While the hotkey's HotkeyText is empty, the radios are unchecked and disabled. Clicks on the
 * row, the name box, the text box or the key cap ask the main window to show either the type's
 * panel or the Disabled-type keyboard panel. m_bAlreadyChangePanelInSubUC records that a child
 * already switched panels, so the grid handler skips its own switch once and resets the flag.
 * Type, text and name changes are saved through SaveWhenHotkeySetChanged.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Hotkey_Config.Data;

namespace Hotkey_Config.UC_Hotkey
{
    /// <summary>
    /// UC_HotkeyItem.xaml 的互動邏輯
    /// </summary>
    public partial class UC_HotkeyItem : UserControl
    {
        private Hotkey m_Hotkey;
        private Setting m_Setting;
        private SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 195, 239, 34));

        /// <summary>
        /// Set to true by child handlers that switch panels; consumed, meaning reset to false, by
        /// HotkeyItemGrid_MouseLeftButtonDown.
        /// </summary>
        public bool m_bAlreadyChangePanelInSubUC = false;

        public UC_HotkeyItem()
        {
            InitializeComponent();
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");
        }

        private void HotkeyItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // m_Hotkey is assigned before a radio is checked, so the Checked handlers see the
                // new hotkey, find its type unchanged and skip saving. A Disabled type leaves the
                // radios as they were.
                m_Hotkey = (Hotkey)this.DataContext;
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
                        rbtn_type_macro.IsChecked = true;
                        break;

                    case Hotkey.HotkeyType.Message:
                        rbtn_type_message.IsChecked = true;
                        break;

                    case Hotkey.HotkeyType.Launcher:
                        rbtn_type_launch.IsChecked = true;
                        break;

                }
                m_bAlreadyChangePanelInSubUC = false;
            }
        }

        private void HotkeyItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                m_Hotkey = (Hotkey)this.DataContext;
                // Unlike DataContextChanged, this also enables or disables the radios depending on
                // whether a key is assigned.
                UI_Switch_RadioBtns();
            }
        }

        public void UI_Switch_RadioBtns()
        {
            // Empty HotkeyText means no key is assigned, so no type can be chosen.
            if (m_Hotkey.HotkeyText == "")
            {
                UI_Uncheck_All_RadioBtns();
            }
            else
            {
                rbtn_type_macro.IsEnabled = true;
                rbtn_type_message.IsEnabled = true;
                rbtn_type_launch.IsEnabled = true;
                UI_Check_Selected_Type_RadioBtn();
            }
        }

        public void UI_Uncheck_All_RadioBtns()
        {
            rbtn_type_macro.IsChecked = false;
            rbtn_type_message.IsChecked = false;
            rbtn_type_launch.IsChecked = false;
            // The key cap switches to its normal look, whose click opens the Disabled panel.
            uxHokeyButton.StyleButtonKey = UC_HotkeyButton.ButtonStyle.DisableKey;
            rbtn_type_macro.IsEnabled = false;
            rbtn_type_message.IsEnabled = false;
            rbtn_type_launch.IsEnabled = false;
        }

        private void UI_Check_Selected_Type_RadioBtn()
        {
            switch (m_Hotkey.Type)
            {
                case Hotkey.HotkeyType.Macro:
                    rbtn_type_macro.IsChecked = true;
                    break;

                case Hotkey.HotkeyType.Message:
                    rbtn_type_message.IsChecked = true;
                    break;

                case Hotkey.HotkeyType.Launcher:
                    rbtn_type_launch.IsChecked = true;
                    break;
            }
        }

        private void rbtn_type_macro_Checked(object sender, RoutedEventArgs e)
        {
            if (m_Hotkey != null)
            {
                // With no key assigned, the check is undone at once instead of changing the type.
                if (m_Hotkey.HotkeyText != "")
                {
                    uxHokeyButton.StyleButtonKey = UC_HotkeyButton.ButtonStyle.Macro;
                    
                    // Checking the radio that already matches the type, as rebinding does, causes
                    // no save.
                    if (m_Hotkey.Type != Hotkey.HotkeyType.Macro)
                    {
                        m_Hotkey.Type = Hotkey.HotkeyType.Macro;
                        m_Setting.SaveWhenHotkeySetChanged();
                    }
                }
                else
                {
                    rbtn_type_macro.IsChecked = false;
                }
            }
        }

        private void rbtn_type_message_Checked(object sender, RoutedEventArgs e)
        {
            if (m_Hotkey != null)
            {
                if (m_Hotkey.HotkeyText != "")
                {
                    uxHokeyButton.StyleButtonKey = UC_HotkeyButton.ButtonStyle.Message;
                    if (m_Hotkey.Type != Hotkey.HotkeyType.Message)
                    {
                        m_Hotkey.Type = Hotkey.HotkeyType.Message;
                        m_Setting.SaveWhenHotkeySetChanged();
                    }
                }
                else
                {
                    rbtn_type_message.IsChecked = false;
                }
            }
        }

        private void rbtn_type_launch_Checked(object sender, RoutedEventArgs e)
        {
            if (m_Hotkey != null)
            {
                if (m_Hotkey.HotkeyText != "")
                {
                    uxHokeyButton.StyleButtonKey = UC_HotkeyButton.ButtonStyle.Launcher;
                    if (m_Hotkey.Type != Hotkey.HotkeyType.Launcher)
                    {
                        m_Hotkey.Type = Hotkey.HotkeyType.Launcher;
                        m_Setting.SaveWhenHotkeySetChanged();
                    }
                }
                else
                {
                    rbtn_type_launch.IsChecked = false;
                }
            }
        }

        private void rbtn_type_change_Click(object sender, RoutedEventArgs e)
        {
            // With a key assigned, the panel for its type is shown and the function list is
            // rebound to this hotkey; otherwise the keyboard layout is shown.
            if (m_Hotkey.HotkeyText != "")
            {
                MainWindow win = (MainWindow)Application.Current.MainWindow;
                win.UI_ShowPanel(m_Hotkey.Type);
                win.uc_hotkeylist.CreateDataBindingToFunctions(m_Hotkey);
            }
            else
            {
                UI_ShowKeyboardLayout();
            }

            // Set after either branch, so the grid handler skips its own panel switch for this
            // click.
            m_bAlreadyChangePanelInSubUC = true;
        }

        private void tbox_hkeycode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Rebuilds the display text from the stored key value and flag. Saving and refreshing
            // the radios happen only when the text differs, e.g. after a keyboard change alters
            // the string for the same codes.
            string tmpHotkeyText = new KeyboardCodeProcess.KeyboardInfo().GetKeyString(m_Hotkey.HotkeyKeyCode.KeyValue, m_Hotkey.HotkeyKeyCode.KeyFlag);
            if (!m_Hotkey.HotkeyText.Equals(tmpHotkeyText))
            {
                m_Hotkey.HotkeyText = tmpHotkeyText;
                m_Setting.SaveWhenHotkeySetChanged();
                UI_Switch_RadioBtns();
            }
        }

        private void img_contextMenu_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The menu comes from this control's resources and opens at the clicked element.
            ContextMenu contextmenu_others = (ContextMenu)this.FindResource("ContextMenu_HotkeySet");
            contextmenu_others.PlacementTarget = (UIElement)sender;
            contextmenu_others.IsOpen = true;
        }

        private void HotkeyItemGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_bAlreadyChangePanelInSubUC == false)
            {
                MainWindow win = (MainWindow)Application.Current.MainWindow;
                if (m_Hotkey.HotkeyText == "")
                {
                    UI_ShowKeyboardLayout();
                    UI_Uncheck_All_RadioBtns();
                    // This is the grid's own click, so no later click is skipped.
                    m_bAlreadyChangePanelInSubUC = false;
                }
                else
                {
                    // Only the last character of the control's Name is read, so a name ending in 3
                    // gives index 3 and names must end in a single digit. Rebinding is skipped
                    // when this hotkey is already the selected one.
                    int index = Int32.Parse(this.Name[this.Name.Length - 1].ToString());
                    if(index != m_Setting.SelectedHotkeyIndex)
                    {
                        win.uc_hotkeylist.CreateDataBindingToFunctions(m_Hotkey);
                    }
                    
                    win.UI_ShowPanel(m_Hotkey.Type);
                }
            }
            else
            {
                // A child already switched panels for this click, so the flag is consumed and
                // nothing else happens.
                m_bAlreadyChangePanelInSubUC = false;
            }
        }

        private void tbox_hotkeyText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UI_ShowKeyboardLayout();
        }

        private void uxHokeyButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UI_ShowKeyboardLayout();
        }

        private void UI_ShowKeyboardLayout()
        {
            MainWindow win = (MainWindow)Application.Current.MainWindow;
            win.UI_ShowPanel(Hotkey.HotkeyType.Disabled);
            // Marks that the panel was switched here, so the grid handler skips its own switch.
            m_bAlreadyChangePanelInSubUC = true;
        }

        private void tbox_hotkeySetName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_Hotkey.HotkeyText == "")
            {
                UI_ShowKeyboardLayout();
                UI_Uncheck_All_RadioBtns();
            }
            else
            {
                MainWindow win = (MainWindow)Application.Current.MainWindow;
                // Same single-digit index rule and rebinding check as the grid click handler.
                int index = Int32.Parse(this.Name[this.Name.Length - 1].ToString());
                if (index != m_Setting.SelectedHotkeyIndex)
                {
                    win.uc_hotkeylist.CreateDataBindingToFunctions(m_Hotkey);
                }

                win.UI_ShowPanel(m_Hotkey.Type);
            }

            m_bAlreadyChangePanelInSubUC = true;
        }

        private void tbox_hotkeySetName_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void tbox_hotkeySetName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The name is stored and saved only when focus leaves, not on each keystroke.
            m_Hotkey.SetName = tbox_hotkeySetName.Text;
            m_Setting.SaveWhenHotkeySetChanged();
        }

        private void tbox_hotkeySetName_GotFocus(object sender, RoutedEventArgs e)
        {
            tbox_hotkeySetName_MouseLeftButtonDown(sender, null);
            // No grid click follows a focus change, so the skip flag is cleared again.
            m_bAlreadyChangePanelInSubUC = false;
        }

        public void KeyboardChange()
        {
            // Null arguments are fine here because the handler reads only m_Hotkey; this
            // recomputes the display text with the current keyboard.
            tbox_hkeycode_TextChanged(null, null);
        }
    }
}
