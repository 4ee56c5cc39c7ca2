using System;
using System.Windows;
using System.Windows.Threading;

namespace Hotkey_Config.Locales
{
    public static class uiElementExtension
    {
        private static readonly Action EmptyDelegate = delegate { };

        /// <summary>
        /// Lets the dispatcher render the element before the caller goes on.
        /// </summary>
        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
