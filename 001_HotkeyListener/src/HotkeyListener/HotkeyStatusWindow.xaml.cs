using System;
using System.Windows;
using System.Windows.Threading;

namespace HotkeyListener
{
    /// <summary>
    /// Shows the hotkey status for about two seconds whenever it is set.
    /// </summary>
    public partial class HotkeyStatusWindow : Window
    {
        public enum HotkeyStatus { noProfile, on, off };

        private HotkeyStatus _hotkeyStatus;
        private DispatcherTimer m_HideTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

        public HotkeyStatusWindow()
        {
            InitializeComponent();
            m_HideTimer.Tick += (sender, e) => { m_HideTimer.Stop(); Visibility = Visibility.Hidden; };
        }

        public HotkeyStatus m_HotkeyStatus
        {
            get { return _hotkeyStatus; }
            set
            {
                _hotkeyStatus = value;
                switch (value)
                {
                    case HotkeyStatus.on:
                        uxStatusText.Text = "Hotkeys on";
                        break;
                    case HotkeyStatus.off:
                        uxStatusText.Text = "Hotkeys off";
                        break;
                    default:
                        uxStatusText.Text = "No profile applied";
                        break;
                }
                Visibility = Visibility.Visible;
                m_HideTimer.Stop();
                m_HideTimer.Start();
            }
        }
    }
}
