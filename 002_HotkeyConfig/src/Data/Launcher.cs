/*
 * Stores a trigger key and a file path, and raises PropertyChanged when either property is
 * replaced. Copy deep-copies the KeyCode so the new launcher does not share it. Clear resets both
 * parts in place, and Equals compares the path first and then the key.
 */
using System;
using System.ComponentModel;

namespace Hotkey_Config.Data
{
    public class Launcher : INotifyPropertyChanged
    {
        public KeyCode LauncherKey
        {
            get { return _launcherKey; }
            set { _launcherKey = value; OnPropertyChanged("LauncherKey"); }
        }
        private KeyCode _launcherKey = new KeyCode();
        public string FilePathAndName
        {
            get { return _filePathAndName; }
            set { _filePathAndName = value; OnPropertyChanged("FilePathAndName"); }
        }
        private string _filePathAndName = "";

        #region PropertyChangeEventHandling
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
        #endregion

        public Launcher() { }
        protected Launcher(KeyCode KeyCode, string FilePathAndName)
        {
            this.LauncherKey = KeyCode.Copy();
            this.FilePathAndName = FilePathAndName;
        }

        public Launcher Copy()
        {
            return new Launcher(this.LauncherKey, this.FilePathAndName);
        }

        /// <summary>
        /// Resets the existing KeyCode object instead of replacing it. As a result, LauncherKey's
        /// own change event is not raised; only the KeyCode's events fire.
        /// </summary>
        public void Clear()
        {
            this.LauncherKey.Clear();
            this.FilePathAndName = "";
        }

        public bool Equals(Launcher launchKey)
        {
            // Uses a case-sensitive ordinal string comparison, and FilePathAndName must be
            // non-null at this point.
            if (!this.FilePathAndName.Equals(launchKey.FilePathAndName)) return false;
            if (!this.LauncherKey.Equals(launchKey.LauncherKey)) return false;
            return true;
        }
    }
}
