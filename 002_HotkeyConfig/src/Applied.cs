using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using Hotkey_Config.Data;

namespace Hotkey_Config
{
    /// <summary>
    /// Remembers the active profile. Its name is kept in the value "Applied" under
    /// HKCU\Software\Shortcut Manager, and its file is &lt;name&gt;.cfg in the "Shortcut Manager
    /// Profile" folder under Personal.
    /// </summary>
    public class Applied
    {
        private const string __PROFILE_FOLDER_NAME__ = "Shortcut Manager Profile";
        public const string __Default_Extension__ = ".cfg";
        private const string __RegSubKey__ = @"Shortcut Manager";
        private const string __RegSubKeyName__ = @"Applied";
        private RegistryKey RegKey;
        public string m_sProfileFullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + '\\' + __PROFILE_FOLDER_NAME__;
        Setting m_Setting = new Setting (false);

        /// <summary>
        /// Failures are only logged, and Profile then stays an empty Profile.
        /// </summary>
        public Applied()
        {
            try
            {
                InitRegKey();
                Load();
            }
            catch (Exception e)
            {
                Debug.Log("Failed to initialize Applied Profile. " + e.Message);
            }
        }
        ~Applied()
        {
            RegKey.Close();
        }

        private void InitRegKey()
        {
            try
            {
                // The key is opened writable because the ProfileName setter writes to it.
                RegKey = Registry.CurrentUser.OpenSubKey(@"Software\Shortcut Manager", true);
                if (RegKey == null)
                {
                    RegKey = Registry.CurrentUser.CreateSubKey(@"Software\Shortcut Manager");
                }
            }
            catch (Exception e)
            {
                Debug.Log("Failed to initialize registry key. " + e.Message);
            }
        }

        private string GetAppliedProfileName()
        {
            try
            {
                String sProfileName = (String)RegKey.GetValue(__RegSubKeyName__);
                if (sProfileName == null)
                {
                    return "";
                }
                return sProfileName;
            }
            catch (Exception e)
            {
                Debug.Log("Failed to get Applied Profile name. " + e.Message);
                return "";
            }
        }

        private bool SetAppliedProfileName(String profileName)
        {
            try
            {
                RegKey.SetValue(__RegSubKeyName__, profileName);
                return true;
            }
            catch (Exception e)
            {
                Debug.Log("Failed to set Applied Profile name. " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// A missing profile file resets both Profile and the name stored in the registry.
        /// </summary>
        public void Load()
        {
            try
            {
                if (File.Exists(ProfilePath))
                {
                    Profile = m_Setting.LoadProfileXML(ProfilePath);
                }
                else
                {
                    Clear();
                }
            }
            catch (Exception e)
            {
                Debug.Log("Failed to load Applied Profile. " + e.Message);
            }
        }

        public void Clear()
        {
            Profile = new Profile();
            ProfileName = "";
        }

        private String _profileName = "";
        /// <summary>
        /// Reads the registry on every get, and _profileName only holds the last result. A missing
        /// value gives "".
        /// </summary>
        public String ProfileName
        {
            get
            {
                try
                {
                    _profileName = GetAppliedProfileName();
                }
                catch (Exception e)
                {
                    _profileName = "";
                    Debug.Log("Failed to get Applied Profile name. " + e.Message);
                }
                return _profileName;
            }

            set
            {
                try
                {
                    // SetAppliedProfileName catches its own errors, so a failed registry write
                    // still updates _profileName.
                    SetAppliedProfileName(value);
                    _profileName = value;
                }
                catch (Exception e)
                {
                    _profileName = "";
                    MessageBox.Show (e.Message);
                    Debug.Log("Failed to set Applied Profile name. " + e.Message);
                }
            }
        }

        public String ProfilePath
        {
            // For the name "Work" this gives <Personal>\Shortcut Manager Profile\Work.cfg. An
            // empty name gives a path ending in "\.cfg".
            get { return m_sProfileFullPath + '\\' + ProfileName + __Default_Extension__; }
        }

        public bool Exists 
        { 
            get 
            {
                try
                {
                    return File.Exists(ProfilePath);
                }
                catch (Exception e)
                {
                    Debug.Log("Failed to check existence of Applied Profile. " + e.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true only when no name is stored. A name whose file is missing is cleared as a
        /// side effect; that call still returns false, and the next call returns true.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (ProfileName == "")
                {
                    return true;
                }

                if (!Exists)
                {
                    Clear();
                }
                return false;
            }
        }

        public Profile Profile = new Profile();
    }
}
