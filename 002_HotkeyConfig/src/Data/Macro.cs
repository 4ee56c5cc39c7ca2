/*
 * Describes a macro as four parallel arrays of 20 slots each, so slot i combines KeyValue[i],
 * KeyFlag[i], KeyDelay[i] and KeyDnU[i]. It also holds a loop count, a loop delay and a Respond
 * setting. Copy clones every array through the protected constructor, so the copy and the source
 * can be edited separately. Clear can reset the step arrays and the loop settings independently,
 * and Equals compares all slots and the three scalars.
 */
using System.ComponentModel;

namespace Hotkey_Config.Data
{
    public class Macro : INotifyPropertyChanged
    {
        public uint[] KeyValue
        {
            get { return _keyValue; }
            set { _keyValue = value; OnPropertyChanged("KeyValue"); }
        }
        private uint[] _keyValue = new uint[20];
        public int[] KeyFlag
        {
            get { return _keyFlag; }
            set { _keyFlag = value; OnPropertyChanged("KeyFlag"); }
        }
        private int[] _keyFlag = new int[20];
        public int[] KeyDelay
        {
            get { return _keyDelay; }
            set { _keyDelay = value; OnPropertyChanged("KeyDelay"); }
        }
        private int[] _keyDelay = new int[20];
        public int[] KeyDnU
        {
            get { return _keyDnU; }
            set { _keyDnU = value; OnPropertyChanged("KeyDnU"); }
        }
        private int[] _keyDnU = new int[20];
        /// <summary>
        /// Unlike the array properties, Loop, LoopDelay and Respond do not raise PropertyChanged
        /// when set, so bound views are not notified when they change.
        /// </summary>
        public int Loop
        {
            get { return _loop; }
            set { _loop = value; }
        }
        private int _loop = 0;
        public int LoopDelay
        {
            get { return _loopDelay; }
            set { _loopDelay = value; }
        }
        private int _loopDelay = 0;
        public int Respond
        {
            get { return _respond; }
            set { _respond = value; }
        }
        private int _respond = 0;

        #region PropertyChangeEventHandling
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
        #endregion

        public Macro() { }
        protected Macro(uint[] KeyValue, int[] KeyFlag, int[] KeyDelay, int[] KeyDnU, int Loop, int LoopDelay, int Respond)
        {
            // Calling Clone on an array of value types gives a separate array holding the same
            // elements.
            this.KeyValue = (uint[])(KeyValue.Clone());
            this.KeyFlag = (int[])(KeyFlag.Clone());
            this.KeyDelay = (int[])(KeyDelay.Clone());
            this.KeyDnU = (int[])(KeyDnU.Clone());
            this.Loop = Loop;
            this.LoopDelay = LoopDelay;
            this.Respond = Respond;
        }

        public Macro Copy()
        {
            return new Macro(this.KeyValue, this.KeyFlag, this.KeyDelay, this.KeyDnU, this.Loop, this.LoopDelay, this.Respond);
        }

        public void Clear(bool ClearMacro, bool ClearLoop)
        {
            // Replaces the arrays with new zero-filled ones instead of clearing them in place.
            // This raises PropertyChanged for each array and leaves any earlier reference to an
            // old array unchanged. Neither flag resets Respond.
            if (ClearMacro)
            {
                this.KeyValue = new uint[20];
                this.KeyFlag = new int[20];
                this.KeyDelay = new int[20];
                this.KeyDnU = new int[20];
            }
            if (ClearLoop)
            {
                this.Loop = 0;
                this.LoopDelay = 0;
            }
        }

        public bool Equals(Macro macro)
        {
            // Assumes every array in both macros has at least 20 slots; a shorter array would
            // throw IndexOutOfRangeException.
            for (int i = 0; i < 20; i++)
            {
                if (this.KeyValue[i] != macro.KeyValue[i] || this.KeyFlag[i] != macro.KeyFlag[i] || this.KeyDnU[i] != macro.KeyDnU[i] || this.KeyDelay[i] != macro.KeyDelay[i]) return false;
            }
            if (this.Loop != macro.Loop) return false;
            if (this.LoopDelay != macro.LoopDelay) return false;
            if (this.Respond != macro.Respond) return false;
            return true;
        }
    }
}
