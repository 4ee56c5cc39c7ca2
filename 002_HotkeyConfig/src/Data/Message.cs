/*
 * Holds message text plus two five-slot groups of key values and flags, one labeled start and one
 * labeled end, and raises PropertyChanged when any property is replaced. Copy clones all four
 * arrays through the protected constructor. Clear swaps in fresh zeroed arrays and empty text, and
 * Equals compares the text before comparing every slot.
 */
using System;
using System.ComponentModel;

namespace Hotkey_Config.Data
{
    public class Message : INotifyPropertyChanged
    {
        public uint[] StartKeyValue
        {
            get { return _startKeyValue; }
            set { _startKeyValue = value; OnPropertyChanged("StartKeyValue"); }
        }
        /// <summary>
        /// Index i of StartKeyValue pairs with index i of StartKeyFlag, and the End arrays pair the
        /// same way.
        /// </summary>
        private uint[] _startKeyValue = new uint[5];
        public int[] StartKeyFlag
        {
            get { return _startKeyFlag; }
            set { _startKeyFlag = value; OnPropertyChanged("StartKeyFlag"); }
        }
        private int[] _startKeyFlag = new int[5];
        public uint[] EndKeyValue
        {
            get { return _endKeyValue; }
            set { _endKeyValue = value; OnPropertyChanged("EndKeyValue"); }
        }
        private uint[] _endKeyValue = new uint[5];
        public int[] EndKeyFlag
        {
            get { return _endKeyFlag; }
            set { _endKeyFlag = value; OnPropertyChanged("EndKeyFlag"); }
        }
        private int[] _endKeyFlag = new int[5];
        public string MsgText
        {
            get { return _msgText; }
            set { _msgText = value; OnPropertyChanged("MsgText"); }
        }
        private string _msgText = "";

        #region PropertyChangeEventHandling
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
        #endregion

        public Message() { }
        protected Message(uint[] StartKeyValue, int[] StartKeyFlag, uint[] EndKeyValue, int[] EndKeyFlag, string MsgText)
        {
            this.StartKeyValue = (uint[])(StartKeyValue.Clone());
            this.StartKeyFlag = (int[])(StartKeyFlag.Clone());
            this.EndKeyValue = (uint[])(EndKeyValue.Clone());
            this.EndKeyFlag = (int[])(EndKeyFlag.Clone());
            this.MsgText = MsgText;
        }

        public Message Copy()
        {
            return new Message(this.StartKeyValue, this.StartKeyFlag, this.EndKeyValue, this.EndKeyFlag, this.MsgText);
        }

        public void Clear()
        {
            // Assigns new arrays rather than zeroing the old ones in place, so each setter raises
            // PropertyChanged and any earlier reference keeps its old values.
            this.StartKeyValue = new uint[5];
            this.StartKeyFlag = new int[5];
            this.EndKeyValue = new uint[5];
            this.EndKeyFlag = new int[5];
            this.MsgText = "";
        }

        public bool Equals(Message msg)
        {
            if (!this.MsgText.Equals(msg.MsgText)) return false;
            // The loop is fixed at five slots to match the default array sizes, so arrays assigned
            // with fewer than five elements would throw here.
            for (int i = 0; i < 5; i++)
            {
                if (this.StartKeyValue[i] != msg.StartKeyValue[i] || this.StartKeyFlag[i] != msg.StartKeyFlag[i] || this.EndKeyValue[i] != msg.EndKeyValue[i] || this.EndKeyFlag[i] != msg.EndKeyFlag[i]) return false;
            }
            return true;
        }
    }
}
