/*
 * Models one configurable hotkey: a name, display text, a type that selects one of four actions,
 * the key that triggers it, and one settings object for each action kind (macro, message, disabled
 * list, launcher). Every property setter raises PropertyChanged. Copy goes through the protected
 * constructor, which deep-copies each nested settings object with its own Copy, so editing a copy
 * never touches the source. Equals compares field by field and delegates to each nested Equals.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Hotkey_Config.Data
{
    public class Hotkey : INotifyPropertyChanged
    {
        public string SetName
        {
            get { return _setName; }
            set { _setName = value; OnPropertyChanged("SetName"); }
        }
        private string _setName = "";
        public string HotkeyText
        {
            get { return _hotkeyText; }
            set { _hotkeyText = value; OnPropertyChanged("HotkeyText"); }
        }
        private string _hotkeyText = "";
        /// <summary>
        /// Type names which of the four nested settings objects applies. All four objects exist
        /// from construction and are kept whatever type is chosen.
        /// </summary>
        public enum HotkeyType { Disabled, Macro, Message, Launcher };
        public HotkeyType Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged("Type"); }
        }
        private HotkeyType _type = HotkeyType.Disabled;
        public Visibility OptionVisibility
        {
            get { return _optionVisibility; }
            set { _optionVisibility = value; OnPropertyChanged("OptionVisibility"); }
        }
        /// <summary>
        /// Starts at the enum default, Visibility.Visible, until it is assigned.
        /// </summary>
        private Visibility _optionVisibility;
        public Macro MacroKey
        {
            get { return _macroKey; }
            set { _macroKey = value; OnPropertyChanged("MacroKey"); }
        }
        private Macro _macroKey = new Macro();
        public Message Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }
        private Message _message = new Message();
        public Disabled DisabledKey
        {
            get { return _disabledKey; }
            set { _disabledKey = value; OnPropertyChanged("DisabledKey"); }
        }
        private Disabled _disabledKey = new Disabled();
        public Launcher LauncherKey
        {
            get { return _launcherKey; }
            set { _launcherKey = value; OnPropertyChanged("LauncherKey"); }
        }
        private Launcher _launcherKey = new Launcher();
        public KeyCode HotkeyKeyCode
        {
            get { return _hotkeyKeyCode; }
            set { _hotkeyKeyCode = value; OnPropertyChanged("HotkeyKeyCode"); }
        }
        private KeyCode _hotkeyKeyCode = new KeyCode();

        public Hotkey() { }
        /// <summary>
        /// Assigns through the property setters, so each assignment raises PropertyChanged. The
        /// nested objects are copied rather than shared, so the caller's instances stay independent
        /// of the new hotkey.
        /// </summary>
        protected Hotkey(string SetName, string HotkeyText, HotkeyType Type, Visibility OptionVisibility, Macro MacroKey, Message Message, Disabled DisabledKey, Launcher LauncherKey, KeyCode HotkeyKeyCode)
        {
            this.SetName = SetName;
            this.HotkeyText = HotkeyText;
            this.Type = Type;
            this.OptionVisibility = OptionVisibility;
            this.MacroKey = MacroKey.Copy();
            this.Message = Message.Copy();
            this.DisabledKey = DisabledKey.Copy();
            this.LauncherKey = LauncherKey.Copy();
            this.HotkeyKeyCode = HotkeyKeyCode.Copy();
        }

        public Hotkey Copy()
        {
            return new Hotkey(SetName, HotkeyText, Type, OptionVisibility, MacroKey, this.Message, DisabledKey, LauncherKey, HotkeyKeyCode);
        }

        /// <summary>
        /// Stops at the first difference. OptionVisibility is not compared, so two hotkeys that
        /// differ only in it count as equal. The argument and every nested object on both sides
        /// must be non-null.
        /// </summary>
        public bool Equals(Hotkey h)
        {
            if (this.SetName != h.SetName) return false;
            if (this.HotkeyText != h.HotkeyText) return false;
            if (this.Type != h.Type) return false;
            if (!this.HotkeyKeyCode.Equals(h.HotkeyKeyCode)) return false;
            if (!this.DisabledKey.Equals(h.DisabledKey)) return false;
            if (!this.MacroKey.Equals(h.MacroKey)) return false;
            if (!this.Message.Equals(h.Message)) return false;
            if (!this.LauncherKey.Equals(h.LauncherKey)) return false;
            return true;
        }

        #region PropertyChangeEventHandling
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
        #endregion
    }
}
