/*
 * Holds a list of integer key entries and a comma-joined text form of them, and raises
 * PropertyChanged when either property is replaced. AddDisabledKey and RemoveDisabledKey edit the
 * list and then rebuild the text. Copy builds an independent list through the protected
 * constructor, and Equals compares two instances entry by entry.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Hotkey_Config.Data
{
    public class Disabled : INotifyPropertyChanged
    {
        public List<int> DisabledKeyInfo
        {
            get { return _disabledKeyInfo; }
            set { _disabledKeyInfo = value; OnPropertyChanged("DisabledKeyInfo"); }
        }
        private List<int> _disabledKeyInfo = new List<int>();
        public string DisabledKeyInfoContent
        {
            get
            {
                // Builds the text lazily on the first read while it is still empty; for example,
                // entries 3 and 7 give "3,7". Once the text is non-empty, this getter does not
                // rebuild it.
                if (_disabledKeyInfoContent == "" && this.DisabledKeyInfo.Count > 0) _disabledKeyInfoContent = String.Join(",", this.DisabledKeyInfo.ToArray());
                return _disabledKeyInfoContent;
            }
            set { _disabledKeyInfoContent = value; OnPropertyChanged("DisabledKeyInfoContent"); }
        }
        private string _disabledKeyInfoContent = "";

        #region PropertyChangeEventHandling
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
        #endregion

        public Disabled() { }
        protected Disabled(List<int> DisabledKeyInfo)
        {
            // Adds the entries one by one so the new instance does not share the caller's list.
            foreach (int idx in DisabledKeyInfo)
            {
                this.DisabledKeyInfo.Add(idx);
            }
        }

        public Disabled Copy()
        {
            return new Disabled(this.DisabledKeyInfo);
        }

        public void Clear()
        {
            this.DisabledKeyInfo.Clear();
        }

        public bool Equals(Disabled disKey)
        {
            // Order matters: lists {1,2} and {2,1} have equal counts but differ at index 0, so
            // they are not equal.
            if (this.DisabledKeyInfo.Count != disKey.DisabledKeyInfo.Count) return false;
            for (int i = 0; i < this.DisabledKeyInfo.Count; i++)
            {
                if (this.DisabledKeyInfo[i] != disKey.DisabledKeyInfo[i]) return false;
            }
            return true;
        }

        public void AddDisabledKey(int keyinfo)
        {
            this.DisabledKeyInfo.Add(keyinfo);
            this.DisabledKeyInfoContent = String.Join(",", this.DisabledKeyInfo.ToArray());
        }

        public void RemoveDisabledKey(int keyinfo)
        {
            // List.Remove drops only the first matching entry. A value that is not in the list
            // leaves the list unchanged, but the text is still rebuilt.
            this.DisabledKeyInfo.Remove(keyinfo);
            this.DisabledKeyInfoContent = String.Join(",", this.DisabledKeyInfo.ToArray());
        }

        public void ClearDisabledKey()
        {
            // Sets a marker text and leaves the list itself untouched.
            this.DisabledKeyInfoContent = "CLEAR";
        }
    }
}
