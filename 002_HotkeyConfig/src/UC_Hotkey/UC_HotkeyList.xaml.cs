/*
 * Manages a selectable list made of one disabled entry and eight hotkey items. Each entry is bound
 * to an element of the current profile's Hotkeys, and the shared selected index in the
 * HotkeySettings resource is kept in step with what the list shows. Index 0 means the disabled
 * entry and Hotkeys[0]; index n from 1 to 8 means m_ucHotkeyList[n-1] and Hotkeys[n]. Each item's
 * Tag holds its state: null is idle, true is pressed but not yet selected, and false is selected;
 * the disabled entry uses its image's Tag, null or true. Mouse and focus handlers move items
 * between these states, and a new selection makes the main window show the matching panel and
 * reload its keyboard layout.
 */
using Hotkey_Config.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Data;
using System;
using MediaImaging = System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace Hotkey_Config.UC_Hotkey
{
    /// <summary>
    /// UC_HotkeyList.xaml 的互動邏輯
    /// </summary>

    public partial class UC_HotkeyList : UserControl
    {
        /// <summary>
        /// Settings object looked up from the main window's resources; its SelectedHotkeyIndex is
        /// the selection that every handler here reads and writes.
        /// </summary>
        Setting m_Setting;
        /// <summary>
        /// Profile taken from DataContext; it stays null until a non-null DataContext arrives, and
        /// the focus handlers skip index changes while it is null.
        /// </summary>
        Profile m_profile;
        /// <summary>
        /// Position i holds uc_Hotkey_(i+1), so a selected index n maps to element n-1.
        /// </summary>
        public List<UC_HotkeyItem> m_ucHotkeyList = new List<UC_HotkeyItem>();
        /// <summary>
        /// Pack URIs are built from the executing assembly's name, so these images resolve as
        /// resources compiled into this assembly; this one and the next are the unselected and
        /// selected images of the disabled entry.
        /// </summary>
        public MediaImaging.BitmapImage __BITMAPIMAGE_UNSELECTED_HOTKEY__ = new MediaImaging.BitmapImage(new Uri("/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/images/main_disable_bg_normal.png", UriKind.RelativeOrAbsolute));
        public MediaImaging.BitmapImage __BITMAPIMAGE_SELECTED_HOTKEY__ = new MediaImaging.BitmapImage(new Uri("/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/images/main_disable_bg_focus.png", UriKind.RelativeOrAbsolute));
        MediaImaging.BitmapImage __BITMAPIMAGE_MOUSE_OVER = new MediaImaging.BitmapImage(new Uri("/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/images/main_disable_bg_over.png", UriKind.RelativeOrAbsolute));
        MediaImaging.BitmapImage __BITMAPIMAGE_PRESS = new MediaImaging.BitmapImage(new Uri("/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/images/main_profile_bg_press.png", UriKind.RelativeOrAbsolute));
        /// <summary>
        /// Image shown on the selected hotkey item; it is public so other code can apply the same
        /// look.
        /// </summary>
        public MediaImaging.BitmapImage __BITMAPIMAGE_FOCUS = new MediaImaging.BitmapImage(new Uri("/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/images/main_profile_bg_focus.png", UriKind.RelativeOrAbsolute));
        MediaImaging.BitmapImage __BITMAPIMAGE_OVER = new MediaImaging.BitmapImage(new Uri("/" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ";component/images/main_profile_bg_over.png", UriKind.RelativeOrAbsolute));
        /// <summary>
        /// Transparent brush that clears the background of an item losing the selection to the
        /// disabled entry.
        /// </summary>
        SolidColorBrush unselectHotkey = new SolidColorBrush(Colors.Transparent);

        #region --Constructor---

        /// <summary>
        /// Requires Application.Current.MainWindow to be a MainWindow holding the HotkeySettings
        /// resource when this control is built; otherwise the cast or the lookup fails.
        /// </summary>
        public UC_HotkeyList()
        {
            // Must run first, because the named child controls are only assigned by
            // InitializeComponent, and adding them earlier would add nulls.
            InitializeComponent();

            // Get the setting resource.
            m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");

            // Order matters: list position plus one must equal the digit at the end of each item's
            // name, which uc_Hotkey_GotFocus parses as the selected index.
            m_ucHotkeyList.Add(uc_Hotkey_1);
            m_ucHotkeyList.Add(uc_Hotkey_2);
            m_ucHotkeyList.Add(uc_Hotkey_3);
            m_ucHotkeyList.Add(uc_Hotkey_4);
            m_ucHotkeyList.Add(uc_Hotkey_5);
            m_ucHotkeyList.Add(uc_Hotkey_6);
            m_ucHotkeyList.Add(uc_Hotkey_7);
            m_ucHotkeyList.Add(uc_Hotkey_8);
        }

        #endregion

        #region --UI event handler--

        private void uc_HotkeyDisabled_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Switch the UI when the data context being changed.
        /// </summary>
        private void UC_HotkeyListLayout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext leaves the previous profile, bindings and selection in place.
            if (this.DataContext != null)
            {
                // Update the profile.
                m_profile = (Profile)this.DataContext;

            // Set DataContext to Sub UCs.
            SetDataBindingToSubUC();

                // Up date the 'm_Setting.SelectedHotkyIndex' data.
                if (m_Setting.SelectedHotkeyIndex == 0)
                {
                    uc_HotkeyDisabled.HotkeyDisabledGrid.Source = __BITMAPIMAGE_UNSELECTED_HOTKEY__;
                    uc_HotkeyDisabled.HotkeyDisabledGrid.Tag = null;
                }
                else if (m_Setting.SelectedHotkeyIndex != 1)
                {
                    // Clears the old item's selected look; index 1 is skipped because that item is
                    // reselected just below. Example: with index 4 the cleared item is
                    // m_ucHotkeyList[3].
                    m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].uxPressImage.Source = null;
                    m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].Tag = null;
                    m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].m_bAlreadyChangePanelInSubUC = false;
                }

                // Select hotkey and load data to the UI.
                m_ucHotkeyList[0].uxPressImage.Source = __BITMAPIMAGE_FOCUS;
                m_ucHotkeyList[0].Tag = false;
                m_ucHotkeyList[0].m_bAlreadyChangePanelInSubUC = false;

                // Every newly assigned profile starts with the first hotkey selected, whatever was
                // selected before.
                m_Setting.SelectedHotkeyIndex = 1;
                CreateDataBindingToFunctions(m_profile.Hotkeys[m_Setting.SelectedHotkeyIndex]);

                // A hotkey with empty HotkeyText shows the Disabled panel whatever its Type is.
                if (m_profile.Hotkeys[m_Setting.SelectedHotkeyIndex].HotkeyText == "")
                {
                    ((MainWindow)(Application.Current.MainWindow)).UI_ShowPanel(Data.Hotkey.HotkeyType.Disabled);
                }
                else
                {
                    ((MainWindow)(Application.Current.MainWindow)).UI_ShowPanel(m_profile.Hotkeys[m_Setting.SelectedHotkeyIndex].Type);
                }
            }
        }

        /// <summary>
        /// Asks each hotkey item to refresh its radio buttons; the disabled entry is not included.
        /// </summary>
        public void reSetLayout()
        {
            foreach (UC_HotkeyItem ucHotkey in m_ucHotkeyList)
            {
                ucHotkey.UI_Switch_RadioBtns();
            }
        }

        /// <summary>
        /// Set DataContext to Hotkey_UC Instance.
        /// </summary>
        private void SetDataBindingToSubUC()
        {
            try
            {
                // Set the underground tool's DataContext.
                Binding myBinding = new Binding();
                // Hotkeys[0] feeds the disabled entry and Hotkeys[1] to Hotkeys[8] feed the eight
                // items, so the profile needs at least nine entries.
                myBinding.Source = m_profile.Hotkeys[0];
                myBinding.NotifyOnSourceUpdated = true;
                myBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                // The child's m_bIsCreatingDataBinding is true only for the duration of
                // SetBinding, which is when the bound DataContext is applied.
                uc_HotkeyDisabled.m_bIsCreatingDataBinding = true;
                uc_HotkeyDisabled.SetBinding(UC_HotkeyDisabled.DataContextProperty, myBinding);
                uc_HotkeyDisabled.m_bIsCreatingDataBinding = false;

                // Bind Hotkey_UCs.
                for (int index = 0; index < m_ucHotkeyList.Count; ++index)
                {
                    Binding myBindingOfHotkeyUC = new Binding();
                    myBindingOfHotkeyUC.Source = m_profile.Hotkeys[index + 1];
                    myBindingOfHotkeyUC.NotifyOnSourceUpdated = true;
                    myBindingOfHotkeyUC.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                    m_ucHotkeyList[index].SetBinding(UC_HotkeyItem.DataContextProperty, myBindingOfHotkeyUC);
                }
            }
            catch (Exception exc)
            {
                // Any failure, such as a profile with too few hotkeys, is reported in a message
                // box, and the items after the failing one are not rebound.
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Create DataBinding on Macro, Message, LauncherPath UserControl.
        /// </summary>
        /// <param name="h">This Hotkey instance.</param>
        public void CreateDataBindingToFunctions(Hotkey h)
        {
            // UC_Macro.
            Binding myBinding1 = new Binding();
            // Each of the main window's three action editors is pointed at one part of the given
            // hotkey; unlike SetDataBindingToSubUC, failures here are not caught.
            myBinding1.Source = h.MacroKey;
            myBinding1.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            ((MainWindow)(Application.Current.MainWindow)).uc_macro.m_bIsCreatingDataBinding = true;
            ((MainWindow)(Application.Current.MainWindow)).uc_macro.SetBinding(ActionTypeUC.Macro.DataContextProperty, myBinding1);
            ((MainWindow)(Application.Current.MainWindow)).uc_macro.m_bIsCreatingDataBinding = false;

            // UC_Message.
            Binding myBinding2 = new Binding();
            myBinding2.Source = h.Message;
            myBinding2.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            ((MainWindow)(Application.Current.MainWindow)).uc_message.m_bIsCreatingDataBinding = true;
            ((MainWindow)(Application.Current.MainWindow)).uc_message.SetBinding(ActionTypeUC.Message.DataContextProperty, myBinding2);
            ((MainWindow)(Application.Current.MainWindow)).uc_message.m_bIsCreatingDataBinding = false;

            // UC_LauncherPath.
            Binding myBinding3 = new Binding();
            myBinding3.Source = h.LauncherKey;
            myBinding3.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            ((MainWindow)(Application.Current.MainWindow)).uc_launch.m_bIsCreatingDataBinding = true;
            ((MainWindow)(Application.Current.MainWindow)).uc_launch.SetBinding(ActionTypeUC.Launch.DataContextProperty, myBinding3);
            ((MainWindow)(Application.Current.MainWindow)).uc_launch.m_bIsCreatingDataBinding = false;
        }

        /// <summary>
        /// The selected index is the last character of the item's name parsed as a number: for
        /// example, uc_Hotkey_5 gives 5, which maps to m_ucHotkeyList[4]. Names must therefore end
        /// in a single digit from 1 to 8.
        /// </summary>
        private void uc_Hotkey_GotFocus(object sender, RoutedEventArgs e)
        {
            // A null Tag means the item got focus without a preceding left press, which is what
            // sets Tag to true, so focus alone, such as the focus a right click gives, does not
            // change the selection.
            if (((UC_HotkeyItem)sender).Tag == null)
            {
                return;
            }

            // Get the profile datacontext.
            if (m_profile != null)
            {
                // Given the pressed index.
                int index = Int32.Parse(((UC_HotkeyItem)sender).Name[((UC_HotkeyItem)sender).Name.Length - 1].ToString());

                // Only switch the UI while the index is different from now.
                if (m_Setting.SelectedHotkeyIndex != index)
                {
                    // Update UI and Hotkey that be pressed.
                    if (m_Setting.SelectedHotkeyIndex == 0)
                    {
                        uc_HotkeyDisabled.HotkeyDisabledGrid.Source = __BITMAPIMAGE_UNSELECTED_HOTKEY__;
                        uc_HotkeyDisabled.HotkeyDisabledGrid.Tag = null;
                    }
                    else if (m_Setting.SelectedHotkeyIndex != 0)
                    {
                        // Returns the previously selected item to idle before the sender is marked
                        // selected with Tag false, a state that MouseLeave leaves alone.
                        m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].uxPressImage.Source = null;
                        m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].Tag = null;
                        m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].m_bAlreadyChangePanelInSubUC = false;
                    }
                    ((UC_HotkeyItem)sender).uxPressImage.Source = __BITMAPIMAGE_FOCUS;
                    ((UC_HotkeyItem)sender).Tag = false;
                    ((UC_HotkeyItem)sender).m_bAlreadyChangePanelInSubUC = false;

                    // Stored before the main window's reload is called, so the index is already
                    // the new one when that call runs.
                    m_Setting.SelectedHotkeyIndex = index;
                    ((MainWindow)(Application.Current.MainWindow)).Load_Selected_Hotkey_Set_To_Keyboard_Layout();
                }
            }
        }

        private void uc_Hotkey_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keep the selected state when got lost focus.
        }

        /// <summary>
        /// A click first runs uc_Hotkey_PreviewMouseLeftButtonDown, which sets an idle item's Tag
        /// to true, so the null-Tag check in GotFocus passes.
        /// </summary>
        private void uc_Hotkey_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An item that already holds focus raises no GotFocus, so it is selected directly.
            if (((UC_HotkeyItem)sender).IsFocused)
                uc_Hotkey_GotFocus(sender, e);
            else
                ((UC_HotkeyItem)sender).Focus();
        }

        /// <summary>
        /// Focuses the item and opens the hotkey context menu on it; when the item's Tag is null,
        /// that focus does not move the selection.
        /// </summary>
        private void uc_Hotkey_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Focus on the user control.
            ((UC_HotkeyItem)sender).Focus();

            ShowContextMenu(sender);
        }

        private void uc_HotkeyDisabled_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clean the selected HotkeyUC's background.
            if (m_Setting.SelectedHotkeyIndex != 0)
            {
                // The old item's Tag becomes null, returning it to idle so that hover images apply
                // to it again.
                m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].HotkeyItemGrid.Background = unselectHotkey;
                m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].uxPressImage.Source = null;
                m_ucHotkeyList[m_Setting.SelectedHotkeyIndex - 1].Tag = null;
            }

            // Switch on the UI of mine.
            ((UC_HotkeyDisabled)sender).HotkeyDisabledGrid.Source = __BITMAPIMAGE_SELECTED_HOTKEY__;
            // Tag true marks the disabled entry as selected, so its MouseEnter and MouseLeave
            // handlers stop changing its image.
            uc_HotkeyDisabled.HotkeyDisabledGrid.Tag = true;
            // Get the profile datacontext.
            if (m_profile != null)
            {
                // Only the index, the panel and the layout depend on a loaded profile; the images
                // above change even while m_profile is null.
                m_Setting.SelectedHotkeyIndex = 0;
                ((MainWindow)(Application.Current.MainWindow)).UI_ShowPanel(Data.Hotkey.HotkeyType.Disabled);
                ((MainWindow)(Application.Current.MainWindow)).Load_Selected_Hotkey_Set_To_Keyboard_Layout();
            }
        }

        private void uc_HotkeyDisabled_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keep the selected state when got lost focus.
        }

        private void uc_HotkeyDisabled_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((UC_HotkeyDisabled)sender).Focus();
        }

        private void UC_HotkeyListLayout_Loaded(object sender, RoutedEventArgs e)
        {
        }

        void ShowContextMenu(object sender)
        {
            // FindResource throws if ContextMenu_HotkeySet cannot be found from this control; the
            // same menu is reused and only re-targeted at the clicked item.
            ContextMenu contextMenu = (ContextMenu)FindResource("ContextMenu_HotkeySet");
            contextMenu.PlacementTarget = (UIElement)sender;
            contextMenu.IsOpen = true;
        }

        #endregion

        private void uc_Hotkey_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UC_HotkeyItem sendUC = sender as UC_HotkeyItem;
            // Only an idle item enters the pressed state; a selected item with Tag false keeps its
            // focus image.
            if (sendUC.Tag == null)
            {
                sendUC.Tag = true;

                sendUC.uxPressImage.Source = __BITMAPIMAGE_PRESS;
            }
        }

        private void uc_Hotkey_MouseLeave(object sender, MouseEventArgs e)
        {
            UC_HotkeyItem sendUC = sender as UC_HotkeyItem;
            if (sendUC.Tag != null)
            {
                // Pressed but never selected (true) returns to idle and loses the press image;
                // selected (false) keeps its focus image; idle (null) just drops the hover image.
                if (((bool)sendUC.Tag) == true)
                {
                    sendUC.Tag = null;

                    sendUC.uxPressImage.Source = null;
                }
            }
            else
            {
                sendUC.uxPressImage.Source = null;
            }
        }

        private void uc_Hotkey_MouseEnter(object sender, MouseEventArgs e)
        {
            UC_HotkeyItem sendUC = sender as UC_HotkeyItem;
            // Hover image only for idle items, so pressed and selected looks are not overwritten.
            if (sendUC.Tag == null)
            {
                sendUC.uxPressImage.Source = __BITMAPIMAGE_OVER;
            }
        }

        private void uc_HotkeyDisabled_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover changes apply only while the disabled entry is not selected.
            if (uc_HotkeyDisabled.HotkeyDisabledGrid.Tag == null)
            {
                uc_HotkeyDisabled.HotkeyDisabledGrid.Source = __BITMAPIMAGE_MOUSE_OVER;
            }
        }

        private void uc_HotkeyDisabled_MouseLeave(object sender, MouseEventArgs e)
        {
            if (uc_HotkeyDisabled.HotkeyDisabledGrid.Tag == null)
            {
                uc_HotkeyDisabled.HotkeyDisabledGrid.Source = __BITMAPIMAGE_UNSELECTED_HOTKEY__;
            }
        }

        /// <summary>
        /// Forwards a keyboard change to every hotkey item; the disabled entry is not notified.
        /// </summary>
        public void KeyboardChange()
        {
            foreach (UC_HotkeyItem ucHotkey in m_ucHotkeyList)
            {
                ucHotkey.KeyboardChange();
            }
        }
    }
}
