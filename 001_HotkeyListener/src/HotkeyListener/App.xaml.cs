using System.Windows;

namespace HotkeyListener
{
    public partial class App : Application
    {
    }
}
