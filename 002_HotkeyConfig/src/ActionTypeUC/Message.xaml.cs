using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using KeyboardCodeProcess;
using gma.System.Windows;
using System.Windows.Forms;
using Hotkey_Config.Data;
using Hotkey_Config.Locales;

namespace Hotkey_Config.ActionTypeUC
{
    /// <summary>
    /// Interaction logic for Message.xaml
    /// </summary>
    public partial class Message : System.Windows.Controls.UserControl
    {
        #region --- Member ---
        /// <summary> User Activity Hook </summary>
        UserActivityHook m_ActHook = new UserActivityHook();
        /// <summary> Keyboard Information </summary>
        KeyboardInfo m_KI = new KeyboardInfo();
        /// <summary> Counter for how many key inputs are got </summary>
        int m_iKeyDownCounter = 0;
        /// <summary> List of key inputs for using to check if all key inputs are up </summary>
        List<Keys> m_lstKeyInputTemp = new List<Keys>();
        /// <summary> Index of key input </summary>
        int m_iKeyInputIndex = 0;
        /// <summary> Current message data </summary>
        Hotkey_Config.Data.Message m_Message;
        /// <summary>
        /// Only one recording runs at a time. Starting one recording stops the other if that one's
        /// Record button is showing.
        /// </summary>
        Boolean m_bIsRecordingStartKeys = false;
        Boolean m_bIsRecordingEndKeys   = false;
        /// <summary>
        /// This is a re-entrancy guard for tbox_message_TextChanged. A change raised while a save
        /// is in progress skips its own save.
        /// </summary>
        Boolean m_bIsSavingMsgText = false;
        /// <summary>
        /// While this is true, message text changes do not trigger a save. It is public so code
        /// outside can suppress saves while it fills the text box.
        /// </summary>
        public Boolean m_bIsCreatingDataBinding = false;
        #endregion

        #region --- Constructor ---
        /// <summary>
        /// Constructor for the Message class.<br />
        /// - Setting event handler for key down/up event of the keyboard hook
        /// </summary>
        public Message()
            : base()
        {
            InitializeComponent();

            // The hook handlers are attached once, and the hook is stopped straight away. It runs
            // only from a record click until that recording stops, so keys pressed at other times
            // never reach the handlers.
            m_ActHook.KeyDown += new KeyEventHandler(UC_Message_KeyDown);
            m_ActHook.KeyUp   += new KeyEventHandler(UC_Message_KeyUp);
            m_ActHook.Stop();

        }
        #endregion

