/*
 * Loads, names and saves hotkey profiles as XML .cfg files kept in a folder under the user's
 * Documents directory, and holds them in the observable Profiles collection. The constructors fill
 * that collection, either from every .cfg in the folder or from one given file, and both go
 * through LoadProfileXML. LoadProfileXML and SaveProfile share m_XmlDoc, each replacing it with a
 * fresh document first, and the private node helpers act on whichever document is current. Save
 * and SaveWhenHotkeySetChanged write the profile at SelectedProfileIndex, so that index must name
 * an existing entry. Every text value is written through XmlConvert.EncodeName and read back
 * through DecodeName.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Xml;
using System.Windows.Controls;
using System.Linq;

namespace Hotkey_Config.Data
{
    public class Setting
    {
        /// <summary>
        /// Folder name joined to the Documents path in m_sProfileFullPath; GetFullName places every
        /// profile file inside it.
        /// </summary>
        private const string __PROFILE_FOLDER_NAME__ = "Shortcut Manager Profile";
        /// <summary>
        /// The constructors replace this initial collection, except the bool constructor, which
        /// keeps it empty.
        /// </summary>
        private ObservableCollection<Profile> _profiles = new ObservableCollection<Profile>();
        private XmlDocument m_XmlDoc;
        public string m_sProfileFullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + __PROFILE_FOLDER_NAME__;
        /// <summary>
        /// -1 means nothing is selected; only the parameterless constructor moves it to 0, and only
        /// when at least one profile loads.
        /// </summary>
        private int _selectedProfileIndex = -1;
        private int _selectedHotkeyIndex = 0;


        public ObservableCollection<Profile> Profiles { get { return _profiles; } }
        public int SelectedProfileIndex { get { return _selectedProfileIndex; } set { _selectedProfileIndex = value; } }
        public int SelectedHotkeyIndex { get { return _selectedHotkeyIndex; } set { _selectedHotkeyIndex = value; } }

        /// <summary>
        /// Creates the profile folder if needed, then loads each .cfg in it; a file that fails to
        /// parse is logged and skipped. Each loaded name is made unique against the profiles
        /// already added, and an IO exception stops loading while keeping those already in the
        /// list.
        /// </summary>
        public Setting()
        {
            _profiles = new ObservableCollection<Profile>();
            Profile p = new Profile();
			
			try
			{
				if (!Directory.Exists(m_sProfileFullPath))
				{
					Directory.CreateDirectory(m_sProfileFullPath);
				}

				String[] sProfileList = Directory.GetFiles(m_sProfileFullPath, "*.cfg");
				if (sProfileList != null)
				{
					Profile p1;
					foreach (String s in sProfileList)
					{
						p1 = LoadProfileXML(s);
						if (p1 != null)
							_profiles.Add(p1);
						else
							Console.WriteLine(s + " is corrupted.");
					}
					// With zero profiles loaded the selection stays -1.
					if (_profiles.Count > 0)
						_selectedProfileIndex = 0;
				}
				else
					Console.WriteLine("There is no profile.");
			}
			catch (Exception ex)
			{
                Console.WriteLine(ex.Message + " While loading profiles.");
			}
        }
        
        /// <summary>
        /// Loads the single file at appliedConfigPath if it exists, leaving Profiles empty if it
        /// fails to parse; otherwise writes a new Profile with no default sets to that path,
        /// overwriting.
        /// </summary>
        public Setting(string appliedConfigPath)
        {
            _profiles = new ObservableCollection<Profile>();
            if (File.Exists(appliedConfigPath))
            {
                Profile p = LoadProfileXML(appliedConfigPath);
                if (p != null)
                    _profiles.Add(p);
            }
            else
            {
                _profiles.Add(new Profile());
                SaveProfile(_profiles[0], appliedConfigPath, true);
            }
        }

        /// <summary>
        /// Leaves Profiles empty and the selection at -1.
        /// </summary>
        public Setting(bool param)
        {
        }

        /// <summary>
        /// Returns the profile from the file, or a new one holding the nine default sets, and
        /// writes it back with overwrite so the file exists afterwards with a fresh update stamp.
        /// If parsing fails prof is null, the save step logs the resulting exception, and null is
        /// returned.
        /// </summary>
        public Profile LoadAppliedProfile(string appliedConfigPath)
        {
            Profile prof;
            if (File.Exists(appliedConfigPath))
            {
                prof = LoadProfileXML(appliedConfigPath);
            }
            else
            {
                prof = new Profile();
                InsertDefaultHotkeys(prof);
            }
            SaveProfile(prof, appliedConfigPath, true);
            return prof;
        }
        
        /// <summary>
        /// Rebuilds a Profile from one .cfg file; the name comes from the file name without
        /// extension, made unique against Profiles, so a second "Game" becomes "Game (2)". A
        /// missing node reads as "" and a non-numeric field makes Convert throw, so any malformed
        /// set ends in the catch and returns null.
        /// </summary>
        public Profile LoadProfileXML(string profileFullPathAndFilename)
        {
            try
            {
                m_XmlDoc = new XmlDocument();
                m_XmlDoc.Load(profileFullPathAndFilename);
                String noneDuplicateName = GetNoneDuplicateProfileName(_profiles.ToArray(), Path.GetFileNameWithoutExtension(profileFullPathAndFilename));
                Profile p = new Profile{ProfileName=noneDuplicateName};
                
                // Matches hotkey_set elements at any depth under a root element, in document
                // order.
                XmlNodeList hotkeySetNodeList = m_XmlDoc.SelectNodes("//root//hotkey_set");
                if (hotkeySetNodeList != null)
                {
                    int index = 0;
                    foreach (XmlNode hotkeySet in hotkeySetNodeList)
                    {
                        Hotkey h = new Hotkey();
                        h.SetName = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("set_name"));
                        // The text must be the exact name of a HotkeyType member, as SaveProfile
                        // writes it with ToString; any other text throws.
                        h.Type = (Hotkey.HotkeyType)Enum.Parse(typeof(Hotkey.HotkeyType), GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("hotkey_type")));
                        if (h.Type == Hotkey.HotkeyType.Disabled)
                        {
                            h.OptionVisibility = Visibility.Collapsed;
                        }
                        // Stored as "flag,value", flag first, the same order SaveProfile writes.
                        String[] hotkeyFlagValue = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("hotkey_keycode")).Split(',');
                        h.HotkeyKeyCode = new KeyCode() { KeyFlag = Convert.ToInt32(hotkeyFlagValue[0]), KeyValue = Convert.ToUInt32(hotkeyFlagValue[1]) };
                        h.HotkeyText = new KeyboardCodeProcess.KeyboardInfo().GetKeyString(h.HotkeyKeyCode.KeyValue, h.HotkeyKeyCode.KeyFlag);
                        String[] sMacroKey = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("macro_key")).Split(',');
                        h.MacroKey = new Macro();
                        // macro_key holds 20 groups of four numbers (flag, value, KeyDnU, delay);
                        // for example step i = 2 reads entries 8 to 11, and fewer than 80 entries
                        // throws.
                        for (int i = 0; i < 20; ++i)
                        {
                            h.MacroKey.KeyFlag[i] = Convert.ToInt32(sMacroKey[i * 4]);
                            h.MacroKey.KeyValue[i] = Convert.ToUInt32(sMacroKey[i * 4 + 1]);
                            h.MacroKey.KeyDnU[i] = Convert.ToInt32(sMacroKey[i * 4 + 2]);
                            h.MacroKey.KeyDelay[i] = Convert.ToInt32(sMacroKey[i * 4 + 3]);
                        }
                        String[] sLoop = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("loop")).Split(',');
                        h.MacroKey.Loop = Convert.ToInt32(sLoop[0]);
                        h.MacroKey.LoopDelay = Convert.ToInt32(sLoop[1]);

                        String sRespond = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("respond"));
                        h.MacroKey.Respond = Convert.ToInt32(sRespond);

                        // Message keys are five pairs stored value first, then flag, the reverse
                        // of hotkey_keycode.
                        String[] sStartMsgKey = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("message").SelectSingleNode("start_key")).Split(',');
                        String[] sEndMsgKey = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("message").SelectSingleNode("end_key")).Split(',');
                        h.Message = new Message();
                        for (int i = 0; i < 5; ++i)
                        {
                            h.Message.StartKeyValue[i] = Convert.ToUInt32(sStartMsgKey[i * 2]);
                            h.Message.StartKeyFlag[i] = Convert.ToInt32(sStartMsgKey[i * 2 + 1]);
                            h.Message.EndKeyValue[i] = Convert.ToUInt32(sEndMsgKey[i * 2]);
                            h.Message.EndKeyFlag[i] = Convert.ToInt32(sEndMsgKey[i * 2 + 1]);
                        }
                        h.Message.MsgText = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("message").SelectSingleNode("message_text"));

                        String[] sDisabledKey = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("disabled_key")).Split(',');
                        h.DisabledKey = new Disabled();
                        // Pairs of keycode and flag are packed into one int as keycode + (flag <<
                        // 8), so "65,1" becomes 65 + 256 = 321. An empty field splits into one
                        // element, giving 0 pairs; an odd trailing element is ignored.
                        for (int i = 0; i < sDisabledKey.Length/2; ++i)
                        {
                            h.DisabledKey.AddDisabledKey(Convert.ToInt32(sDisabledKey[i * 2]) + (Convert.ToInt32(sDisabledKey[i * 2 + 1]) << 8));
                            // shift 8 bit since "keycode, flag, keycode, flag...."
                        }

                        // Stored flag first, then value, like hotkey_keycode.
                        String[] sLauncherKey = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("launcher").SelectSingleNode("launch_key")).Split(',');
                        h.LauncherKey = new Launcher()
                                    {
                                        LauncherKey = new KeyCode() { KeyFlag = Convert.ToInt32(sLauncherKey[0]), KeyValue = Convert.ToUInt32(sLauncherKey[1]) },
                                        FilePathAndName = GetNodeInnerTextDecoded(hotkeySet.SelectSingleNode("launcher").SelectSingleNode("launch_file"))
                                    };
                        // The running index appends sets in the order they appear in the file.
                        p.Hotkeys.Insert(index++, h);
                    }
                }
                return p;
            }
			catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
				return null;
            }

        }

        /// <summary>
        /// Returns profileNameToCheck, or a variant that equals no ProfileName in the list; the
        /// while body always returns, so it acts as an if. On a match, a name ending in "(n)" with
        /// integer n is retried as n + 1, otherwise " (2)" is appended, and the recursion rechecks
        /// the whole list. For example, with {"A", "A (2)"} and "A": "A" matches and becomes "A
        /// (2)", which matches and becomes "A (3)", which is returned.
        /// </summary>
        public string GetNoneDuplicateProfileName(Profile[] ProfileList, string profileNameToCheck)
        {
            foreach (Profile p in ProfileList)
            {
                while (p.ProfileName.Equals(profileNameToCheck))
                {
                    // A '(' at position 0 is not treated as a counter, and text after ')' is kept,
                    // so "A (3)b" becomes "A (4)b"; non-numeric text such as "A (x)" gets " (2)"
                    // appended.
                    if (p.ProfileName.LastIndexOf('(') > 0)
                    {
                        if (p.ProfileName.IndexOf(')', p.ProfileName.LastIndexOf('(')) > 0)
                        {
                            int num;
                            if (Int32.TryParse(p.ProfileName.Substring(p.ProfileName.LastIndexOf('(') + 1, p.ProfileName.IndexOf(')', p.ProfileName.LastIndexOf('(')) - p.ProfileName.LastIndexOf('(') - 1), out num))
                                return GetNoneDuplicateProfileName(ProfileList, (p.ProfileName.Substring(0, p.ProfileName.LastIndexOf('(') + 1) + (num + 1) + p.ProfileName.Substring(p.ProfileName.IndexOf(')', p.ProfileName.LastIndexOf('('))))); 
                        }
                    }
                    return GetNoneDuplicateProfileName(ProfileList, profileNameToCheck + " (2)");
                }
            }
            return profileNameToCheck;
        }

        /// <summary>
        /// Same renaming rule as GetNoneDuplicateProfileName, applied to hotkey set names.
        /// </summary>
        public string GetNoneDuplicateHotkeySetName(Hotkey[] HotkeyList, string hotkeySetNameToCheck)
        {
            foreach (Hotkey h in HotkeyList)
            {
                while (h.SetName.Equals(hotkeySetNameToCheck))
                {
                    if (h.SetName.LastIndexOf('(') > 0)
                    {
                        if (h.SetName.IndexOf(')', h.SetName.LastIndexOf('(')) > 0)
                        { 
                            int num;
                            if (Int32.TryParse(h.SetName.Substring(h.SetName.LastIndexOf('(') + 1, h.SetName.IndexOf(')', h.SetName.LastIndexOf('(')) - h.SetName.LastIndexOf('(') - 1), out num))
                                return GetNoneDuplicateHotkeySetName(HotkeyList, (h.SetName.Substring(0, h.SetName.LastIndexOf('(') + 1) + (num + 1) + h.SetName.Substring(h.SetName.IndexOf(')', h.SetName.LastIndexOf('('))))); 
                        }
                    }
                    return GetNoneDuplicateHotkeySetName(HotkeyList, hotkeySetNameToCheck + " (2)");
                }
            }
            return hotkeySetNameToCheck;
        }

        public string GetFullName(string filename)
        {
            // For example, "Game" becomes the profile folder path + "\Game.cfg".
            return m_sProfileFullPath + @"\" + filename + ".cfg";
        }

        /// <summary>
        /// Adds a profile with the nine default sets, saves it without overwrite and selects it. If
        /// the file already exists, a message box is shown and nothing is written, but the profile
        /// still stays in the list.
        /// </summary>
        public void CreateNewProfile(string profilName)
        {
            Profile p = new Profile() { ProfileName = profilName };
            InsertDefaultHotkeys(p);
            _profiles.Add(p);
            SaveProfile(p, false);
            SelectedProfileIndex = _profiles.Count - 1;
        }

        /// <summary>
        /// Puts a Disabled set with collapsed options at index 0 and eight Macro sets at 1 to 8,
        /// ahead of any sets already in the profile.
        /// </summary>
        public void InsertDefaultHotkeys(Profile p)
        {
			p.Hotkeys.Insert(0, new Hotkey() { SetName = "Disabled Keys", Type = Hotkey.HotkeyType.Disabled, OptionVisibility = Visibility.Collapsed});
			p.Hotkeys.Insert(1, new Hotkey() { SetName = "Hotkey Set 1", Type = Hotkey.HotkeyType.Macro});
            p.Hotkeys.Insert(2, new Hotkey() { SetName = "Hotkey Set 2", Type = Hotkey.HotkeyType.Macro});
            p.Hotkeys.Insert(3, new Hotkey() { SetName = "Hotkey Set 3", Type = Hotkey.HotkeyType.Macro});
            p.Hotkeys.Insert(4, new Hotkey() { SetName = "Hotkey Set 4", Type = Hotkey.HotkeyType.Macro});
            p.Hotkeys.Insert(5, new Hotkey() { SetName = "Hotkey Set 5", Type = Hotkey.HotkeyType.Macro});
            p.Hotkeys.Insert(6, new Hotkey() { SetName = "Hotkey Set 6", Type = Hotkey.HotkeyType.Macro});
            p.Hotkeys.Insert(7, new Hotkey() { SetName = "Hotkey Set 7", Type = Hotkey.HotkeyType.Macro});
            p.Hotkeys.Insert(8, new Hotkey() { SetName = "Hotkey Set 8", Type = Hotkey.HotkeyType.Macro });
        }

        /// <summary>
        /// Editing the profile marked as applied clears its icon and tells the main window to
        /// switch the hotkey status off before writing the file.
        /// </summary>
        public void SaveWhenHotkeySetChanged()
        {
            if (Profiles[SelectedProfileIndex].AppliedIconVisibility == Visibility.Visible)
            {
                Profiles[SelectedProfileIndex].AppliedIconVisibility = Visibility.Collapsed;
                ((MainWindow)Application.Current.MainWindow).Switch_Hotkey_Status_Without_Checking_ECRAM(false);
            }

            Save();
        }
        /// <summary>
        /// Overwrites the selected profile's file, located by its current ProfileName.
        /// </summary>
        public void Save()
        {
            SaveProfile(Profiles[SelectedProfileIndex], GetFullName(Profiles[SelectedProfileIndex].ProfileName), true);
        }
        public void SaveProfile(Profile p, bool overwrite)
        {
            SaveProfile(p, GetFullName(p.ProfileName), overwrite);
        }
        /// <summary>
        /// The whole document is built in memory before the file is touched, so an exception while
        /// building it leaves the existing file in place. Element order and field formats mirror
        /// what LoadProfileXML reads back.
        /// </summary>
        public void SaveProfile(Profile p, String fullPathAndName, bool overwrite)
        {
            try
            {
                m_XmlDoc = new XmlDocument();
                XmlDeclaration declaration = m_XmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                m_XmlDoc.AppendChild(declaration);
                XmlElement root = m_XmlDoc.CreateElement("root");
                //General settings
                XmlElement generalInfo = m_XmlDoc.CreateElement("GeneralInfo");
                // This timestamp is written but never read by LoadProfileXML.
                AppendXmlElement(generalInfo, "update", DateTime.Now.ToString());
                root.AppendChild(generalInfo);
                //Hotkey settings
                foreach(Hotkey h in p.Hotkeys)
                {
                    XmlElement hotkeySet = m_XmlDoc.CreateElement("hotkey_set");
                       AppendXmlElement(hotkeySet, "set_name", h.SetName);
                       AppendXmlElement(hotkeySet, "hotkey_type", h.Type.ToString());
                       AppendXmlElement(hotkeySet, "hotkey_keycode", h.HotkeyKeyCode.KeyFlag + "," + h.HotkeyKeyCode.KeyValue);
                       string macroKeyString = "";
                       for (int i = 0; i < 20; ++i)
                       {
                           // Each group ends in a comma, and the final one is removed by the
                           // Substring below, leaving 80 comma-separated numbers.
                           macroKeyString += h.MacroKey.KeyFlag[i] + "," + h.MacroKey.KeyValue[i] + "," + h.MacroKey.KeyDnU[i] + "," + h.MacroKey.KeyDelay[i] + ",";
                       }
                       AppendXmlElement(hotkeySet, "macro_key", macroKeyString.Substring(0, macroKeyString.Length - 1));
                       AppendXmlElement(hotkeySet, "loop", h.MacroKey.Loop + "," + h.MacroKey.LoopDelay);
                       AppendXmlElement(hotkeySet, "respond", h.MacroKey.Respond.ToString());
                       XmlElement message = m_XmlDoc.CreateElement("message");
                       string startKeyStr = "";
                       string endKeyStr = "";
                       for (int i = 0; i < 5; ++i)
                       {
                           startKeyStr += h.Message.StartKeyValue[i] + "," + h.Message.StartKeyFlag[i] + ",";
                           endKeyStr += h.Message.EndKeyValue[i] + "," + h.Message.EndKeyFlag[i] + ",";
                       }
                       AppendXmlElement(message, "start_key", startKeyStr.Substring(0, startKeyStr.Length - 1));
                       AppendXmlElement(message, "end_key", endKeyStr.Substring(0, endKeyStr.Length - 1));
                       AppendXmlElement(message, "message_text", h.Message.MsgText);
                       hotkeySet.AppendChild(message);
                       // An empty element reads back as zero disabled keys.
                       if (h.DisabledKey.DisabledKeyInfo.Count == 0)
                           AppendXmlElement(hotkeySet, "disabled_key", "");
                       else
                       {
                           String disabledKeyStr = "";
                           foreach (int key in h.DisabledKey.DisabledKeyInfo)
                               disabledKeyStr += (key & 0xFF) + "," + (key >> 8) + ",";
                           AppendXmlElement(hotkeySet, "disabled_key", disabledKeyStr.Substring(0, disabledKeyStr.Length - 1));
                       }
                       XmlElement launcher = m_XmlDoc.CreateElement("launcher");
                       AppendXmlElement(launcher, "launch_key", h.LauncherKey.LauncherKey.KeyFlag + "," + h.LauncherKey.LauncherKey.KeyValue);
                       AppendXmlElement(launcher, "launch_file", h.LauncherKey.FilePathAndName);
                       hotkeySet.AppendChild(launcher);
                    root.AppendChild(hotkeySet);
                }

                m_XmlDoc.AppendChild(root);
                // The old file is deleted only after the new document is complete; the save then
                // creates it again.
                if (File.Exists(fullPathAndName))
                {
                    // With overwrite, the old file is deleted before saving.
                    // Without overwrite, the existing file is kept and nothing is saved.
                    if (overwrite)
                        File.Delete(fullPathAndName);
                    else
                    {
                        MessageBox.Show("The profile name already exist!");
                        return;
                    }
                }
                m_XmlDoc.Save(fullPathAndName);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return;
        }

        /// <summary>
        /// Reads by XPath from whichever document m_XmlDoc currently holds, and returns "" when the
        /// node is absent.
        /// </summary>
        private String GetNode(String XPath)
        {
            XmlNode XNode = m_XmlDoc.SelectSingleNode(XPath);
            if (XNode != null) { return XmlConvert.DecodeName(XNode.InnerText); }
            return "";
        }
        private String GetNodeInnerTextDecoded(XmlNode XNode)
        {
            // A missing node gives "", which makes the numeric fields that are split and converted
            // from it throw.
            if (XNode != null) { return XmlConvert.DecodeName(XNode.InnerText); }
            return "";
        }
        private void AppendXmlElement(XmlElement parentNode, String nodeName, String innerText)
        {
            XmlElement node = m_XmlDoc.CreateElement(nodeName);
            // EncodeName turns characters that are not valid in XML names into _xHHHH_ escapes; a
            // comma becomes _x002C_ and a leading digit is escaped too. LoadProfileXML reverses
            // this with DecodeName.
            node.InnerText = XmlConvert.EncodeName(innerText);
            parentNode.AppendChild(node);
        }
        /// <summary>
        /// The same encoding as the XmlElement overload; calls that pass an XmlElement bind to that
        /// overload instead.
        /// </summary>
        private void AppendXmlElement(XmlNode TabNode, String SettingName, String SettingValue)
        {
            XmlNode NewItem = m_XmlDoc.CreateElement(SettingName);
            NewItem.InnerText = XmlConvert.EncodeName(SettingValue);
            TabNode.AppendChild(NewItem);
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised only through OnPropertyChanged; no member of this class calls it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
