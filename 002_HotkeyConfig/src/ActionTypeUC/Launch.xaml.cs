/*
 * A WPF user control that edits the file path of the Launcher in its DataContext. Browsing,
 * clearing or typing in the path box updates that path and asks the Setting object held in Tag to
 * save. A DataContext change caches the new Launcher, moves the caret to the end of the box and
 * refreshes the control.
 */
using System.Windows;
using System.Windows.Controls;
using Hotkey_Config.Data;
using Hotkey_Config.Locales;
using Microsoft.Win32;

namespace Hotkey_Config.ActionTypeUC
{
    /// <summary>
    /// Launch.xaml 的互動邏輯
    /// </summary>
    public partial class Launch : UserControl
    {
        /// <summary>
        /// Stays null until the first DataContext change, so the browse and clear handlers depend
        /// on that having happened.
        /// </summary>
        Launcher m_Lancher;
        /// <summary>
        /// The owner sets this while bindings are being built so that text changes made then are
        /// not saved.
        /// </summary>
        public bool m_bIsCreatingDataBinding = false;

        public Launch()
        {
            InitializeComponent();
        }

        private void btn_browser_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            // ShowDialog returns a nullable bool, so a cancelled dialog gives false and nothing is
            // written.
            if (openFileDialog1.ShowDialog() == true  &&  openFileDialog1.FileName != "")
            {
                m_Lancher.FilePathAndName = openFileDialog1.FileName;
                ((Setting)Tag).SaveWhenHotkeySetChanged();
            }
        }

        private void UC_Launcher_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_Lancher = (Launcher)this.DataContext;
            // Calls the Loaded handler directly so the caret also moves to the end when the data
            // changes.
            UC_Launcher_Loaded(sender, null);
            UC_Launcher.Refresh();
        }

        private void UC_Launcher_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_Lancher != null)
            {
                //*** 將游標移到最後一格
                tbox_launchFilePath.CaretIndex = tbox_launchFilePath.Text.Length;
            }
        }

        private void btn_clearMsg_Click(object sender, RoutedEventArgs e)
        {
            tbox_launchFilePath.Text = "";
            m_Lancher.FilePathAndName = "";           //*** 若過度關漢書 textbox 欄位即使是空白, 但 model 仍有值, 只好強制清除 model 的值
            ((Setting)Tag).Save();
        }

        private void tbox_launchFilePath_TextChanged(object sender, TextChangedEventArgs e)
        {
            //*** 當 initialize 時, 只設定 data binding, 不可以回寫 Setting.XML !
            if (m_bIsCreatingDataBinding == false) ((Setting)Tag).SaveWhenHotkeySetChanged();  //*** OnTextChanged
        }

        /// <summary>
        /// The cast throws unless Application.Current.MainWindow is a MainWindow.
        /// </summary>
        private void tbox_launchFilePath_GotFocus(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).Switch_Hotkey_Status_After_Checking_ECRAM(false);
        }
    }
}
