/*
 * Pairs a key value with a flag and raises PropertyChanged when either changes. Copy, Clear and
 * Equals let the other settings classes duplicate, reset and compare it as a value, and
 * GetFlagAndValue packs both parts into one number.
 */
using System.ComponentModel;

namespace Hotkey_Config.Data
{
    public class KeyCode : INotifyPropertyChanged
    {
        public uint KeyValue
        {
            get { return _keyValue; }
            set { _keyValue = value; OnPropertyChanged("KeyValue"); }
        }
        private uint _keyValue = 0;
        public int KeyFlag
        {
            get { return _keyFlag; }
            set { _keyFlag = value; OnPropertyChanged("KeyFlag"); }
        }
        private int _keyFlag = 0;

        #region PropertyChangeEventHandling
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
        #endregion

        public KeyCode() { }
        protected KeyCode(uint KeyValue, int KeyFlag)
        {
            this.KeyValue = KeyValue;
            this.KeyFlag = KeyFlag;
        }

        public KeyCode Copy()
        {
            return new KeyCode(this.KeyValue, this.KeyFlag);
        }

        public void Clear()
        {
            this.KeyValue = 0;
            this.KeyFlag = 0;
        }

        /// <summary>
        /// Shifts the flag up eight bits and adds the value: KeyValue 0x41 with KeyFlag 2 gives
        /// 0x41 + 0x200 = 0x241. If both are zero the result is 0, which Profile.Exist skips. The
        /// packed numbers stay distinct only while KeyValue is below 256.
        /// </summary>
        public uint GetFlagAndValue()
        {
            return (uint)(this.KeyValue + (this.KeyFlag << 8));
        }

        public bool Equals(KeyCode keycode)
        {
            if (this.KeyFlag != keycode.KeyFlag || this.KeyValue != keycode.KeyValue) return false;
            return true;
        }
    }
}
