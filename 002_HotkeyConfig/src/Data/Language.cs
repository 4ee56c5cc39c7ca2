using System;
using System.Collections.Generic;
using System.Windows;

namespace Hotkey_Config.Data
{
    public class Language
    {
        /// <summary>
        /// Replaces only the dictionary at index 0, so the language dictionary must stay first. If
        /// loading the file throws, Remove is never reached and the current language stays.
        /// </summary>
        public void changeLanguage(string language)
        {
            if (Application.Current.Resources.MergedDictionaries.Count > 0)
            {
                ResourceDictionary oldDict = Application.Current.Resources.MergedDictionaries[0];
                ResourceDictionary newDict = new ResourceDictionary();
                try {
                    newDict.Source = new Uri("Data/DictionaryLanguage_" + language + ".xaml", UriKind.Relative);
                    Application.Current.Resources.MergedDictionaries.Remove(oldDict);
                    Application.Current.Resources.MergedDictionaries.Insert(0, newDict);
                }
                catch { }
            }
        }
    }
}
