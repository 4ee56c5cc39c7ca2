/*
 * Shows a hotkey's disabled keys on four fixed key-cap buttons. The text box holds comma-separated
 * numeric key codes; each text change clears all four caps, then gives each listed code a display
 * string and a pressed look, in list order. Settings are then saved unless a data binding is being
 * created. KeyboardChange re-runs the same parsing so the caps are redrawn from the current text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Hotkey_Config.Data;

namespace Hotkey_Config.UC_Hotkey
{
    /// <summary>
    /// UC_HotkeyDisabled.xaml 的互動邏輯
    /// </summary>
    public partial class UC_HotkeyDisabled : UserControl
    {
        /// <summary>
        /// Slot i of this list shows the i-th code in the text box.
        /// </summary>
        private List<UC_HotkeyButton> m_DisabledKeyList = new List<UC_HotkeyButton>();
        Setting m_Setting;

        public bool m_bIsCreatingDataBinding = false;

        public UC_HotkeyDisabled()
        {
            InitializeComponent();

            m_DisabledKeyList.Add(diskey_1);
            m_DisabledKeyList.Add(diskey_2);
            m_DisabledKeyList.Add(diskey_3);
            m_DisabledKeyList.Add(diskey_4);

            // All caps start blank with the normal image, and the loop below hides each cap's
            // uxNormalBtn.
            Clear();

            foreach (UC_HotkeyButton diskey in m_DisabledKeyList)
            {
                diskey.uxNormalBtn.Visibility = Visibility.Hidden;
            }

            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");
        }

        private void tbox_disabledKeys_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbox_disabledKeys.Text == "")
            {
                // Empty text blanks the caps only when the bound Hotkey's DisabledKeyInfoContent
                // is empty as well.
                if (((Hotkey)this.DataContext).DisabledKey.DisabledKeyInfoContent.Length == 0)
                    Clear();
            }
            else
            {
                // Clearing first returns any slots the new list does not fill to their blank,
                // unpressed look.
                Clear();

                string[] DisabledKeys = tbox_disabledKeys.Text.Split(',');
                uint TmpKeyCode = 0;
                for (int i = 0; i < DisabledKeys.Length; i++)
                {
                    TmpKeyCode = Convert.ToUInt32(DisabledKeys[i]); //轉型
                    // The low byte is the key value and the bits above it are the flag, e.g. 321
                    // (0x141) gives value 0x41 and flag 1.
                    m_DisabledKeyList[i].DataContext = new KeyboardCodeProcess.KeyboardInfo().GetKeyString(TmpKeyCode & 0xff, (int)(TmpKeyCode >> 8));
                    m_DisabledKeyList[i].Disable_normal.Visibility = Visibility.Hidden;
                    m_DisabledKeyList[i].Disable_press.Visibility = Visibility.Visible;
                }
            }

            // While m_bIsCreatingDataBinding is true the caps are redrawn but nothing is saved.
            if (m_bIsCreatingDataBinding == false)
            {
                m_Setting.SaveWhenHotkeySetChanged();
            }
        }

        public void Clear()
        {
            foreach (UC_HotkeyButton diskey in m_DisabledKeyList)
            {
                diskey.DataContext = "";
                diskey.Disable_normal.Visibility = Visibility.Visible;
                diskey.Disable_press.Visibility = Visibility.Hidden;
            }
        }

        public void KeyboardChange()
        {
            // Both arguments are ignored by the handler, so passing null just re-renders from the
            // existing text.
            tbox_disabledKeys_TextChanged(null, null);
        }
    }
}
