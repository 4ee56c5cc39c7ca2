/*
 * Shows one hotkey key cap in one of two looks. Setting StyleButtonKey stores the style and at
 * once swaps which of two inner buttons is visible. Clicking the normal button asks the
 * application's main window to show the panel for the Disabled hotkey type.
 */
using System.Windows;
using System.Windows.Controls;

using Hotkey_Config.Data;

namespace Hotkey_Config.UC_Hotkey
{
    /// <summary>
    /// UC_HotkeyButton.xaml 的互動邏輯
    /// </summary>
    public partial class UC_HotkeyButton : UserControl
    {
        public enum ButtonStyle { Macro, Message, Launcher, DisableKey };

        private ButtonStyle StyleButton;

        public ButtonStyle StyleButtonKey 
        {
            get { return this.StyleButton; }
            set { this.StyleButton = value; setStyle(); }
        }

        private string keyValue;

        /// <summary>
        /// The getter returns the current text of tbox_hotkeytext, while the setter only stores
        /// into keyValue and leaves the text box unchanged.
        /// </summary>
        public string KeyValue
        {
            get { return this.tbox_hotkeytext.Text; }
            set { this.keyValue = value; }
        }

        public UC_HotkeyButton()
        {
            InitializeComponent();
        }

        private void setStyle()
        {
            // DisableKey shows uxNormalBtn and hides uxFocusBtn; Macro, Message and Launcher all
            // show uxFocusBtn instead.
            if (StyleButton == ButtonStyle.DisableKey)
            {
                uxNormalBtn.Visibility = Visibility.Visible;    
                uxFocusBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                uxFocusBtn.Visibility = Visibility.Visible;
                uxNormalBtn.Visibility = Visibility.Hidden;
            }
        }

        private void uxNormalBtn_Click(object sender, RoutedEventArgs e)
        {
            // The cast assumes the application's main window is a MainWindow.
            MainWindow win = (MainWindow)Application.Current.MainWindow;
            win.UI_ShowPanel(Hotkey.HotkeyType.Disabled);
        }
    }
}
