using System.Windows;

namespace Hotkey_Config
{
    public partial class App : Application
    {
    }
}
