#region USING DIRECTIVES

using gma.System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Hotkey_Config.Data;
using Hotkey_Config.Locales;
using Btn = System.Windows.Controls.Button;
using RectColor = System.Windows.Media.Color;
using UI = System.Windows.Controls.UserControl;
using TextBox = System.Windows.Controls.TextBox;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using KeyEventHandler = System.Windows.Forms.KeyEventHandler;
using System.Text.RegularExpressions;
using System.Windows.Input;

#endregion USING DIRECTIVES

namespace Hotkey_Config.ActionTypeUC
{
    /// <summary>
    /// Interaction logic for Macro.xaml
    /// </summary>
    public partial class Macro : UI
    {
        #region VARIABLE DECLARATIONS
        // Member Variables
        private UserActivityHook m_ActHook = new UserActivityHook();

        private Hotkey_Config.Data.Macro m_Macro = new Hotkey_Config.Data.Macro();
        private KeyboardCodeProcess.KeyboardInfo m_KI = new KeyboardCodeProcess.KeyboardInfo();

        /// <summary>
        /// Keys currently held during recording. A key is removed on its release.
        /// </summary>
        private List<Keys> m_lstKeyInputTemp = new List<Keys>();
        private List<Keys> m_lstKeyInput = new List<Keys> { };
        /// <summary>
        /// Packed value and flag per column. Its count is the number of recorded keys and gates all
        /// editing.
        /// </summary>
        private List<int> m_iKeyInput = new List<int> { };

        /// <summary>
        /// Key presses recorded so far, from 0 to 10. It is also the next column to fill.
        /// </summary>
        private int m_iKeyDownCounter = 0;
        /// <summary>
        /// Events written to the macro arrays so far, from 0 to 20.
        /// </summary>
        private int m_iKeyInputIndex = 0;

        private int m_iCurrentEditingKeyIndex = 0;

        private int m_iTimeStamp_LastKeyInput = 0;
        /// <summary>
        /// Milliseconds from the first event to the latest one, shown as start and end times.
        /// </summary>
        private int m_iTimeStamp_Continuous = 0;

        private bool m_bIsRecording = false;
        /// <summary>
        /// Set while boxes are refilled, so the edit handlers ignore those changes.
        /// </summary>
        private bool m_bIsLoading = false;

        public bool m_bIsCreatingDataBinding = false;

        private Regex reg = new Regex(@"^[0-9]{0,9}$");
        #endregion VARIABLE DECLARATIONS

        #region UserControl Load & UnLoad Event
        /// <summary>
        /// Macro
        /// </summary>
        public Macro()
        {
            InitializeComponent();

            // Handling
            m_ActHook.KeyDown += new KeyEventHandler(UC_Macro_KeyDown);
            m_ActHook.KeyUp += new KeyEventHandler(UC_Macro_KeyUp);
            // Handlers are attached once here. The hook stays stopped until Record is clicked.
            m_ActHook.Stop();

            ResetUI();
            // Reset is available only while the first column shows a key, that is, while a macro
            // is recorded.
            tbox_key_0.TextChanged += tbox_key_0_TextChanged;
        }

