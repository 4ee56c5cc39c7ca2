using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;

namespace Hotkey_Config
{
    public class Debug
    {
        /// <summary>
        /// Appends one line of the form "yyyy-MM-dd HH:mm:ss [app] content", where app is the
        /// executable name with a fixed prefix removed. Any failure is swallowed, so logging never
        /// throws.
        /// </summary>
        public static void Log(string logContent, string fullFilePathAndName = "")
        {
            if (String.IsNullOrEmpty(fullFilePathAndName))
            {
                fullFilePathAndName = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PELRAVEL", "Shortcut Manager", "sm.log");
            }
            try
            {
                if (!File.Exists(fullFilePathAndName))
                {
                    // Creates the folder as well as the file, because a missing folder would make
                    // AppendText fail.
                    Directory.CreateDirectory(Path.GetDirectoryName(fullFilePathAndName));
                    File.Create(fullFilePathAndName).Close();
                }

                using (StreamWriter w = File.AppendText(fullFilePathAndName))
                {
                    string sAppName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName).Replace("PELRAVEL ","");
                    String _log = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + sAppName + "] " + logContent;
                    w.WriteLine(_log);
                    w.Flush();
                    w.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works only on the default log path and keeps the newest maxLineNum lines. For example,
        /// 1200 lines with maxLineNum 1000 drops the first 200. A missing file or a negative limit
        /// throws inside and is swallowed, leaving the file unchanged.
        /// </summary>
        public static void CleanLog (int maxLineNum)
        {
            try
            {
                string sLogPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PELRAVEL", "Shortcut Manager", "sm.log");

                if (File.ReadLines(sLogPath).Count() > maxLineNum)
                {
                    List<String> logLines = File.ReadAllLines(sLogPath).ToList<string>();

                    while (logLines.Count() > maxLineNum)
                    {
                        logLines.RemoveAt(0);
                    }
                    File.WriteAllLines(sLogPath, logLines.ToArray<string>());
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
