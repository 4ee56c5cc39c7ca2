/*
 * Shows a keyboard as a grid of KeyButton controls, paints each key by the hotkey that uses it,
 * and lets clicks assign or free keys for the hotkey in the DataContext. The constructor builds a
 * two-way map between buttons and numeric key info and attaches the mouse handlers to every mapped
 * button. When the DataContext changes, all keys are reset and repainted from the selected profile
 * of the shared Setting resource. Clicks edit m_Hotkey and then save the settings. A non-null Tag
 * marks a key painted as in use, which stops hover colouring from overwriting it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;

using Hotkey_Config.Data;

namespace Hotkey_Config._1812_Keyboard_Layout
{
	/// <summary>
	/// Interaction logic for FranceKeyboard.xaml
	/// </summary>
	public partial class FranceKeyboard : UserControl
	{
		#region ------ Fields ------
		/// <summary>
		/// Button to key info. Values above 255 carry a flag in the high byte, as the click handler
		/// splits them with &gt;&gt; 8 and &amp; 0xFF.
		/// </summary>
		Dictionary<KeyButton, UInt32> m_MapKbLayoutToKeyInfo;
		/// <summary>
		/// Reverse of m_MapKbLayoutToKeyInfo, filled in the constructor. Every lookup by key info
		/// goes through it, and keys missing from it are treated as not on this layout.
		/// </summary>
		Dictionary<UInt32, KeyButton> m_MapKeyInfoToKbLayout;

		/// <summary>
		/// Key info of the key currently highlighted for m_Hotkey, so UI_ChangeToNewHotkey can
		/// clear it before painting a new one.
		/// </summary>
		UInt32 m_UI_CurrentHotkeyKeyInfo;

		/// <summary>
		/// Hotkey being edited. It is a fresh Hotkey until a non-null DataContext replaces it.
		/// </summary>
		Hotkey m_Hotkey = new Hotkey();
		
		/// <summary>
		/// Settings object shared through the main window's resources. Profiles and
		/// SelectedProfileIndex are read from it on every repaint and click.
		/// </summary>
		Setting m_Setting;
		#endregion

		#region ------ Constructor ------ 
		public FranceKeyboard(Boolean isChangeWinAndFnKeyLocation = false)
		{
			this.InitializeComponent();

			// Both buttons are removed before either is inserted, so indexes 1 and 6 count
			// positions in the row without them.
			if (isChangeWinAndFnKeyLocation)
			{
				row_6.Children.Remove(Right_Win);
				row_6.Children.Remove(Fn);

				row_6.Children.Insert(1, Right_Win);
				row_6.Children.Insert(6, Fn);
			}

			// The casts require the main window to be a MainWindow whose resources hold a Setting
			// under this key; otherwise the constructor throws.
			m_Setting = (Setting)((MainWindow)Application.Current.MainWindow).FindResource("HotkeySettings");


			m_MapKbLayoutToKeyInfo = new Dictionary<KeyButton, uint>()
			{
				{ESC         , 27},
				{F1          , 112},
				{F2          , 113},
				{F3          , 114},
				{F4          , 115},
				{F5          , 116},
				{F6          , 117},
				{F7          , 118},
				{F8          , 119},
				{F9          , 120},
				{F10         , 121},
				{F11         , 122},
				{F12         , 123},
				{PrtLck      , 44},
				{ScrLck      , 145},
				{Pause       , 19},
				{Tilde       , 222},
				{_1          , 49},
				{_2          , 50},
				{_3          , 51},
				{_4          , 52},
				{_5          , 53},
				{_6          , 54},
				{_7          , 55},
				{_8          , 56},
				{_9          , 57},
				{_0          , 48},
				{Minus       , 219},
				{Plus        , 187},
				{Backspace   , 8},
				{Tab         , 9},
				{Q           , 81},
				{W           , 87},
				{E           , 69},
				{R           , 82},
				{T           , 84},
				{Y           , 89},
				{U           , 85},
				{I           , 73},
				{O           , 79},
				{P           , 80},
				{Open_Bracket, 221},
				{Close_Bracket , 186},
				{Back_Slash  , 220},
				{CapsLck     , 20},
				{A           , 65},
				{S           , 83},
				{D           , 68},
				{F           , 70},
				{G           , 71},
				{H           , 72},
				{J           , 74},
				{K           , 75},
				{L           , 76},
				{Semicolon      , 188},
				{Apostrophe    , 192},
				{Enter       , 13},
				{Left_Shift  , 160},
				{Z           , 90},
				{X           , 88},
				{C           , 67},
				{V           , 86},
				{B           , 66},
				{N           , 78},
				{M           , 77},
				{LT       , 190},
				{GT      , 191},
				{Question_Mark  , 223},
				{Right_Shift , 161},
				{Left_Ctrl     , 162},
				{Left_Alt         , 164},
				{Space       , 32},
				{Right_Alt    , 165},
				{Right_Win     , 91},
				{Menu        , 226},
				{Right_Ctrl    , 163},
				{Arrow_Up   , 294},
				{Arrow_Left , 293},
				{Arrow_Down , 296},
				{Arrow_Right, 295},
				{Insert      , 301},
				{Home        , 292},
				{PageUp      , 289},
				{Delete      , 302},
				{End         , 291},
				{PageDown	 , 290},
			};

			// Dictionary.Add throws on a repeated key, so each value in the table above must be
			// unique.
			m_MapKeyInfoToKbLayout = new Dictionary<uint, KeyButton>();
			foreach (KeyValuePair<KeyButton, UInt32> kvp in m_MapKbLayoutToKeyInfo)
			{
				m_MapKeyInfoToKbLayout.Add(kvp.Value, kvp.Key);

				// Handlers are attached once per mapped button. Buttons left out of the table get
				// no hover or click behaviour.
				kvp.Key.MouseEnter += this.kb_MouseEnter;
				kvp.Key.MouseLeave += this.kb_MouseLeave;
				kvp.Key.MouseLeftButtonDown += Keyboard_MouseLeftButtonDown;
			}
		}
		#endregion
		
		#region ------ Mouse Enter & Leave events ------ 
        /// <summary>
        /// Keys with a Tag are in use and keep their colour; only unassigned keys lose the hover
        /// colour.
        /// </summary>
        private void kb_MouseLeave(object sender, MouseEventArgs e)
        {
            KeyButton kb = (KeyButton)sender;

			if (kb.Tag == null)
			{
				kb.RectBackground = __COLOR_BRUSH_DEFAULT__;
			}
        }

		/// <summary>
		/// Hover previews the key in the colour of the edited hotkey's type. Any other type leaves
		/// the background unchanged.
		/// </summary>
		private void kb_MouseEnter(object sender, MouseEventArgs e)
        {
            KeyButton kb = (KeyButton)sender;

			if (kb.Tag == null)
            {
                switch (m_Hotkey.Type)
                {
                    case Hotkey.HotkeyType.Macro:
						kb.RectBackground = __COLOR_BRUSH_MACRO__;
                        break;

                    case Hotkey.HotkeyType.Message:
						kb.RectBackground = __COLOR_BRUSH_MESSAGE__;
                        break;

                    case Hotkey.HotkeyType.Disabled:
						kb.RectBackground = __COLOR_BRUSH_DISABLED__;
                        break;

                    case Hotkey.HotkeyType.Launcher:
						kb.RectBackground = __COLOR_BRUSH_LAUNCHER__;
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion

        #region ------ UI related methods ------ 
		
		private void UC_keyboard_layout_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// The cast throws if the DataContext is not a Hotkey, while null passes and leaves only
		/// the reset.
		/// </summary>
		private void UC_keyboard_layout_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UI_Reset_Color();

			if ((Hotkey)(this.DataContext) != null)
			{
				m_Hotkey = (Hotkey)(this.DataContext);

				// Every hotkey in the selected profile is painted, not just m_Hotkey. If two
				// hotkeys use one key, the later one's colour wins.
				foreach (Hotkey hotkey in m_Setting.Profiles[m_Setting.SelectedProfileIndex].Hotkeys)
				{
					if (hotkey.Type != Hotkey.HotkeyType.Disabled)
					{
						if (m_MapKeyInfoToKbLayout.ContainsKey(hotkey.HotkeyKeyCode.GetFlagAndValue()))
						{
							UI_ChangeKbLayoutColor(hotkey.HotkeyKeyCode.GetFlagAndValue(), hotkey.Type);
						}
					}
					else
					{
						// A disabled-type hotkey paints each key in its list instead of its own
						// key code. Keys not on this layout are skipped.
						foreach (Int32 keyInfo in hotkey.DisabledKey.DisabledKeyInfo)
						{
							if (m_MapKeyInfoToKbLayout.ContainsKey((UInt32)keyInfo))
							{
								UI_ChangeKbLayoutColor((UInt32)keyInfo, Hotkey.HotkeyType.Disabled);
							}

						}
					}

				}
				m_UI_CurrentHotkeyKeyInfo = m_Hotkey.HotkeyKeyCode.GetFlagAndValue();
			}



		}

		/// <summary>
		/// Returns every mapped key to the default look and clears its Tag, so hover colouring
		/// works on all keys again.
		/// </summary>
		public void UI_Reset_Color()
		{
			foreach (KeyValuePair<UInt32, KeyButton> kvp in m_MapKeyInfoToKbLayout)
			{
				kvp.Value.RectBackground = __COLOR_BRUSH_DEFAULT__;
				kvp.Value.uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
				kvp.Value.ChangeButtonStyle = KeyButton.ButtonStyle.normal;
				kvp.Value.Tag = null;
			}		
		}

		/// <summary>
		/// Only the previously highlighted key is cleared. Colours painted for other hotkeys in the
		/// profile stay as they are.
		/// </summary>
		private void UI_ChangeToNewHotkey(UInt32 newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
		{
			if (m_MapKeyInfoToKbLayout.ContainsKey(m_UI_CurrentHotkeyKeyInfo))
			{
				m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
				m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
				m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
				m_MapKeyInfoToKbLayout[m_UI_CurrentHotkeyKeyInfo].Tag = null;
			}

			UI_ChangeKbLayoutColor(newHotkeyInfo, hotkeyType);

			m_UI_CurrentHotkeyKeyInfo = newHotkeyInfo;
		}	
		
		/// <summary>
		/// Indexes the map directly, so callers must first check that the key info is present, or a
		/// KeyNotFoundException is thrown.
		/// </summary>
		private void UI_ChangeKbLayoutColor(UInt32 newHotkeyInfo, Hotkey.HotkeyType hotkeyType)
		{
			// Tag is set before the switch, and the default branch clears it again for types with
			// no colour.
			m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true;

			switch (hotkeyType)
			{
				case Hotkey.HotkeyType.Macro:
					m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MACRO__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_MACRO__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.macro;
					break;

				case Hotkey.HotkeyType.Message:
					m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_MESSAGE__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_MESSAGE__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.message;
					break;

				case Hotkey.HotkeyType.Disabled:
					m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
					break;

				case Hotkey.HotkeyType.Launcher:
					m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_LAUNCHER__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_LAUNCHER__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.launcher;
					break;

				default:
					m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;
					break;
			}
		}	
		

		/// <summary>
		/// Get Extend flag. 1 for extend key that located in "Navigation Keys", else return 0
		/// </summary>
		/// <returns></returns>
		private Int32 DetFlagFromKbLayout(KeyButton input)
		{
			// Returns 1 for exactly these eight buttons and 0 for all others, including Home and
			// End.
			if (input == Insert || input == Delete || input == PageUp || input == PageDown || input == Arrow_Up || input == Arrow_Down || input == Arrow_Left || input == Arrow_Right)
			{
				return 1;
			}

			return 0;
		}

		private Boolean ExistInHotkey(UInt32 KeyInfo)
		{
			// An empty profile list returns false before SelectedProfileIndex is used to index it.
			if (this.m_Setting.Profiles.Count == 0)
			{
				return false;
			}

			// A result of 0 from Exist counts as absent, and any other result as present.
			if (this.m_Setting.Profiles[this.m_Setting.SelectedProfileIndex].Exist(KeyInfo) == 0)
			{
				return false;
			}

			return true;
		}

		private Boolean ExistInDisabledKey(UInt32 KeyInfo)
		{
			// Scans only disabled-type hotkeys of the selected profile. It returns true as soon as
			// one lists the key.
			foreach (Hotkey hotkey in this.m_Setting.Profiles[this.m_Setting.SelectedProfileIndex].Hotkeys)
			{
				// Only search in "Disabled" type
				if (hotkey.Type == Hotkey.HotkeyType.Disabled)
				{
					if (hotkey.DisabledKey.DisabledKeyInfo.Contains((Int32)KeyInfo)) return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Three paths: a key already held by a hotkey can only be freed by the selected hotkey;
		/// for a disabled-type hotkey the key toggles in its list; otherwise the key becomes the
		/// new hotkey key unless some hotkey disables it.
		/// </summary>
		private void Keyboard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			UInt32 newHotkeyInfo = m_MapKbLayoutToKeyInfo[(KeyButton)sender];

			if (this.ExistInHotkey(newHotkeyInfo))
			{			
				// Exist's result is compared with SelectedHotkeyIndex, so a key held by another
				// hotkey leaves everything unchanged.
				if (this.m_Setting.Profiles[this.m_Setting.SelectedProfileIndex].Exist(newHotkeyInfo) == m_Setting.SelectedHotkeyIndex)
				{
					m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
					m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;

					// Zero flag and value mark the hotkey as having no key.
					m_Hotkey.HotkeyKeyCode.KeyFlag = 0;
					m_Hotkey.HotkeyKeyCode.KeyValue = 0;
				}
			}
			else
			{
				if (m_Hotkey.Type == Hotkey.HotkeyType.Disabled)
				{
					if (m_Hotkey.DisabledKey.DisabledKeyInfo.Contains((Int32)newHotkeyInfo))
					{
						m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
						m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
						m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
						m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = null;

						m_Hotkey.DisabledKey.RemoveDisabledKey((Int32)newHotkeyInfo);
					}
					else if (m_Hotkey.DisabledKey.DisabledKeyInfo.Count < 4)
					{
						m_MapKeyInfoToKbLayout[newHotkeyInfo].RectBackground = __COLOR_BRUSH_DISABLED__;
						m_MapKeyInfoToKbLayout[newHotkeyInfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_DISABLED__;
						m_MapKeyInfoToKbLayout[newHotkeyInfo].ChangeButtonStyle = KeyButton.ButtonStyle.disable;
						m_MapKeyInfoToKbLayout[newHotkeyInfo].Tag = true;

						m_Hotkey.DisabledKey.AddDisabledKey((Int32)newHotkeyInfo);
					}
				}
				else
				{
					// Check Exist in Disabled Key first before change the selected color
					if (!this.ExistInDisabledKey(newHotkeyInfo))
					{
						// The old key is cleared and the new one painted before the key code is
						// stored.
						UI_ChangeToNewHotkey(newHotkeyInfo, m_Hotkey.Type);

						// Key info splits into flag and value. For example, 294 gives 294 >> 8 = 1
						// and 294 & 0xFF = 38, while 65 gives flag 0 and value 65.
						m_Hotkey.HotkeyKeyCode.KeyFlag = ((Int32)newHotkeyInfo) >> 8;
						m_Hotkey.HotkeyKeyCode.KeyValue = newHotkeyInfo & 0xFF;
					}
				}
			}

			// Runs after every click, even when no path changed anything.
			m_Setting.Save();
		}


		private void tbox_type_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Repaints the current hotkey's key in the colour of its type when the text box
			// changes. Keys not on this layout are skipped.
			if (m_MapKeyInfoToKbLayout.ContainsKey(m_Hotkey.HotkeyKeyCode.GetFlagAndValue()))
			{
				UI_ChangeKbLayoutColor(m_Hotkey.HotkeyKeyCode.GetFlagAndValue(), m_Hotkey.Type);
			}
		}

		private void tbox_type_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Writes the disabled-key count to the console only and changes nothing.
			Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);
		}

		private void tbox_disablekeyinfo_TextChanged(object sender, TextChangedEventArgs e)
		{
			Console.WriteLine(m_Hotkey.DisabledKey.DisabledKeyInfo.Count);

			// The text "CLEAR" wipes the disabled keys. Those not on this layout are skipped.
			if (((TextBox)sender).Text.Equals("CLEAR"))
			{
				// Each listed key is repainted before the list is emptied. Clearing after ForEach
				// keeps the list unchanged while ForEach walks it.
				m_Hotkey.DisabledKey.DisabledKeyInfo.ForEach
				(
					keyinfo =>
					{
						if (m_MapKeyInfoToKbLayout.ContainsKey((UInt32)keyinfo))
						{
							m_MapKeyInfoToKbLayout[(UInt32)keyinfo].RectBackground = __COLOR_BRUSH_DEFAULT__;
							m_MapKeyInfoToKbLayout[(UInt32)keyinfo].uxTextTextBlock.Foreground = __COLOR_BRUSH_WHITE__;
							m_MapKeyInfoToKbLayout[(UInt32)keyinfo].ChangeButtonStyle = KeyButton.ButtonStyle.normal;
							m_MapKeyInfoToKbLayout[(UInt32)keyinfo].Tag = null;
						}
					}
				);

				m_Hotkey.DisabledKey.DisabledKeyInfo.Clear();
			}
		}

		
		#endregion

		#region ------ Experiment ------
		/// <summary>
		/// Brushes shared by all repaint paths. Assigned keys use the same brush for background and
		/// text, and unassigned keys use a transparent background with white text.
		/// </summary>
		public SolidColorBrush __COLOR_BRUSH_DEFAULT__ = new SolidColorBrush(Colors.Transparent);
		public SolidColorBrush __COLOR_BRUSH_MACRO__ = new SolidColorBrush(Color.FromArgb(255, 195, 239, 034));
		public SolidColorBrush __COLOR_BRUSH_MESSAGE__ = new SolidColorBrush(Color.FromArgb(255, 120, 158, 000));
		public SolidColorBrush __COLOR_BRUSH_DISABLED__ = new SolidColorBrush(Color.FromArgb(255, 148, 000, 018));
		public SolidColorBrush __COLOR_BRUSH_LAUNCHER__ = new SolidColorBrush(Color.FromArgb(255, 073, 112, 001));

		public SolidColorBrush __COLOR_BRUSH_WHITE__ = new SolidColorBrush(Colors.White);
		#endregion
	}
}