        private void tbox_key_0_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!String.IsNullOrWhiteSpace(tbox_key_0.Text))
            {
                uxResetButton.IsEnabled = true;
            }
            else
            {
                uxResetButton.IsEnabled = false;
            }
        }

        #endregion UserControl Load & UnLoad Event

        #region KEY BUTTON DOWN/UP EVENT
        private void UC_Macro_KeyDown(object sender, KeyEventArgs e)
        {
            //Mouse event not allowed
            if (e.KeyValue == 255)
                return;

            //Record 10 keys at max. i.kd. KeyDown/Up counter / 2 = 10
            if (m_iKeyDownCounter >= 10)
            {
                //Release all keys that are still held
                while (m_lstKeyInputTemp.Count > 0)
                    UC_Macro_KeyUp(this, new KeyEventArgs(m_lstKeyInputTemp.Last()));
                // Returning here means the 11th press is never recorded. The synthetic releases
                // above let the last one reach the automatic stop.
                return;
            }

            //Extend flag if key is Home, End, Up, Down, ...
            m_Macro.KeyFlag[m_iKeyInputIndex] = m_ActHook.KBHOOKSTRUCT.flags & 1;

            //Check right alt & ctrl
            e = m_KI.TranslateExtendKeyToNumPadKeys(e, m_Macro.KeyFlag[m_iKeyInputIndex]);

            // KeyUp event will produce after lifting your finger one by one.
            if (!m_lstKeyInputTemp.Contains(e.KeyCode))
            {
                //Show the marker on left corner on the rect after first key
                if (m_lstKeyInputTemp.Count > 0)
                    bg_gaps.Children[m_iKeyDownCounter - 1].Visibility = Visibility.Visible;

                //Show the marker on left corner above the keyboard rect
                gaps.Children[m_iKeyDownCounter].Visibility = Visibility.Visible;

                //Press time and release time
                Process_KeyDown_KeyUp(1, e);

                //Add key code into list temporarily for check the real release time.
                m_lstKeyInputTemp.Add(e.KeyCode);
                // Holds every pressed key in press order, so a key's index here is its column. The
                // list is never shortened on release, unlike m_lstKeyInputTemp.
                m_lstKeyInput.Add(e.KeyCode);

                //Key counter
                m_iKeyDownCounter++;
            }
            else
            {
                ////Simulate KeyUp event for the same key code, because Windows doesn't issue a KeyUp event in such case.
                UC_Macro_KeyUp(this, new KeyEventArgs(e.KeyCode));
            }
        }

        /// <summary>
        /// Releases of keys that are not in m_lstKeyInputTemp are ignored, for example a key that
        /// was already held when recording started. Recording stops itself only once all 10 keys
        /// have been released.
        /// </summary>
        private void UC_Macro_KeyUp(object sender, KeyEventArgs e)
        {
            //Mouse event not allowed
            if (e.KeyValue == 255)
                return;

            //Extend flag if key is Home, End, Up, Down, ...
            m_Macro.KeyFlag[m_iKeyInputIndex] = m_ActHook.KBHOOKSTRUCT.flags & 1;

            //Check right alt & ctrl
            e = m_KI.TranslateExtendKeyToNumPadKeys(e, m_Macro.KeyFlag[m_iKeyInputIndex]);

            //Press time and release time
            if (m_lstKeyInputTemp.Contains(e.KeyCode))
            {
                //Process KeyDown & KeyUp data
                Process_KeyDown_KeyUp(0, e);

                //Remove released key and add it into temp input list
                m_lstKeyInputTemp.Remove(e.KeyCode);

                //Stop event if the real release time is happened
                if (m_lstKeyInputTemp.Count == 0 && m_iKeyDownCounter == 10)
                    uxStopButton_Click(this, null);
            }
        }

        /// <summary>
        /// Process press time & respond time of the key
        /// </summary>
        /// <param name="DownUpType"></param>
        /// <param name="e"></param>
        private void Process_KeyDown_KeyUp(int DownUpType, KeyEventArgs e)
        {
            // At most 20 events: 10 keys, each with one press and one release. KeyDelay[i-1] is
            // the gap in hook milliseconds between events i-1 and i. For example, a press at 1000
            // and a release at 1120 give 120.
            if (m_iKeyInputIndex < 20)
            {
                //Extend flag if key is Home, End, Up, Down, ...
                m_Macro.KeyFlag[m_iKeyInputIndex] = m_ActHook.KBHOOKSTRUCT.flags & 1;

                //Key value
                m_Macro.KeyValue[m_iKeyInputIndex] = (UInt32)e.KeyValue;

                //DownU or p
                m_Macro.KeyDnU[m_iKeyInputIndex] = DownUpType;

                //Show Key on the Text Box when KeyDown event.
                if (DownUpType == 1)
                {
                    //Fetch and process key name string.
                    String strTmp = m_KI.GetKeyString(m_Macro.KeyValue[m_iKeyInputIndex], m_Macro.KeyFlag[m_iKeyInputIndex]);

                    // A name that is only "_" is kept as-is. Every other name has its underscores
                    // shown as spaces, so the "_" test below matches only that one name.
                    if (!strTmp.Equals("_"))
                        strTmp = strTmp.Replace("_", " ");

                    //Decrease FontSize in the special case
                    if (strTmp.Contains("_") || strTmp.Count() >= 4)
                        ((System.Windows.Controls.TextBox)keys.Children[m_iKeyDownCounter]).FontSize = 15;

                    //Set the text, bind into extended list(m_iKeyInPut)
                    ((System.Windows.Controls.TextBox)keys.Children[m_iKeyDownCounter]).Text = strTmp;
                    // Packs value and flag into one int so that the same key with and without the
                    // extend flag stays distinct. For example, value 0x26 with flag 1 gives 0x126.
                    m_iKeyInput.Add((int)m_Macro.KeyValue[m_iKeyInputIndex] + (m_Macro.KeyFlag[m_iKeyInputIndex] << 8));
                }

                //After the first key, culcuate the millisecond after every input
                if (m_iKeyInputIndex > 0)
                {
                    //Get the interval
                    m_Macro.KeyDelay[m_iKeyInputIndex - 1] = m_ActHook.KBHOOKSTRUCT.time - m_iTimeStamp_LastKeyInput;

                    //Add the interval after first input
                    m_iTimeStamp_Continuous += m_Macro.KeyDelay[m_iKeyInputIndex - 1];

                    string strContinuousTime = m_iTimeStamp_Continuous.ToString().Replace("_", " ");

                    //Show key start delay time
                    if (DownUpType == 1)
                    {
                        //Set TextBox Text
                        ((System.Windows.Controls.TextBox)tbox_startTime.Children[m_iKeyDownCounter]).Text = strContinuousTime;

                        //Decrease FontSize in the special case
                        if (strContinuousTime.Contains("_") || strContinuousTime.Count() > 4)
                            ((System.Windows.Controls.TextBox)tbox_startTime.Children[m_iKeyDownCounter]).FontSize = 15;
                    }
                    else if (DownUpType == 0)
                    {   //Show key end delay time
                        ((System.Windows.Controls.TextBox)tbox_endTime.Children[m_lstKeyInput.LastIndexOf(e.KeyCode)]).Text = strContinuousTime;

                        //Decrease FontSize in the special case
                        if (strContinuousTime.Contains("_") || strContinuousTime.Count() > 4)
                            ((System.Windows.Controls.TextBox)tbox_endTime.Children[m_lstKeyInput.LastIndexOf(e.KeyCode)]).FontSize = 15;

                        // LastIndexOf maps a release to the most recent press of the same key, so
                        // a key pressed twice gets its end time in the later column.
                        UI_SetTextBoxPressTime(m_lstKeyInput.LastIndexOf(e.KeyCode));
                    }
                }//END OF if(m_iKeyInputIndex > 0)

                //Remember the time stamp
                m_iTimeStamp_LastKeyInput = m_ActHook.KBHOOKSTRUCT.time;

                //Key input index
                m_iKeyInputIndex++;
            }
        }
        #endregion KEY BUTTON DOWN/UP EVENT

        #region MACRO RECORDING BUTTON CLICK EVENT
        /// <summary>
        /// Stops the global hook so keystrokes are not captured after the panel is gone.
        /// </summary>
        private void UC_Macro_Unloaded(object sender, RoutedEventArgs e)
        {
            m_ActHook.Stop();
        }

        /// <summary>
        /// Undoes each step of the record handler. A failed save is only logged, and recording is
        /// already stopped by then.
        /// </summary>
        private void uxStopButton_Click(object sender, RoutedEventArgs e)
        {
            UI_SetTextBoxReadOnly(false);

            //Update EC RAM when macro key recording is finished
            ((MainWindow)(System.Windows.Application.Current.MainWindow)).m_EcRamCtrl.BlockMacroKey(false);

            //Change visibility
            uxRecordButton.Visibility = Visibility.Visible;
            uxStopGrid.Visibility = Visibility.Collapsed;

            //Stop recording
            m_ActHook.Stop();
            m_bIsRecording = false;

            try
            {
                ((Setting)(this.Tag)).SaveWhenHotkeySetChanged();
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message,
                          "");
            }
        }

        /// <summary>
        /// Saves first, then clears the keys but not the loop setting. The fields become read-only,
        /// the device macro keys are blocked, and the hook starts.
        /// </summary>
        private void uxRecordButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saves are skipped while m_bIsCreatingDataBinding is set.
                if (!m_bIsCreatingDataBinding)
                {
                    // Save setting.
                    ((Setting)(this.Tag)).SaveWhenHotkeySetChanged();
                }
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message,
                          "");
            }

            // Reset
            ResetAll(false);

            // Lock All fields
            UI_SetTextBoxReadOnly(true);
            
            //Update EC RAM when macro key recording starts
            ((MainWindow)(System.Windows.Application.Current.MainWindow)).m_EcRamCtrl.BlockMacroKey(true);

            //Change visibility
            uxStopGrid.Visibility = Visibility.Visible;
            uxRecordButton.Visibility = Visibility.Collapsed;

            //Start recording
            m_ActHook.Start();
            m_bIsRecording = true;
        }

        /// <summary>
        /// Unlike btn_clear_Click, this also clears the loop setting and saves at once.
        /// </summary>
        private void uxResetButton_Click(object sender, RoutedEventArgs e)
        {
            ResetAll(true);
            
            // Save setting.
            ((Setting)(this.Tag)).SaveWhenHotkeySetChanged();
        }

        private void btn_clear_Click(object sender, RoutedEventArgs e)
        {
            ResetAll(true);
        }

        private void ResetAll(bool ClearLoop)
        {
            //Reset UI
            ResetUI();

            //Reset Macro
            m_Macro.Clear(true, ClearLoop);

            //Misc
            m_iKeyDownCounter = 0;

            m_lstKeyInputTemp.Clear();
            m_lstKeyInput.Clear();
            m_iKeyInput.Clear();

            m_iKeyInputIndex = 0;

            m_iCurrentEditingKeyIndex = 0;

            m_iTimeStamp_LastKeyInput = 0;
            m_iTimeStamp_Continuous = 0;
        }

        /// <summary>
        /// Reset Macro keys & gaps
        /// </summary>
        private void ResetUI()
        {
            UI_ResetGaps();
            UI_ResetKeys();
        }
        #endregion MACRO RECORDING BUTTON CLICK EVENT

        #region KEY RESPOND TIME & LOOP TIME
        /// <summary>
        /// The slider value is truncated to a whole number.
        /// </summary>
        private void slider_respondTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Save respond time
            m_Macro.Respond = (int)slider_respondTime.Value;

            //Save AppC (main form) setting
            try
            {
                if (!m_bIsCreatingDataBinding)
                {
                    ((Setting)(this.Tag)).SaveWhenHotkeySetChanged();
                }
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message,
                          "");
            }
        }

        /// <summary>
        /// Index 0 means no loop. Any other index turns looping on and is stored as LoopDelay
        /// itself, which Load_Macro_Keys later writes back into SelectedIndex.
        /// </summary>
        private void combobox_loopGap_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Save loop status setting
            if (combobox_loopGap.SelectedIndex == 0)
            {
                m_Macro.Loop = 0;
            }
            else
            {
                m_Macro.Loop = 1;
            }

            //Save loop time setting
            m_Macro.LoopDelay = combobox_loopGap.SelectedIndex;

            //Save AppC (main form) setting
            try
            {
                if (!m_bIsCreatingDataBinding)
                {
                    ((Setting)(this.Tag)).SaveWhenHotkeySetChanged();
                }
            }
            catch (Exception ex)
            {
                Debug.Log(" " + ex.Message,
                          "");
            }
        }
        #endregion KEY RESPOND TIME & LOOP TIME

        #region UI METHODS

        /// <summary>
        /// Hide all gap markers
        /// </summary>
        private void UI_ResetGaps()
        {
            // Only 9 markers exist, one between each pair of the 10 columns.
            for (int i = 0; i < 9; i++)
            {
                bg_gaps.Children[i].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reset 10 keys settings
        /// </summary>
        private void UI_ResetKeys()
        {
            //Clean all keys button
            for (int i = 0; i < 10; i++)
            {
                //Clean text
                ((System.Windows.Controls.TextBox)keys.Children[i]).Text = "";
                ((System.Windows.Controls.TextBox)keys.Children[i]).FontSize = 30;

                //Set delay text
                ((System.Windows.Controls.TextBox)tbox_startTime.Children[i]).Text = "0";
                ((System.Windows.Controls.TextBox)tbox_endTime.Children[i]).Text = "0";
                ((System.Windows.Controls.TextBox)grid_pressTime.Children[i]).Text = "0";

                //Clear key button color
                ((System.Windows.Controls.TextBox)keys.Children[i]).Background = null;

                //Hide the keyboard rect marker
                gaps.Children[i].Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The first start time stays read-only in both modes, because it is always 0.
        /// </summary>
        private void UI_SetTextBoxReadOnly(bool isReadOnly)
        {
            for (int i = 0; i < 10; i++)
            {
                ((System.Windows.Controls.TextBox)tbox_startTime.Children[i]).IsReadOnly = isReadOnly;
                ((System.Windows.Controls.TextBox)tbox_endTime.Children[i]).IsReadOnly = isReadOnly;
            }
            ((System.Windows.Controls.TextBox)tbox_startTime.Children[0]).IsReadOnly = true;
        }

        /// <summary>
        /// Press time is the end time minus the start time. For example, 120 minus 40 gives 80.
        /// </summary>
        private void UI_SetTextBoxPressTime(int index)
        {
            //Press time = end time - start time
            ((System.Windows.Controls.TextBox)grid_pressTime.Children[index]).Text =
                    (System.Convert.ToInt32(((System.Windows.Controls.TextBox)tbox_endTime.Children[index]).Text) -
                     System.Convert.ToInt32(((System.Windows.Controls.TextBox)tbox_startTime.Children[index]).Text)).ToString();
        }

        private void UI_AddHandlerToTextBox()
        {
            for (int i = 0; i < 10; i++)
            {
                // Removed first, because every load calls this again.
                ((System.Windows.Controls.TextBox)tbox_startTime.Children[i]).TextChanged -= tbox_st_TextChanged;
                ((System.Windows.Controls.TextBox)tbox_endTime.Children[i]).TextChanged -= tbox_et_TextChanged;
                ((System.Windows.Controls.TextBox)tbox_startTime.Children[i]).TextChanged += tbox_st_TextChanged;
                ((System.Windows.Controls.TextBox)tbox_endTime.Children[i]).TextChanged += tbox_et_TextChanged;
            }
        }

        #endregion UI METHODS

        #region DATA CHANGE METHODS
        /// <summary>
        /// Stops a running recording before the bound macro is replaced, so its save happens before
        /// the switch.
        /// </summary>
        private void UC_Macro_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (m_bIsRecording)
                this.uxStopButton_Click(sender, null);

            ResetUI();

            // Edits write straight into the bound object. A null DataContext leaves m_Macro null,
            // and Loaded then skips loading.
            m_Macro = (Hotkey_Config.Data.Macro)(this.DataContext);

            UC_Macro_Loaded(null, null);

            //Refresh actiontype UI at first I entered the screen
            uiElementExtension.Refresh(this);
        }

        private void Load_Macro_Keys()
        {
            m_bIsLoading = true;

            int iKeyAfterRecordDataBind = 0; //the key index after the key are recorded
            List<int> lstKeyInputTemp = new List<int>(); //Temp List
            m_iKeyInput.Clear();

            // Start times are rebuilt as a running sum of KeyDelay. For example, delays 40, 80 and
            // 30 give events at 0, 40, 120 and 150.
            m_iTimeStamp_Continuous = 0;

            // A value/flag pair whose scan code is 0 ends the list, so entries after it are never
            // read.
            for (int i = 0; i < 20; i++)
            {
                //Break when reached the empty key
                if (m_KI.GetScanCodeSet2(m_Macro.KeyValue[i], m_Macro.KeyFlag[i]) == 0x0000)
                    break;

                //After the first key, culcuate the millisecond after every input
                if (i > 0)
                    m_iTimeStamp_Continuous += m_Macro.KeyDelay[i - 1];

                if (m_Macro.KeyDnU[i] == 1)
                {
                    // The gap marker before a column is shown only when some earlier key is still
                    // held as this one is pressed. The same rule applies while recording.
                    if (lstKeyInputTemp.Count > 0)
                        bg_gaps.Children[iKeyAfterRecordDataBind - 1].Visibility = Visibility.Visible;

                    //Show the marker on left corner above the keyboard rect
                    gaps.Children[iKeyAfterRecordDataBind].Visibility = Visibility.Visible;

                    //Fetch and process key name string.
                    String strTmp = m_KI.GetKeyString(m_Macro.KeyValue[i], m_Macro.KeyFlag[i]);

                    if (!strTmp.Equals("_"))
                        strTmp = strTmp.Replace("_", " ");

                    //Decrease FontSize in the special case
                    if (strTmp.Contains("_") || strTmp.Count() >= 4)
                        ((System.Windows.Controls.TextBox)keys.Children[iKeyAfterRecordDataBind]).FontSize = 15;

                    //Set the text, bind into extended list(m_iKeyInPut)
                    ((System.Windows.Controls.TextBox)keys.Children[iKeyAfterRecordDataBind]).Text = strTmp;
                    lstKeyInputTemp.Add((int)m_Macro.KeyValue[i] + (m_Macro.KeyFlag[i] << 8));
                    m_iKeyInput.Add((int)m_Macro.KeyValue[i] + (m_Macro.KeyFlag[i] << 8));

                    string strContinuousTime = m_iTimeStamp_Continuous.ToString();

                    //Set TextBox Text
                    ((System.Windows.Controls.TextBox)tbox_startTime.Children[iKeyAfterRecordDataBind]).Text = strContinuousTime;

                    iKeyAfterRecordDataBind++;
                }
                else if (m_Macro.KeyDnU[i] == 0)
                {
                    lstKeyInputTemp.Remove((int)m_Macro.KeyValue[i] + (m_Macro.KeyFlag[i] << 8));

                    // Uses the same latest-press rule as recording to find the column whose end
                    // time this release sets.
                    int iIndex = m_iKeyInput.LastIndexOf((int)m_Macro.KeyValue[i] + (m_Macro.KeyFlag[i] << 8));


                    ((System.Windows.Controls.TextBox)tbox_endTime.Children[iIndex]).Text = (m_iTimeStamp_Continuous).ToString();

                    UI_SetTextBoxPressTime(iIndex);
                }
            }

            // Cleared before the combo box and slider are set. Their change handlers save unless
            // m_bIsCreatingDataBinding is set.
            m_bIsLoading = false;

            //Load loop gap data bind
            combobox_loopGap.SelectedIndex = m_Macro.LoopDelay;

            //Load respond time data bind
            slider_respondTime.Value = m_Macro.Respond;
        }
        #endregion DATA CHANGE METHODS

        private void UC_Macro_Loaded(object sender, RoutedEventArgs e)
        {
            UI_AddHandlerToTextBox();

            if (m_Macro != null)
            {
                Load_Macro_Keys();
            }
        }

        /// <summary>
        /// Blocks typed text that does not parse as an int, such as letters or a lone "-".
        /// </summary>
        private void tbox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int tempInt;
            if (!int.TryParse(e.Text, out tempInt))
            {
                e.Handled = true;
            }
        }

        private void tbox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!m_bIsRecording && !m_bIsLoading && m_iKeyInput.Count > 0)
            {
                // Takes the column from the third part of the box name, so "tbox_st_3" gives 3.
                // Boxes beyond the recorded keys leave the previous editing index in place.
                int iEditedKeyIndex = Convert.ToInt32(((TextBox)sender).Name.Split('_')[2]);

                if (iEditedKeyIndex < m_iKeyInput.Count)
                {
                    m_iCurrentEditingKeyIndex = iEditedKeyIndex;
                }
            }

            ((MainWindow)(System.Windows.Application.Current.MainWindow)).Switch_Hotkey_Status_After_Checking_ECRAM(false);
        }

        private void tbox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs after an edit. It forces the first start time back to 0, makes the end time at
            // least one more than the start time, and then rebuilds the macro from the boxes.
            if (!m_bIsRecording && !m_bIsLoading && m_iKeyInput.Count > 0)
            {
                //start time of first key is not 0 sometimes
                if (Convert.ToInt32(((TextBox)tbox_startTime.Children[0]).Text) != 0)
                {
                    ((TextBox)tbox_startTime.Children[0]).Text = "0";
                }

                //Prevent start time >= end time after modified one of both values
                if (Convert.ToInt32(((TextBox)tbox_startTime.Children[m_iCurrentEditingKeyIndex]).Text) >= Convert.ToInt32(((TextBox)tbox_endTime.Children[m_iCurrentEditingKeyIndex]).Text))
                {
                    ((TextBox)tbox_endTime.Children[m_iCurrentEditingKeyIndex]).Text = (Convert.ToInt32(((TextBox)tbox_startTime.Children[m_iCurrentEditingKeyIndex]).Text) + 1).ToString();
                    ((TextBox)tbox_endTime.Children[m_iCurrentEditingKeyIndex]).CaretIndex = ((TextBox)tbox_endTime.Children[m_iCurrentEditingKeyIndex]).Text.Length;
                }

                CalculateNewMacroKeys();
            }
        }

        private void tbox_st_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!m_bIsRecording && !m_bIsLoading && m_iKeyInput.Count > 0)
            {
                // The pattern also matches an empty string, which is handled next. Text with a
                // non-digit, or with more than nine digits, loses its last character.
                if (reg.IsMatch(((TextBox)sender).Text)) // check is number
                {
                    if (((TextBox)sender).Text == "" || ((TextBox)sender).Text == " ")
                    {
                        ((TextBox)sender).Text = "0";
                        ((TextBox)sender).CaretIndex = ((TextBox)sender).Text.Length;
                        return;
                    }

                    // Setting Text re-raises this handler. So "00" trims to an empty string, which
                    // then becomes "0", and "007" becomes "7".
                    if (((TextBox)sender).Text.Length > 1) //check is leading with 0
                    {
                        if (((TextBox)sender).Text[0].Equals('0'))
                        {
                            ((TextBox)sender).Text = ((TextBox)sender).Text.TrimStart('0');
                            ((TextBox)sender).CaretIndex = ((TextBox)sender).Text.Length;
                        }
                    }

                    // Updates the press time of the column chosen in tbox_GotFocus, not
                    // necessarily the column of the sender.
                    UI_SetTextBoxPressTime(m_iCurrentEditingKeyIndex);
                }
                else
                {
                    ((TextBox)sender).Text = ((TextBox)sender).Text.Substring(0, ((TextBox)sender).Text.Length - 1);
                    ((TextBox)sender).CaretIndex = ((TextBox)sender).Text.Length;
                }
            }
        }

        private void tbox_et_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!m_bIsRecording && !m_bIsLoading && m_iKeyInput.Count > 0)
            {
                if (reg.IsMatch(((TextBox)sender).Text)) // check is number
                {

                    if (((TextBox)sender).Text == "" || ((TextBox)sender).Text == " ")
                    {
                        ((TextBox)sender).Text = "0";
                        ((TextBox)sender).CaretIndex = ((TextBox)sender).Text.Length;
                        return;
                    }

                    if (((TextBox)sender).Text.Length > 1) //check is leading with 0
                    {
                        if (((TextBox)sender).Text[0].Equals('0'))
                        {
                            ((TextBox)sender).Text = ((TextBox)sender).Text.TrimStart('0');
                            ((TextBox)sender).CaretIndex = ((TextBox)sender).Text.Length;
                        }
                    }

                    UI_SetTextBoxPressTime(m_iCurrentEditingKeyIndex);
                }
                else
                {
                    ((TextBox)sender).Text = ((TextBox)sender).Text.Substring(0, ((TextBox)sender).Text.Length - 1);
                    ((TextBox)sender).CaretIndex = ((TextBox)sender).Text.Length;
                }
            }
        }

        private void CalculateNewMacroKeys()
        {
            if (m_iKeyInput.Count > 0)
            {

                // Lays out all 2N times in one array, with the N start times first and then the N
                // end times. An array index below N is a press, and index modulo N is the key's
                // column.
                int[] neededSortValue = new int[m_iKeyInput.Count * 2];
                int j;
                for (j = 0; j < m_iKeyInput.Count; j++)
                {
                    neededSortValue[j] = Convert.ToInt32(((TextBox)tbox_startTime.Children[j]).Text);
                    neededSortValue[j + m_iKeyInput.Count] = Convert.ToInt32(((TextBox)tbox_endTime.Children[j]).Text);
                }

                int[] sortIndex = Enumerable.Range(0, neededSortValue.Length).ToArray();

                // Sorts a copy of the times, so neededSortValue keeps its original order and is
                // read through sortIndex below. Example with N=2, starts {0,50} and ends {100,80}:
                // the order is 0,1,3,2. That gives press key 0, press key 1, release key 1,
                // release key 0, with delays 50, 30 and 20.
                Array.Sort(neededSortValue.ToArray(), sortIndex);

                for (int i = 0; i < neededSortValue.Length; i++)
                {
                    // Sorted positions from the first half of the array become key-down events
                    // (1), and the rest become key-up events (0).
                    m_Macro.KeyDnU[i] = ((sortIndex[i] / m_iKeyInput.Count == 0) ? 1 : 0);
                    // Unpacks the combined value: the low byte is the key value and the high byte
                    // is the extend flag. For example, 0x126 gives value 0x26 and flag 1.
                    m_Macro.KeyValue[i] = (UInt32)(m_iKeyInput[sortIndex[i] % m_iKeyInput.Count] & 0xff);
                    m_Macro.KeyFlag[i] = (m_iKeyInput[sortIndex[i] % m_iKeyInput.Count] >> 8);

                    // The last event has no following event, so its KeyDelay entry is left as it
                    // was.
                    if (i < neededSortValue.Length - 1)
                    {
                        m_Macro.KeyDelay[i] = (neededSortValue[sortIndex[i + 1]] - neededSortValue[sortIndex[i]]);
                    }

                }

                // Redraws from the rewritten arrays. Load_Macro_Keys sets m_bIsLoading, so the
                // refilled text boxes do not re-enter the edit handlers.
                UI_ResetGaps();
                UI_ResetKeys();
                Load_Macro_Keys();
                ((Setting)(this.Tag)).SaveWhenHotkeySetChanged();
            }
        }

        /// <summary>
        /// Leaving the panel during recording ends it and saves.
        /// </summary>
        private void UC_Macro_LostFocus(object sender, RoutedEventArgs e)
        {
            if (m_bIsRecording)
                this.uxStopButton_Click(sender, null);
        }

        public void KeyboardChange()
        {
            UC_Macro_Loaded(null, null);
        }
    }
}