        #region --- Event ---
        #region >> Key Down / Up <<
        /// <summary>
        /// Records one key per new key-down, with at most five distinct keys per combination. A
        /// held key keeps repeating its key-down, and the Contains check ignores the repeats so the
        /// key fills only one slot.
        /// </summary>
        private void UC_Message_KeyDown(object sender, KeyEventArgs e)
        {
            // Check if the key is not <0xFF>
            if (e.KeyValue != 0xFF) 
            {
                // Check if counter is less than 5 and if the key input is not recorded yet
                if (m_iKeyDownCounter < 5)
                {
                    if (m_lstKeyInputTemp.Contains(e.KeyCode) == false)
                    {
                        // Process runs before the counter is raised because it uses
                        // m_iKeyDownCounter as the slot index. The first key goes to slot 0 and
                        // the fifth to slot 4.
                        Process_KeyDown_KeyUp(1, e);
                        m_lstKeyInputTemp.Add(e.KeyCode);
                        m_iKeyDownCounter += 1;
                    }
                }
                else
                {
                    // If the maximum number of key inputs is reached, force to release all of them.
                    while (m_lstKeyInputTemp.Count > 0)
                    {
                        // A sixth key-down releases the held keys, last first. Each call removes
                        // that key from the list, so the loop ends. The final release reaches
                        // KeyUp with the counter at 5, which stops recording.
                        UC_Message_KeyUp(this, new KeyEventArgs(m_lstKeyInputTemp.Last()));
                    }
                }
            }
        }
        /// <summary>
        /// Recording stops automatically only when five keys were recorded and all of them are
        /// released. With fewer keys, recording goes on until a button click, a focus change or a
        /// DataContext change.
        /// </summary>
        private void UC_Message_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyValue != 0xFF) 
            {
                // Keys that were not recorded as down are ignored here. That covers keys pressed
                // before recording began and keys pressed after the limit.
                if (m_lstKeyInputTemp.Contains(e.KeyCode) == true &&
                    m_lstKeyInputTemp.Remove(e.KeyCode))
                {
                    // If all key input is up, stop to record.
                    if (m_lstKeyInputTemp.Count == 0 && m_iKeyDownCounter == 5)
                    {
                        if (m_bIsRecordingEndKeys == true) 
                        {
                            // The record button is passed as sender while the flag is still set,
                            // so the click handler takes its stop branch, which also saves.
                            btn_record_endkey_Click(btn_record_endkey, null);
                        }
                        else if (m_bIsRecordingStartKeys == true)
                        {
                            btn_record_startkey_Click(btn_record_startkey, null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stores the key in the current slot of the start or end arrays and appends its text to
        /// both displays. The flag is captured first because the numpad translation takes it, and
        /// the translated value is what gets stored.
        /// </summary>
        private void Process_KeyDown_KeyUp(int DownUpType, KeyEventArgs e)
        {
            if (this.m_iKeyInputIndex < 5)
            {
                if (m_bIsRecordingStartKeys)
                {
                    // Only the lowest bit of the hook's flags is kept for each key. It travels
                    // with the value everywhere the key is displayed or looked up.
                    m_Message.StartKeyFlag[m_iKeyDownCounter]    = m_ActHook.KBHOOKSTRUCT.flags & 0x01;
                    e                                            = m_KI.TranslateExtendKeyToNumPadKeys(e, m_Message.StartKeyFlag[m_iKeyDownCounter]);
                    this.m_Message.StartKeyValue[m_iKeyDownCounter] = (uint)e.KeyValue;

                    // A separator goes before every key but the first. For two keys the text box
                    // gets "<k1>\r\n+\r\n<k2>", one key per line, and the text block gets
                    // "<k1>+<k2>".
                    if (this.m_iKeyInputIndex > 0)
                    {
                        this.tbox_startKeys.Text += "\r\n+\r\n";
                        this.uxStartTextBlock.Text += "+";
                    }
                    this.tbox_startKeys.Text += m_KI.GetKeyString(
                        this.m_Message.StartKeyValue[m_iKeyDownCounter],
                        this.m_Message.StartKeyFlag[m_iKeyDownCounter]);

                    this.uxStartTextBlock.Text += m_KI.GetKeyString(
                        this.m_Message.StartKeyValue[m_iKeyDownCounter],
                        this.m_Message.StartKeyFlag[m_iKeyDownCounter]);

                }
                else if (m_bIsRecordingEndKeys)
                {
                    m_Message.EndKeyFlag[m_iKeyDownCounter] = m_ActHook.KBHOOKSTRUCT.flags & 0x01;
                    e                                       = m_KI.TranslateExtendKeyToNumPadKeys(e, m_Message.EndKeyFlag[m_iKeyDownCounter]);
                    this.m_Message.EndKeyValue[m_iKeyDownCounter] = (uint)e.KeyValue;

                    if (this.m_iKeyInputIndex > 0)
                    {
                        this.tbox_endKeys.Text += "\r\n+\r\n";
                        this.uxSendTextBlock.Text += "+";
                    }
                    this.tbox_endKeys.Text += m_KI.GetKeyString(
                        this.m_Message.EndKeyValue[m_iKeyDownCounter],
                        this.m_Message.EndKeyFlag[m_iKeyDownCounter]);

                    this.uxSendTextBlock.Text += m_KI.GetKeyString(
                        this.m_Message.EndKeyValue[m_iKeyDownCounter],
                        this.m_Message.EndKeyFlag[m_iKeyDownCounter]);
                }
                // This grows alongside m_iKeyDownCounter, and both are reset to 0 when a recording
                // starts.
                this.m_iKeyInputIndex++;
            }
        }
        #endregion >> Key Down / Up <<

        #region >> Clear Message <<
        /// <summary>
        /// Each click handler call advances one state, so a single call may leave the idle button
        /// hidden. Stopping a recording that has keys shows Close, and a second call then clears.
        /// The loops repeat until the idle record button is visible, and each call also saves.
        /// </summary>
        private void btn_clearMsg_Click(object sender, RoutedEventArgs e)
        {
            tbox_message.Text = "";
            while (btn_record_startkey.IsVisible == false)
            {
                btn_record_startkey_Click(null, null);
            }
            while (btn_record_endkey.IsVisible == false)
            {
                btn_record_endkey_Click(null, null);
            }
        }
        #endregion >> Clear Message <<

        #region >> Load / Unload <<
        /// <summary>
        /// Actions when DataContext is changed on Message UC<br />
        /// - Load keycode of start keys and end keys.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UC_Message_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Recording is stopped before m_Message is replaced, so captured keys cannot be
            // written into the newly bound message.
            if (m_bIsRecordingStartKeys)
            {
                btn_record_startkey_Click(sender, null);
            }
            if (m_bIsRecordingEndKeys)
            {
                btn_record_endkey_Click(sender, null);
            }
            this.m_Message = (Hotkey_Config.Data.Message)this.DataContext;
            // Rebuilds the key displays from the new message. The Loaded handler does nothing
            // while m_Message is null.
            UC_Message_Loaded(sender, null);
            this.Refresh();
        }
        /// <summary>
        /// Actions when Message UC is loaded<br />
        /// - Load keycode of start keys and end keys.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UC_Message_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.m_Message != null) 
            {
                this.tbox_startKeys.Text = "";
                this.tbox_endKeys.Text = "";
                this.uxStartTextBlock.Text = "";
                this.uxSendTextBlock.Text = "";

                // A slot whose scan code lookup returns 0 ends the list. Keys after the first
                // empty slot are neither shown nor counted.
                for (int i = 0; i < 5; ++i )
                {
                    if (m_KI.GetScanCodeSet2(
                        this.m_Message.StartKeyValue[i], 
                        this.m_Message.StartKeyFlag[i]) == 0) 
                    {
                        break;
                    }
                    if (i > 0)
                    {
                        this.tbox_startKeys.Text += "\r\n+\r\n" ;
                        this.uxStartTextBlock.Text += "+";
                    }
                    this.tbox_startKeys.Text += m_KI.GetKeyString(
                        this.m_Message.StartKeyValue[i],
                        this.m_Message.StartKeyFlag[i]);

                    // The Close state is set only when at least one key exists. With no keys, the
                    // button visibility is left as it was.
                    this.btn_record_startkey_Record.Visibility  = Visibility.Hidden;
                    this.btn_record_startkey.Visibility         = Visibility.Hidden;
                    this.btn_record_startkey_Close.Visibility   = Visibility.Visible;

                    this.uxStartTextBlock.Text += m_KI.GetKeyString(
                        this.m_Message.StartKeyValue[i],
                        this.m_Message.StartKeyFlag[i]);
                }

                // End keys follow the same rules as start keys.
                for (int i = 0; i < 5; ++i)
                {
                    if (m_KI.GetScanCodeSet2(
                        this.m_Message.EndKeyValue[i], 
                        this.m_Message.EndKeyFlag[i]) == 0) 
                    {
                        break;
                    }
                    if (i > 0)
                    {
                        this.tbox_endKeys.Text += "\r\n+\r\n" ;
                        this.uxSendTextBlock.Text += "+";
                    }
                    this.tbox_endKeys.Text += m_KI.GetKeyString(
                        this.m_Message.EndKeyValue[i],
                        this.m_Message.EndKeyFlag[i]);

                    this.btn_record_endkey_Record.Visibility    = Visibility.Hidden;
                    this.btn_record_endkey.Visibility           = Visibility.Hidden;
                    this.btn_record_endkey_Close.Visibility     = Visibility.Visible;

                    this.uxSendTextBlock.Text += m_KI.GetKeyString(
                        this.m_Message.EndKeyValue[i],
                        this.m_Message.EndKeyFlag[i]);
                }
                
            }

        }
        /// <summary>
        /// Actions when Message UC is unloaded<br />
        /// - Stop recording.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UC_Message_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the hook so no keys are captured after the control leaves the tree. The
            // recording flags are not reset here.
            m_ActHook.Stop();
        }
        #endregion >> Load / Unload <<

        #region >> Hotkey Record Start / Stop <<
        /// <summary>
        /// This is a three-state toggle shared by the three start-key buttons: idle shows
        /// btn_record_startkey, recording shows _Record, and set shows _Close. When not recording,
        /// the stored start keys are always zeroed. With an empty text box recording then begins;
        /// otherwise the display is cleared and the idle button returns. Every path ends with a
        /// save through Tag, which must hold a Setting.
        /// </summary>
        private void btn_record_startkey_Click(object sender, RoutedEventArgs e)
        {
            if (m_bIsRecordingStartKeys == false) {

                // Clear Start Keys input box
                for (int i = 0; i < 5; ++i) {
                    this.m_Message.StartKeyValue[i] = 0;
                    this.m_Message.StartKeyFlag[i] = 0;
                }
                if (this.tbox_startKeys.Text.Equals(""))
                {
                    this.btn_record_startkey_Record.Visibility  = Visibility.Visible;
                    this.btn_record_startkey.Visibility         = Visibility.Hidden ;
                    this.btn_record_startkey_Close.Visibility   = Visibility.Hidden ;

                    m_bIsRecordingStartKeys = true;

                    // Stopping the end-key recording calls m_ActHook.Stop(). It must therefore run
                    // before the counters are reset and the hook is started below.
                    if (this.btn_record_endkey_Record.IsVisible)
                    {
                        btn_record_endkey_Click(null, null);
                    }

                    m_iKeyDownCounter = 0;
                    m_lstKeyInputTemp.Clear();
                    m_iKeyInputIndex = 0 ;

                    // Start stays last so no key event arrives before the slot counters are
                    // zeroed.
                    m_ActHook.Start();
                }
                else {
                    this.tbox_startKeys.Text = "";
                    this.uxStartTextBlock.Text = "";
                    this.btn_record_startkey_Record.Visibility  = Visibility.Hidden ;
                    this.btn_record_startkey.Visibility         = Visibility.Visible;
                    this.btn_record_startkey_Close.Visibility   = Visibility.Hidden;
                }
            }
            else {
                
                m_bIsRecordingStartKeys = false;
                // After a stop, the Close button shows only if at least one key was displayed.
                // With zero keys the control returns to idle.
                if (this.tbox_startKeys.Text.Equals(""))
                {
                    this.btn_record_startkey_Record.Visibility  = Visibility.Hidden;
                    this.btn_record_startkey.Visibility         = Visibility.Visible;
                    this.btn_record_startkey_Close.Visibility   = Visibility.Hidden;
                }
                else {
                    this.btn_record_startkey_Record.Visibility  = Visibility.Hidden ;
                    this.btn_record_startkey.Visibility         = Visibility.Hidden ;
                    this.btn_record_startkey_Close.Visibility   = Visibility.Visible;
                }
                m_ActHook.Stop();
            }
            ((Setting)Tag).SaveWhenHotkeySetChanged();
        }
        /// <summary>
        /// This is the same toggle for the end keys. The rules in btn_record_startkey_Click apply
        /// with start and end swapped.
        /// </summary>
        private void btn_record_endkey_Click(object sender, RoutedEventArgs e)
        {

            if (m_bIsRecordingEndKeys == false) {

                // Clear End Keys input box
                for (int i = 0; i < 5; ++i) {
                    this.m_Message.EndKeyValue[i] = 0;
                    this.m_Message.EndKeyFlag[i] = 0;
                }
                if (this.tbox_endKeys.Text.Equals(""))
                {
                    this.btn_record_endkey_Record.Visibility = Visibility.Visible  ;
                    this.btn_record_endkey.Visibility        = Visibility.Hidden   ;
                    this.btn_record_endkey_Close.Visibility  = Visibility.Hidden   ;

                    m_bIsRecordingEndKeys = true;

                    if (this.btn_record_startkey_Record.IsVisible)
                    {
                        btn_record_startkey_Click(null, null);
                    }

                    m_iKeyDownCounter = 0;
                    m_lstKeyInputTemp.Clear();
                    m_iKeyInputIndex = 0 ;

                    m_ActHook.Start();
                }
                else {
                    this.tbox_endKeys.Text = "";
                    this.uxSendTextBlock.Text = "";
                    this.btn_record_endkey_Record.Visibility    = Visibility.Hidden ;
                    this.btn_record_endkey.Visibility           = Visibility.Visible;
                    this.btn_record_endkey_Close.Visibility     = Visibility.Hidden ;
                }
            }
            else {
                m_bIsRecordingEndKeys = false;
                if (this.tbox_endKeys.Text.Equals(""))
                {
                    this.btn_record_endkey_Record.Visibility   = Visibility.Hidden  ;
                    this.btn_record_endkey.Visibility          = Visibility.Visible ;
                    this.btn_record_endkey_Close.Visibility    = Visibility.Hidden  ;
                }
                else {
                    this.btn_record_endkey_Record.Visibility   = Visibility.Hidden  ;
                    this.btn_record_endkey.Visibility          = Visibility.Hidden  ;
                    this.btn_record_endkey_Close.Visibility    = Visibility.Visible ;
                }
                m_ActHook.Stop();
            }
            ((Setting)Tag).SaveWhenHotkeySetChanged();
        }
        #endregion >> Hotkey Record Start / Stop <<

        /// <summary>
        /// Saves on every text change unless the binding flag is set. uxAddTB is shown only while
        /// the message is non-empty.
        /// </summary>
        private void tbox_message_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (m_bIsSavingMsgText == false)
            {
                m_bIsSavingMsgText = true;
                if (m_bIsCreatingDataBinding == false)
                {
                    ((Setting)Tag).SaveWhenHotkeySetChanged();
                }
                m_bIsSavingMsgText = false;
            }
            else 
            {
                // A change that arrives while the flag is set clears the flag without saving.
                m_bIsSavingMsgText = false;
            }

            if (tbox_message.Text.Count() > 0)
            {
                if (uxAddTB.IsVisible == false)
                {
                    uxAddTB.Visibility = Visibility.Visible;
                }
            }
            else if (uxAddTB.IsVisible == true)
            {
                uxAddTB.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Focusing the message box ends any active key recording, so typing the message is not
        /// captured as shortcut keys.
        /// </summary>
        private void tbox_message_GotFocus(object sender, RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).Switch_Hotkey_Status_After_Checking_ECRAM(false);
            
            if (this.btn_record_startkey_Record.IsVisible)
            {
                btn_record_startkey_Click(null, null);
            }
            if (this.btn_record_endkey_Record.IsVisible)
            {
                btn_record_endkey_Click(null, null);
            }
        }
        #endregion --- Event ---

        #region >> System <<
        /// <summary>
        /// Change keyboard language what UC currently is.<br />
        /// When user use dual language on OS. And set keyboard for typing different
        /// language, it will change ScanCode <-> KeyValue content.
        /// So, we need to reload the keycode to match new keyboard language.
        /// </summary>
        public void KeyboardChange()
        {
            UC_Message_Loaded(null,null);
        }
        #endregion
    }
}
