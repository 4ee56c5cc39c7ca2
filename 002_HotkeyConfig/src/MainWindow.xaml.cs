using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Hotkey_Config.Data;

namespace Hotkey_Config
{
    /// <summary>
    /// The Shortcut Manager window: the profile list, the hotkey sets of the selected profile and
    /// the panel of the selected set, which is the keyboard layout or one of the action panels.
    /// </summary>
    public partial class MainWindow : Window
    {
        [DllImport("User32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        static extern bool PostMessage(IntPtr hwnd, uint wMsg, IntPtr wParam, IntPtr lParam);

        /// <summary>Posted by the listener to bring this window forward.</summary>
        private const int __WM_HOTKEY_CONFIG_DUPLICATE__ = 0x0655;
        /// <summary>The hotkey status changed; posted both ways between the two programs.</summary>
        private const int __WM_HOTKEY_CONFIG_STATUS__ = 0x0700;
        private const string __DEFAULT_PROFILE_NAME__ = "Profile";

        public EcRamCtrl m_EcRamCtrl = new EcRamCtrl();
        private Applied m_Applied = new Applied();
        private Setting m_Setting;
        private UserControl m_KeyboardLayout;

        public MainWindow()
        {
            InitializeComponent();
            new Data.Language().changeLanguage(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

            m_Setting = (Setting)FindResource("HotkeySettings");
            uc_macro.Tag = m_Setting;
            uc_message.Tag = m_Setting;
            uc_launch.Tag = m_Setting;

            if (m_Setting.Profiles.Count == 0)
            {
                m_Setting.CreateNewProfile(m_Setting.GetNoneDuplicateProfileName(m_Setting.Profiles.ToArray(), __DEFAULT_PROFILE_NAME__));
            }
            foreach (Profile profile in m_Setting.Profiles)
            {
                if (profile.ProfileName == m_Applied.ProfileName)
                {
                    profile.AppliedIconVisibility = Visibility.Visible;
                }
            }

            uxHotkeyStatus.IsChecked = m_EcRamCtrl.IsHotkeyStatusON;
            Create_Keyboard_Layout();
            uxProfileList.ItemsSource = m_Setting.Profiles;
            uxProfileList.SelectedIndex = m_Setting.SelectedProfileIndex;

            InputLanguageManager.Current.InputLanguageChanged += InputLanguageChanged;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case __WM_HOTKEY_CONFIG_DUPLICATE__:
                    if (WindowState == WindowState.Minimized)
                    {
                        WindowState = WindowState.Normal;
                    }
                    Activate();
                    break;
                case __WM_HOTKEY_CONFIG_STATUS__:
                    uxHotkeyStatus.IsChecked = m_EcRamCtrl.IsHotkeyStatusON;
                    break;
            }
            return IntPtr.Zero;
        }

        #region Profiles

        private void uxProfileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (uxProfileList.SelectedIndex >= 0)
            {
                m_Setting.SelectedProfileIndex = uxProfileList.SelectedIndex;
                uc_hotkeylist.DataContext = m_Setting.Profiles[m_Setting.SelectedProfileIndex];
                Load_Selected_Hotkey_Set_To_Keyboard_Layout();
            }
        }

        private void uxNewProfileButton_Click(object sender, RoutedEventArgs e)
        {
            m_Setting.CreateNewProfile(m_Setting.GetNoneDuplicateProfileName(m_Setting.Profiles.ToArray(), __DEFAULT_PROFILE_NAME__));
            uxProfileList.SelectedIndex = m_Setting.SelectedProfileIndex;
        }

        /// <summary>
        /// Makes the selected profile the applied one, writes it into the controller and switches
        /// the hotkeys on.
        /// </summary>
        private void uxApplyButton_Click(object sender, RoutedEventArgs e)
        {
            Profile selectedProfile = m_Setting.Profiles[m_Setting.SelectedProfileIndex];
            m_Applied.ProfileName = selectedProfile.ProfileName;
            foreach (Profile profile in m_Setting.Profiles)
            {
                profile.AppliedIconVisibility = (profile == selectedProfile) ? Visibility.Visible : Visibility.Collapsed;
            }
            m_EcRamCtrl.WriteECMemory(selectedProfile);
            Switch_Hotkey_Status_Without_Checking_ECRAM(true);
        }

        #endregion

        #region Hotkey status

        private void uxHotkeyStatus_Click(object sender, RoutedEventArgs e)
        {
            Switch_Hotkey_Status_After_Checking_ECRAM(uxHotkeyStatus.IsChecked == true);
        }

        public void Switch_Hotkey_Status_After_Checking_ECRAM(bool statusON)
        {
            if (m_EcRamCtrl.IsHotkeyStatusON != statusON)
            {
                Switch_Hotkey_Status_Without_Checking_ECRAM(statusON);
            }
        }

        /// <summary>
        /// Sets the status in the controller and tells the listener, which registers or releases
        /// its hotkeys.
        /// </summary>
        public void Switch_Hotkey_Status_Without_Checking_ECRAM(bool statusON)
        {
            m_EcRamCtrl.SetHotkeyStatus(statusON);
            uxHotkeyStatus.IsChecked = m_EcRamCtrl.IsHotkeyStatusON;

            IntPtr hwndListener = FindWindow(null, "HotkeyListener");
            if (hwndListener != IntPtr.Zero)
            {
                PostMessage(hwndListener, __WM_HOTKEY_CONFIG_STATUS__, IntPtr.Zero, IntPtr.Zero);
            }
        }

        #endregion

        #region Panels and keyboard layout

        public void UI_ShowPanel(Hotkey.HotkeyType type)
        {
            uxKeyboardLayoutHost.Visibility = (type == Hotkey.HotkeyType.Disabled) ? Visibility.Visible : Visibility.Collapsed;
            uc_macro.Visibility = (type == Hotkey.HotkeyType.Macro) ? Visibility.Visible : Visibility.Collapsed;
            uc_message.Visibility = (type == Hotkey.HotkeyType.Message) ? Visibility.Visible : Visibility.Collapsed;
            uc_launch.Visibility = (type == Hotkey.HotkeyType.Launcher) ? Visibility.Visible : Visibility.Collapsed;
        }

        public void Load_Selected_Hotkey_Set_To_Keyboard_Layout()
        {
            m_KeyboardLayout.DataContext = m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys[m_Setting.SelectedHotkeyIndex];
        }

        /// <summary>
        /// Picks the layout by the controller's keyboard type (0 full size, 1 the layouts of
        /// _1812_Keyboard_Layout) and by the input language.
        /// </summary>
        private void Create_Keyboard_Layout()
        {
            bool isChangeWinAndFnKeyLocation = m_EcRamCtrl.Get_EC_Mem_Flag_Of_WinAndFnKeyChange()[0] != 0;
            string language = InputLanguageManager.Current.CurrentInputLanguage.TwoLetterISOLanguageName;

            if (m_EcRamCtrl.Get_Keyboard_Type() == 0)
            {
                switch (language)
                {
                    case "ja": m_KeyboardLayout = new JapanKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "ko": m_KeyboardLayout = new KoreanKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "de": m_KeyboardLayout = new GermanKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "fr": m_KeyboardLayout = new FranceKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "ru": m_KeyboardLayout = new RussianKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "es": m_KeyboardLayout = new SpainKeyboard(isChangeWinAndFnKeyLocation); break;
                    default: m_KeyboardLayout = new Keyboard(isChangeWinAndFnKeyLocation); break;
                }
            }
            else
            {
                switch (language)
                {
                    case "ja": m_KeyboardLayout = new _1812_Keyboard_Layout.JapanKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "ko": m_KeyboardLayout = new _1812_Keyboard_Layout.KoreanKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "de": m_KeyboardLayout = new _1812_Keyboard_Layout.GermanKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "fr": m_KeyboardLayout = new _1812_Keyboard_Layout.FranceKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "ru": m_KeyboardLayout = new _1812_Keyboard_Layout.RussianKeyboard(isChangeWinAndFnKeyLocation); break;
                    case "es": m_KeyboardLayout = new _1812_Keyboard_Layout.SpainKeyboard(isChangeWinAndFnKeyLocation); break;
                    default: m_KeyboardLayout = new _1812_Keyboard_Layout.Keyboard(isChangeWinAndFnKeyLocation); break;
                }
            }
            uxKeyboardLayoutHost.Content = m_KeyboardLayout;
            Load_Selected_Hotkey_Set_To_Keyboard_Layout();
        }

        /// <summary>
        /// Key names follow the input language, so the layout is chosen again and every panel
        /// reloads its key names.
        /// </summary>
        private void InputLanguageChanged(object sender, InputLanguageEventArgs e)
        {
            Create_Keyboard_Layout();
            uc_hotkeylist.KeyboardChange();
            uc_hotkeylist.uc_HotkeyDisabled.KeyboardChange();
            uc_macro.KeyboardChange();
            uc_message.KeyboardChange();
        }

        #endregion
    }
}
