using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Hotkey_Config
{
    /// <summary>
    /// One key of a keyboard layout: a rectangle that the layouts colour by the key's hotkey type,
    /// captioned with the key's name.
    /// </summary>
    public partial class KeyButton : UserControl
    {
        public enum ButtonStyle { normal, macro, message, disable, launcher };
        public enum MouseEnterSettings { Normal, Macro, Message, Disabled, Launcher };

        public ButtonStyle ChangeButtonStyle { get; set; }
        public string EnterStatic { get; set; }

        public Brush RectBackground
        {
            get { return uxRect.Fill; }
            set { uxRect.Fill = value; }
        }

        public KeyButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// No layout gives a caption, so the key shows its x:Name with "_" as spaces.
        /// </summary>
        private void KeyButton_Loaded(object sender, RoutedEventArgs e)
        {
            uxTextTextBlock.Text = Name.Replace('_', ' ').Trim();
        }
    }
}
