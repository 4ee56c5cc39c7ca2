/*
 * Turns presses of F15 to F23 into actions of the applied profile from a hidden tray window, and
 * keeps the m_EcRamCtrl controller in step. The constructor allows one instance per exe name and
 * relaunches itself elevated through the runas verb when needed. Only then does it create the tray
 * icon, status window, profile, controller and keyboard info that the handlers use. Window_Loaded
 * registers F15 as the on/off key, writes the profile to the controller, and registers F16 to F23
 * only while the controller reports the mode on. WndProc, hooked in OnSourceInitialized, routes
 * hotkey, power and config-tool messages.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Threading;

using System.Diagnostics;
using System.Reflection;
using System.Security.Principal;
using System.Reflection.Emit;
using System.Windows.Resources;
using System.IO;
using System.IO.Ports;

using System.Runtime.ExceptionServices;
using Hotkey_Config;
using SendKeyInput;
using System.Windows.Forms;
using System.ComponentModel;
using KeyboardCodeProcess;
using Hotkey_Config.Data;
using Debug = Hotkey_Config.Debug;

namespace HotkeyListener
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        #region Win32 APIs

        [DllImport("User32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll")]
        static extern IntPtr FindWindowEx(IntPtr hwndParent, Int32 hwndChildAfter, string lpszClass, string lpszWindow);

        [DllImport("user32.dll ", CharSet = CharSet.Unicode)]
        public static extern IntPtr PostMessage(IntPtr hwnd, uint wMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam);

        /// <summary>
        /// WPF's ModifierKeys values (Alt 1, Control 2, Shift 4, Windows 8) match the Win32 MOD_
        /// flags, so the enum is passed unchanged; each call here passes None, so the bare key is
        /// the hotkey.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, ModifierKeys fsModifiers, System.Windows.Forms.Keys vk);


        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, ModifierKeys fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Every process that registers the same string gets the same message number, so separate
        /// programs can agree on a message without a fixed value.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint RegisterWindowMessage(string lpString);

        #endregion Win32 APIs

        #region values

        /// <summary>
        /// Standard Win32 values: WM_HOTKEY carries the registered id in wParam, and
        /// WM_POWERBROADCAST carries the power event, of which PBT_APMSUSPEND (4) and
        /// PBT_APMRESUMESUSPEND (7) are handled.
        /// </summary>
        private const int WM_HOTKEY = 0x0312;
        private const int WM_POWERBROADCAST = 0x0218;
        private const int __PBT_APMRESUMESUSPEND__ = 0x7;
        private const int __PBT_APMSUSPEND__ = 0x4;
        private uint __WM_SENDER_PELRAVEL__ = RegisterWindowMessage("PELRAVEL");

        /// <summary>
        /// Hotkey ids: the base id is the F15 on/off key, base+1 to base+8 are F16 to F23 for sets
        /// 1 to 8, and WndProc also treats base+10 as the on/off key.
        /// </summary>
        private const int __HOTKEY_ID_BASE__ = 0x0500;
        /// <summary>
        /// Private numbers in the WM_USER range; __WM_HOTKEY_CONFIG_STATUS__ is both posted to the
        /// config window and handled in WndProc, so both programs must use the same value.
        /// </summary>
        private const int __WM_SEND_KEY_INPUT__ = 0x0600;
        private const int __WM_HOTKEY_CONFIG_DUPLICATE__ = 0x0655;
        private const int __WM_HOTKEY_CONFIG_STATUS__ = 0x0700;
        private Setting m_Setting = new Setting();

        private const uint __MEMORY_START_ADDRESS__ = 0xFC000E00;
        private const uint __MEMORY_START_ADDRESS_OF_BLOCK_MACRO_KEY__ = 0xFC000E1C;
        private const uint __MEMORY_START_ADDRESS_OF_AP_FLAG__ = 0xFC000E1C;
        private const uint __MEMORY_READ_WRITE_LENGTH__ = 0x200;
        private const uint __MEMORY_READ_WRITE_MINIMUM_LENGTH__ = 4;
        public const int __MAX_OF_KEY_INPUT__ = 10;
        public const int __MAX_OF_KEY_DOWN_AND_UP_RECORD__ = 20;
        public const int __MAX_OF_MESSAGE_STARTKEY_INPUT__ = 5;
        /// <summary>
        /// Eight sets, matching F16 to F23 in RegisterHotkeys and the loop in UnregisterHotkeys; a
        /// profile needs this many plus one hotkey entries.
        /// </summary>
        public const int __MAX_OF_HOTKEY_SET__ = 8;
        public const int __MAX_OF_DISABLED_KEY__ = 5;
        public const int __UNIT_OF_DELAY_TIME__ = 100;
        public const int __UNIT_OF_LOOP_DELAY_TIME__ = 10;
        public const int __KEY_DOWN_FLAG__ = 1;
        public const int __KEY_UP_FLAG__ = 0;
        public const int __MAX_OF_DELAY__ = 32767;

        private string m_sPathToAppliedConfigFile = System.Windows.Forms.Application.StartupPath + @"\Applied";
        public const string __Default_Extension__ = ".cfg";

        /// <summary>
        /// Assigned in Window_Loaded and IntPtr.Zero until then; hotkeys registered against it post
        /// WM_HOTKEY to this window, where the WndProc hook sees them.
        /// </summary>
        private IntPtr m_hwnd;
        /// <summary>
        /// Static so the named mutex handle stays open for the life of the process; the name exists
        /// only while some handle to it is open.
        /// </summary>
        private static Mutex mutex;
        private KeyboardInfo m_KbInfo;
        /// <summary>
        /// True when started with the GetElevate argument, as the relaunch from a non-elevated
        /// instance is.
        /// </summary>
        private bool m_bGetElevated;
        private const string __ARGU_GET_ELEVATE__ = "GetElevate";
        string[] m_sArgs;
        EcRamCtrl m_EcRamCtrl;
        Applied m_Applied;

        HotkeyStatusWindow HSW = new HotkeyStatusWindow();
        NotifyIcon notifyIcon = new NotifyIcon();
        #endregion values

        /// <summary>
        /// Opens the mutex named "Local\" plus the exe file name, e.g. Local\HotkeyListener.exe, in
        /// the current session. The first process creates it and keeps the handle, and a later
        /// process finds the name taken and gets true. It is read once, from the constructor.
        /// </summary>
        private static bool IsAlreadyRunning
        {
            get
            {
                string sLocation = Assembly.GetExecutingAssembly().Location;
                FileSystemInfo fileInfo = new FileInfo(sLocation);
                string sExeName = fileInfo.Name;
                bool bCreatedNew;

                mutex = new Mutex(true, "Local\\" + sExeName, out bCreatedNew);

                if (bCreatedNew)
                {
                    // Ownership is not needed to mark the instance; the open handle alone keeps
                    // the name alive.
                    mutex.ReleaseMutex();
                }

                return !bCreatedNew;
            }
        }

        /// <summary>
        /// Under UAC, an administrator's non-elevated token reports false here.
        /// </summary>
        private static bool IsElevated
        {
            get
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// The single-instance check runs first, then the elevation check, then setup; both early
        /// exits return before m_Applied, m_EcRamCtrl and m_KbInfo are created.
        /// </summary>
        public MainWindow()
        {
            Debug.CleanLog(20000);
            Debug.Log("Initializing HotkeyListener", "");

            InitializeComponent();

            Debug.Log("Initialized HotkeyListener", "");

            m_sArgs = System.Environment.GetCommandLineArgs();

            Debug.Log("command line args length = " + m_sArgs.Length, "");

            // Index 0 is the exe path, so only later arguments are searched for the marker.
            if (Array.IndexOf(m_sArgs, __ARGU_GET_ELEVATE__) > 0)
            {
                m_bGetElevated = true;
            }

            // The elevated relaunch skips this check because its non-elevated parent still holds
            // the mutex handle while it shuts down.
            if (IsAlreadyRunning && !m_bGetElevated)
            {
                Debug.Log("IsAlreadyRunning == true && m_bGetElevated == false, then close this instance.", "");

                EndThisInstance();

                return;
            }

            if (!IsElevated)
            {
                Debug.Log("IsElevated == false, then run again and get elevated.", "");

                var proc = new Process();

                // Starts the same exe with the marker argument; the runas verb asks Windows to run
                // it elevated, which shows the UAC prompt.
                proc.StartInfo.FileName = m_sArgs[0];
                proc.StartInfo.Arguments = __ARGU_GET_ELEVATE__;
                proc.StartInfo.Verb = "runas";

                proc.Start();

                EndThisInstance();

                return;
            }

            InitTrayIcon();

            HSW.Show();
            HSW.Visibility = System.Windows.Visibility.Hidden;

            Debug.Log("Initializing Applied profile", "");
            // Created before Window_Loaded, which writes m_Applied.Profile through m_EcRamCtrl;
            // m_KbInfo is used only when keys are sent.
            m_Applied = new Applied();

            Debug.Log("Initializing KB controller", "");
            m_EcRamCtrl = new EcRamCtrl();

            Debug.Log("Initializing Keyboard Info", "");
            m_KbInfo = new KeyboardInfo();
        }

        private void EndThisInstance()
        {
            Debug.Log("Terminate this instance.", "");

            Close();

            System.Windows.Application.Current.Shutdown();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Debug.Log("Window_Loaded", "");

            if (IsElevated)
            {
                Debug.Log("if (IsElevated == true", "");

                m_hwnd = new WindowInteropHelper(this).Handle;

                Debug.Log("RegisterHotKey", "");
                // F15 is registered whatever the mode, so the on/off key works while F16 to F23
                // are unregistered; only Window_Closing removes it.
                RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__, ModifierKeys.None, System.Windows.Forms.Keys.F15);


                // The profile and present flag are written on every start, before the mode is read
                // back from the controller.
                WriteToEC(m_Applied.Profile);
                m_EcRamCtrl.Write_Mem_To_Tell_EC_THAT_AP_Present(true);
                // The on/off state is kept by the controller, not by this process, so it carries
                // over restarts.
                if (m_EcRamCtrl.IsHotkeyStatusON)
                {
                    Debug.Log("if (m_EcRamCtrl.IsHotkeyStatusON == true)", "");
                    RegisterHotkeys();
                    notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_on;
                }
                else if (!m_EcRamCtrl.IsHotkeyStatusON)
                {
                    Debug.Log("if (m_EcRamCtrl.IsHotkeyStatusON == false)", "");
                    UnregisterHotkeys();
                    notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_off;
                }
                Hide();
            }
        }

        #region Shortcut_Manager_System_Tray_Icon

        private void InitTrayIcon()
        {
            Debug.Log("Initializing tray icon", "");

            notifyIcon.BalloonTipTitle = "Shortcut Manager " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.None;
            notifyIcon.Text = "Shortcut Manager " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_ap_icon;

            notifyIcon.DoubleClick += new EventHandler(notifyIcon_DoubleClick);
            notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            // Setting and a double-click both start the config tool; Exit runs Window_Close.
            notifyIcon.ContextMenuStrip.Items.Add("Setting", null, miTrayIconItem_Setting_Click);
            notifyIcon.ContextMenuStrip.Items.Add("Exit", null, miTrayIconItem_Exit_Click);
            notifyIcon.Visible = true;

            Debug.Log("Initialized tray icon", "");
        }

        /// <summary>
        /// When a window with the config tool's title is open, it is posted
        /// __WM_HOTKEY_CONFIG_DUPLICATE__ instead of a second copy being started.
        /// </summary>
        private void notifyIcon_Click(object sender, EventArgs e)
        {
            Debug.Log("tray icon clicked", "");
            IntPtr hwndConfig = FindWindow(null, "Shortcut Manager");

            if (hwndConfig != IntPtr.Zero)
            {
                Debug.Log("Found Shortcut Manager window", "");
                PostMessage(hwndConfig, __WM_HOTKEY_CONFIG_DUPLICATE__, IntPtr.Zero, IntPtr.Zero);
            }
            else
            {
                Launch_Hotkey_Config();
            }
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            Launch_Hotkey_Config();
        }

        private void miTrayIconItem_Exit_Click(object sender, EventArgs e)
        {
            Window_Close();
        }

        private void miTrayIconItem_Setting_Click(object sender, EventArgs e)
        {
            Launch_Hotkey_Config();
        }

        /// <summary>
        /// Starts the config exe from this program's folder; if the start throws, the failure is
        /// only logged.
        /// </summary>
        private void Launch_Hotkey_Config()
        {
            try
            {
                Debug.Log("Launch_Hotkey_Config", "");

                Process.Start(System.Windows.Forms.Application.StartupPath + "\\Shortcut Manager.exe");
            }
            catch (Exception e)
            {
                Debug.Log("Launch_Hotkey_Config failed. " + e.Message, "");
            }
        }

        #endregion Shortcut_Manager_System_Tray_Icon

        /// <summary>
        /// Drops F16 to F23 and the message hook before closing the window, then closes the status
        /// window.
        /// </summary>
        private void Window_Close()
        {
            Debug.Log("Window_Close", "");
            UnregisterHotkeys();
            RemoveHook();
            notifyIcon.Dispose();
            Close();

            if (HSW != null)
                HSW.Close();
        }

        /// <summary>
        /// Clears the present flag so the controller knows the program is gone, then removes every
        /// hotkey including F15; Shutdown ends the app even if the status window is still open.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Debug.Log("Window_Closing", "");

            if (IsElevated)
            {
                // Null when the constructor returned early for an already running instance.
                if (m_EcRamCtrl != null)
                {
                    m_EcRamCtrl.Write_Mem_To_Tell_EC_THAT_AP_Present(false);
                }
                UnregisterHotkeys();
                UnregisterHotKey(m_hwnd, __HOTKEY_ID_BASE__);
                RemoveHook();
                notifyIcon.Dispose();
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Ids base+1 to base+8 go to F16 to F23 in order, so WndProc recovers set n as wp minus
        /// the base.
        /// </summary>
        private void RegisterHotkeys()
        {
            Debug.Log("private void RegisterHotkeys()", "");


            RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + 1, ModifierKeys.None, System.Windows.Forms.Keys.F16);
            RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + 2, ModifierKeys.None, System.Windows.Forms.Keys.F17);
            RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + 3, ModifierKeys.None, System.Windows.Forms.Keys.F18);
            RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + 4, ModifierKeys.None, System.Windows.Forms.Keys.F19);

            RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + 5, ModifierKeys.None, System.Windows.Forms.Keys.F20);
            RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + 6, ModifierKeys.None, System.Windows.Forms.Keys.F21);
            RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + 7, ModifierKeys.None, System.Windows.Forms.Keys.F22);
            RegisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + 8, ModifierKeys.None, System.Windows.Forms.Keys.F23);


        }

        /// <summary>
        /// Leaves the base id (F15) registered so the mode can be turned back on.
        /// </summary>
        private void UnregisterHotkeys()
        {
            Debug.Log("private void UnregisterHotkeys()", "");

            for (int i = 1; i <= __MAX_OF_HOTKEY_SET__; i++)
                UnregisterHotKey(m_hwnd, __HOTKEY_ID_BASE__ + i);
        }

        /// <summary>
        /// The hook is added as soon as the native window exists, before Window_Loaded registers
        /// any hotkey, so every WM_HOTKEY reaches WndProc.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);
        }

        private void RemoveHook()
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;

            if (source != null)
                source.RemoveHook(WndProc);
        }

        /// <summary>
        /// Never sets handled and always returns zero, so each message also goes on to WPF's normal
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            // ToInt32 throws for a 64-bit value, so the low 32 bits are taken.
            int wp = (int)wParam.ToInt64();

            switch (msg)
            {
                case WM_HOTKEY:

                    if (wp == __HOTKEY_ID_BASE__ || wp == __HOTKEY_ID_BASE__ + 10)
                    {
                        Debug.Log("notify me about physical button is on", "");

                        ChangeHotkeyStatus();


                        // The config window handle is looked up on each press, because the tool
                        // may have been closed or started again. It is told the mode changed so it
                        // can refresh its status.
                        IntPtr hwndConfig = FindWindow(null, "Shortcut Manager");

                        if (hwndConfig != IntPtr.Zero)
                        {
                            PostMessage(hwndConfig, __WM_HOTKEY_CONFIG_STATUS__, IntPtr.Zero, IntPtr.Zero);

                        }
                    }
                    else if (wp > __HOTKEY_ID_BASE__ && wp <= __HOTKEY_ID_BASE__ + __MAX_OF_HOTKEY_SET__)
                    {
                        Debug.Log("F16 ~ F23  ==>  hotkeyset 1 ~ 8", "");

                        // Example: F18 posts id 0x0503, so hotkeySet is 3 and Hotkeys[3] runs.
                        int hotkeySet = wp - __HOTKEY_ID_BASE__;

                        ProcessHotkeyPressed(hotkeySet);
                    }

                    break;

                case WM_POWERBROADCAST:


                    // On resume the profile and present flag are written to the controller again.
                    // The sets unregistered at suspend are registered again while the mode is on.
                    if (wp == __PBT_APMRESUMESUSPEND__)
                    {
                        Debug.Log("Resume from S3S4", "");
                        WriteToEC(m_Applied.Profile);
                        m_EcRamCtrl.Write_Mem_To_Tell_EC_THAT_AP_Present(true);
                        if (m_EcRamCtrl.IsHotkeyStatusON)
                        {
                            RegisterHotkeys();
                            notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_on;
                        }
                        else
                            notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_off;
                    }

                    if (wp == __PBT_APMSUSPEND__)
                    {
                        Debug.Log("Suspending the operation.", "");
                        UnregisterHotkeys();
                        notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_off;
                    }

                    break;

                // The profile is reloaded before registering, so the hotkeys act on whatever the
                // config tool just applied.
                case __WM_HOTKEY_CONFIG_STATUS__:

                    Debug.Log("Hotkey status change from Hotkey Config", "");

                    if (m_EcRamCtrl.IsHotkeyStatusON)
                    {
                        Debug.Log("if (m_EcRamCtrl.IsHotkeyStatusON == true)", "");
                        m_Applied.Load();
                        RegisterHotkeys();
                        notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_on;
                    }
                    else
                    {
                        Debug.Log("if (m_EcRamCtrl.IsHotkeyStatusON == false)", "");
                        UnregisterHotkeys();
                        notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_off;
                    }

                    break;
                default:

                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// With an empty profile, the mode is forced off and the status window gets noProfile.
        /// Otherwise the mode flips: going on sets the controller, reloads and writes the profile
        /// and registers F16 to F23, and going off clears the controller and unregisters them. In
        /// each case the controller is written before the hotkeys change.
        /// </summary>
        private void ChangeHotkeyStatus()
        {
            Debug.Log("private void ChangeHotkeyStatus()", "");
            if (m_Applied.IsEmpty)
            {
                Debug.Log("if (m_Applied.IsEmpty)", "");
                // The controller is written only when it is on, but the hotkeys are dropped either
                // way.
                if (m_EcRamCtrl.IsHotkeyStatusON)
                {
                    m_EcRamCtrl.SetHotkeyStatus(false);
                }

                if (HSW == null)
                {
                    HSW = new HotkeyStatusWindow();
                }

                HSW.m_HotkeyStatus = HotkeyStatusWindow.HotkeyStatus.noProfile;

                UnregisterHotkeys();

                notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_off;
            }
            else
            {
                Debug.Log("if (!m_Applied.IsEmpty)", "");

                if (!m_EcRamCtrl.IsHotkeyStatusON)
                {
                    Debug.Log("if (m_EcRamCtrl.IsHotkeyStatusON == false)", "");
                    m_EcRamCtrl.SetHotkeyStatus(true);
                    // Reloaded each time the mode turns on, so changes made by the config tool
                    // while it was off are picked up.
                    m_Applied.Load();
                    WriteToEC(m_Applied.Profile);

                    if (HSW == null)
                    {
                        HSW = new HotkeyStatusWindow();
                    }

                    HSW.m_HotkeyStatus = HotkeyStatusWindow.HotkeyStatus.on;

                    RegisterHotkeys();

                    notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_on;
                }
                else
                {
                    if (m_EcRamCtrl.IsHotkeyStatusON)
                    {
                        Debug.Log("if (m_EcRamCtrl.IsHotkeyStatusON == true)", "");
                        m_EcRamCtrl.SetHotkeyStatus(false);

                        if (HSW == null)
                        {
                            HSW = new HotkeyStatusWindow();
                        }

                        HSW.m_HotkeyStatus = HotkeyStatusWindow.HotkeyStatus.off;

                        UnregisterHotkeys();

                        notifyIcon.Icon = HotkeyListener.Properties.Resources.shortcut_manager_off;
                    }
                }
            }
        }

        private void ProcessHotkeyPressed(int pressedHotkeyIndex)
        {
            // Runs only when the profile holds exactly nine entries (8 + 1), so sets 1 to 8 index
            // directly and entry 0 is never reached from a key; a null profile or any other count
            // does nothing.
            if (m_Applied.Profile != null && m_Applied.Profile.Hotkeys.Count == (__MAX_OF_HOTKEY_SET__ + 1))
            {
                Debug.Log("ProcessHotkeyPressed", "");

                Hotkey hotkeyPressed = m_Applied.Profile.Hotkeys[pressedHotkeyIndex];

                // Types other than Message and Launcher do nothing.
                switch (hotkeyPressed.Type)
                {
                    case Hotkey.HotkeyType.Message:
                        Debug.Log("case Hotkey.HotkeyType.Message:", "");

                        // Start keys are pressed and released before the paste, and end keys after
                        // it.
                        SendKeyInput(hotkeyPressed.Message.StartKeyValue, hotkeyPressed.Message.StartKeyFlag);

                        // A clipboard held open by another program skips the paste.
                        try
                        {
                            // The message text replaces whatever the clipboard held and is pasted
                            // into the focused window by a synthetic Ctrl+V.
                            System.Windows.Clipboard.SetText(hotkeyPressed.Message.MsgText);
                            SendKeyCtrlV();
                        }
                        catch (ExternalException) { }

                        SendKeyInput(hotkeyPressed.Message.EndKeyValue, hotkeyPressed.Message.EndKeyFlag);
                        break;

                    case Hotkey.HotkeyType.Launcher:
                        Debug.Log("case Hotkey.HotkeyType.Launcher:", "");

                        if (System.IO.File.Exists(hotkeyPressed.LauncherKey.FilePathAndName))
                        {
                            Process launcherProcess = new Process();
                            launcherProcess.StartInfo.FileName = hotkeyPressed.LauncherKey.FilePathAndName;
                            launcherProcess.StartInfo.Verb = "";

                            launcherProcess.Start();
                            // Close frees only this Process object's handle; the started program
                            // keeps running.
                            launcherProcess.Close();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A pointer size of 8 means a 64-bit process and selects that INPUT layout. The 64-bit
        /// path takes no ExtraInfo, so that argument is dropped there.
        /// </summary>
        public static void SendInput(ushort VirtualKeyCode, ushort ScanCode, uint Flags, uint Time, uint ExtraInfo, uint Padding1, uint Padding2)
        {
            if (Marshal.SizeOf(default(IntPtr)) == 8)
            {

                Debug.Log("SendInput 64 bit", "");
                SendInputExternalCalls.SendKbInput64(VirtualKeyCode, ScanCode, Flags, Time, Padding1, Padding2);
            }
            else
            {
                Debug.Log("SendInput 32 bit", "");
                SendInputExternalCalls.SendKbInput32(VirtualKeyCode, ScanCode, Flags, Time, ExtraInfo, Padding1, Padding2);

            }
        }

        private void SendKeyCtrlV()
        {
            Debug.Log("SendKeyCtrlV()", "");

            // Ctrl goes down before V and up after it, so the target sees Ctrl+V; scan code 0
            // leaves the virtual-key code to identify the key.
            SendInput((ushort)KeyboardConstaint.VK_CONTROL, 0, (uint)KeyboardConstaint.KEYEVENTF_KEYDOWN, 0, 0, 0, 0);
            SendInput((ushort)KeyboardConstaint.KEY_V, 0, (uint)KeyboardConstaint.KEYEVENTF_KEYDOWN, 0, 0, 0, 0);
            SendInput((ushort)KeyboardConstaint.KEY_V, 0, (uint)KeyboardConstaint.KEYEVENTF_KEYUP, 0, 0, 0, 0);
            SendInput((ushort)KeyboardConstaint.VK_CONTROL, 0, (uint)KeyboardConstaint.KEYEVENTF_KEYUP, 0, 0, 0, 0);

        }

        /// <summary>
        /// Presses each nonzero key in array order, then releases them in reverse order, so earlier
        /// keys act as held modifiers. Example: {Ctrl, Alt, Del, 0} sends Ctrl, Alt, Del down and
        /// then Del, Alt, Ctrl up, skipping the zero slot. KeyFlag must be at least as long as
        /// KeyValue, and each code is cut to 16 bits.
        /// </summary>
        private void SendKeyInput(uint[] KeyValue, int[] KeyFlag)
        {
            Debug.Log("SendKeyInput", "");

            for (int i = 0; i < KeyValue.Length; i++)
            {
                if (KeyValue[i] != 0)
                {
                    SendInput((ushort)KeyValue[i], (ushort)m_KbInfo.GetScanCodeSet1(KeyValue[i], KeyFlag[i]), (uint)KeyboardConstaint.KEYEVENTF_KEYDOWN, 0, 0, 0, 0);
                }
            }

            for (int i = (KeyValue.Length - 1); i >= 0; i--)
            {
                if (KeyValue[i] != 0)
                {
                    SendInput((ushort)KeyValue[i], (ushort)m_KbInfo.GetScanCodeSet1(KeyValue[i], KeyFlag[i]), (uint)KeyboardConstaint.KEYEVENTF_KEYUP, 0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// After the controller write, every profile in m_Setting whose AppliedIconVisibility is
        /// Visible is set to Collapsed.
        /// </summary>
        private void WriteToEC(Profile appliedProfile)
        {
            Debug.Log("WriteToEC", "");
            m_EcRamCtrl.WriteECMemory(appliedProfile);
            foreach (var profile in m_Setting.Profiles)
            {
                if (profile.AppliedIconVisibility == System.Windows.Visibility.Visible)
                {
                    profile.AppliedIconVisibility = System.Windows.Visibility.Collapsed;
                }
            }
        }


    }
}
