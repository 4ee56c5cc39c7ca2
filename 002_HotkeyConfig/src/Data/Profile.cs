/*
 * Groups a named list of Hotkey objects with the display state for a profile entry. The Visibility
 * setter keeps CollapsedIconVisibility opposite to it. Copy and Replace deep-copy every hotkey, so
 * the two profiles never share Hotkey objects. Equals compares the fast-response flag and the
 * first nine hotkeys, and Exist searches the hotkeys for a packed key code.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;

namespace Hotkey_Config.Data
{
    public class Profile : INotifyPropertyChanged
    {
        public string ProfileName
        {
            get { return _profilename; }
            set { _profilename = value; OnPropertyChanged("ProfileName"); }
        }
        private string _profilename;
        /// <summary>
        /// This property has no setter, so the collection instance stays fixed for the profile's
        /// lifetime. Bindings to it stay valid, and its contents change only through calls such as
        /// Add and Clear.
        /// </summary>
        public ObservableCollection<Hotkey> Hotkeys
        {
            get { return _hotkeys; }
        }
        private ObservableCollection<Hotkey> _hotkeys = new ObservableCollection<Hotkey>();
        public Visibility Visibility
        {
            get { return _visibility; }
            // Setting Visible makes the icon Collapsed; setting Hidden or Collapsed makes the icon
            // Visible.
            set { _visibility = value; if (_visibility == Visibility.Visible) CollapsedIconVisibility = Visibility.Collapsed; else CollapsedIconVisibility = Visibility.Visible; OnPropertyChanged("Visibility"); }
        }
        private Visibility _visibility = Visibility.Collapsed;
        public Visibility CollapsedIconVisibility
        {
            get { return _collapsedIconVisibility; }
            set { _collapsedIconVisibility = value; OnPropertyChanged("CollapsedIconVisibility"); }
        }
        private Visibility _collapsedIconVisibility;
        public Visibility AppliedIconVisibility
        {
            get { return _appliedIconVisibility; }
            set { _appliedIconVisibility = value; OnPropertyChanged("AppliedIconVisibility"); }
        }
        private Visibility _appliedIconVisibility = Visibility.Collapsed;
        public bool FastResponse
        {
            get { return _fastResponse; }
            set { _fastResponse = value; OnPropertyChanged("FastResponse"); }
        }
        private bool _fastResponse;

        public Profile() { }
        protected Profile(string ProfileName, ObservableCollection<Hotkey> Hotkeys, Visibility Visibility)
        {
            this.ProfileName = ProfileName;
            foreach (Hotkey h in Hotkeys)
            {
                this.Hotkeys.Add(h.Copy());
            }
            this.Visibility = Visibility.Visible;
        }

        public Profile Copy()
        {
            return new Profile(this.ProfileName, this.Hotkeys, this.Visibility);
        }

        public void Replace(Profile copiedProfile)
        {
            this.ProfileName = copiedProfile.ProfileName;
            // Clears and refills the same collection rather than assigning a new one, so observers
            // receive Reset and Add notifications.
            this.Hotkeys.Clear();
            foreach (Hotkey h in copiedProfile.Hotkeys)
            {
                this.Hotkeys.Add(h.Copy());
            }
            this.Visibility = copiedProfile.Visibility;
        }

        /// <summary>
        /// Both profiles must hold at least nine hotkeys, or the indexing throws. Entries past the
        /// ninth, and ProfileName, are not compared.
        /// </summary>
        public bool Equals(Profile p)
        {
            if (FastResponse != p.FastResponse) return false;
            for (int i = 0; i < 9; i++)
            {
                if (!this.Hotkeys[i].Equals(p.Hotkeys[i])) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the index of the first hotkey whose nonzero packed code equals the argument; for
        /// example, a search for 0x241 that matches at index 3 returns 3. With no match it returns
        /// 0. A hotkey whose packed code is zero is never matched.
        /// </summary>
        public int Exist(uint HotkeyFlagAndValue)
        {
            int ret = 0;
            for (int i = 0; i < this.Hotkeys.Count; i++)
            {
                if (this.Hotkeys[i].HotkeyKeyCode.GetFlagAndValue() != 0 && this.Hotkeys[i].HotkeyKeyCode.GetFlagAndValue() == HotkeyFlagAndValue)
                {
                    return i;
                }
            }
            return ret;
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
