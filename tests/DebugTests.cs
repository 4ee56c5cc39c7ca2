using System;
using System.IO;
using System.Linq;
using Hotkey_Config;
using Xunit;

namespace HotkeyConfig.Tests
{
    public class DebugTests
    {
        [Fact]
        public void LogCreatesTheFolderAndAppendsATimedLine()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string logPath = Path.Combine(folder, "sm.log");
            try
            {
                Debug.Log("first", logPath);
                Debug.Log("second", logPath);

                string[] lines = File.ReadAllLines(logPath);
                Assert.Equal(2, lines.Length);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d \[.+\] second$", lines[1]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CleanLogKeepsTheNewestLinesOfTheDefaultLog()
        {
            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PELRAVEL", "Shortcut Manager", "sm.log");
            string saved = File.Exists(logPath) ? File.ReadAllText(logPath) : null;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                File.WriteAllLines(logPath, Enumerable.Range(1, 5).Select(i => "line " + i));

                Debug.CleanLog(3);

                Assert.Equal(new[] { "line 3", "line 4", "line 5" }, File.ReadAllLines(logPath));
            }
            finally
            {
                if (saved == null) File.Delete(logPath); else File.WriteAllText(logPath, saved);
            }
        }
    }
}
