/*
 * Part of the main window that handles the map's hover box, tab switches, the context menus of the
 * brand panels, the radio list's search and selection, saving map settings, log-off and the user
 * list. The hover box and the master radio tab both read selectedMasterRadio. Each context-menu
 * opening handler sets ContextMenuItemNumber to the number of the image clicked, and most enable
 * their items only when the brand's password box holds a password of the expected length. User
 * changes build a new list from com.GlobalUsers and hand the whole list to com.BroadcastUsers.
 */
using Common;
using Common.Logs;
using Common.Mesh;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Maps.MapControl.WPF.Core;
using Microsoft.Win32;
using Svg2Xaml;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace AlarmeMesh
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Events Handlers

		/// <summary>
		/// Only a pointer over an image on the map itself shows the box; anything else hides it.
		/// The image's Tag is the radio ID, and 0 means the master radio.
		/// </summary>
		private void myMap_MouseMove(object sender, MouseEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image) && (e.Source is Map))
			{
				lastHoverObject = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag);
				int? radioID = lastHoverObject;
				DateTime radioTime = new DateTime();
				string radioEvent = "";
				MasterRadio rootMaster = selectedMasterRadio;

				try
				{
					// First throws when the map shows a radio the master's list lacks. The catch
					// logs it, and the box is still placed and shown with the labels from the
					// previous hover.
					BaseRadio hoverRadio = radioID == 0 ? (BaseRadio)rootMaster : selectedMasterRadio.Radios.First(x => x.RadioID == radioID);
					lblFLTWNDRadioID.Content = radioID.ToString(); lblFLTWNDRadioID.Content += " - " + hoverRadio.Name;

					radioTime = (radioID > 0) ? (hoverRadio as Radio).LastEventReceivedTime : ((hoverRadio as MasterRadio).LastEventReceivedTime);
					radioEvent = (radioID > 0) ? (hoverRadio as Radio).LastEventReceived : ((hoverRadio as MasterRadio).LastEventReceived);

					// Nonzero RSSI values get a leading minus, so a stored 85 and 0 with gateway
					// 12 read -85/0(12) db.
					lblFLTWNDInfoLine1.Content = (hoverRadio.RSSIGo == 0 ? "" : "-") + hoverRadio.RSSIGo + "/" + (hoverRadio.RSSIBack == 0 ? "" : "-") + hoverRadio.RSSIBack + "(" + hoverRadio.GatewayID + ") db";
					lblFLTWNDInfoLine2.Content = Utils.GetBestTimeDescription(DateTime.Now - hoverRadio.RSSIReceived);
					lblFLTWNDInfoLine3.Content = hoverRadio.NoiseAvg + "db";
					lblFLTWNDInfoLine4.Content = Utils.GetBestTimeDescription(DateTime.Now - hoverRadio.NoiseReceived);
					// A default DateTime means no event has been received yet, shown as dashes.
					if (radioTime == new DateTime())
					{
						lblFLTWNDInfoLine5.Content = "----------";
						lblFLTWNDInfoLine6.Content = "";
					}
					else
					{
						lblFLTWNDInfoLine5.Content = Event.GetEventName(radioEvent);
						lblFLTWNDInfoLine6.Content = Utils.GetBestTimeDescription(DateTime.Now - radioTime);
					}
					// In status or RSSI display mode, the line shows the radio's pin status, which
					// is empty for the master. Otherwise it shows hardware, firmware, revision and
					// memory bank.
					lblFLTWNDInfoLine7.Content = (rbtShowStatus.IsChecked ?? false) || (rbtShowRSSI.IsChecked ?? false) ? (hoverRadio is Radio ? (hoverRadio as Radio).PinStatusStatusString : "") : hoverRadio.VersionHWString + " " + hoverRadio.VersionFW + "r" + hoverRadio.RevisionFW + " " + hoverRadio.MemoryBankString;
				}
				catch (Exception)
				{
					AppEventSource.Log.UnknowRadio("Radio in the map but not found in the database: " + radioID);
				}

				Thickness margin = fltWndFloatingWindow.Margin;
				// Near the top, where the box would not fit above, it goes 60 below the pointer.
				// Otherwise its top is Height - 20 above the pointer: Y 400 and Height 150 give a
				// top of 270, so the box ends 20 below the pointer. It sits right of the pointer
				// unless that would pass the map's width, and then goes to the left.
				if (e.GetPosition(sender as IInputElement).Y < fltWndFloatingWindow.Height)
				{
					margin.Top = e.GetPosition(sender as IInputElement).Y + 60;
				}
				else
				{
					margin.Top = e.GetPosition(sender as IInputElement).Y - (fltWndFloatingWindow.Height - 20);
				}

				if (e.GetPosition(sender as IInputElement).X + fltWndFloatingWindow.Width < (e.Source as Map).ActualWidth)
				{
					margin.Left = e.GetPosition(sender as IInputElement).X;
				}
				else
				{
					margin.Left = e.GetPosition(sender as IInputElement).X - fltWndFloatingWindow.Width;
				}

				fltWndFloatingWindow.Margin = margin;
				fltWndFloatingWindow.Visibility = Visibility.Visible;
			}
			else
			{
				fltWndFloatingWindow.Visibility = Visibility.Hidden;
			}
		}

		private void cleanupEffectsAndRestoreStatus()
		{
			ShowRSSIRoute(false);
			ShowTraceRoute(false);
			lastRightClicked = null;
			lastRightClickedImage = null;
			mc.cleanupEffectsAndPolys(myMap);
		}

		private void StopAll()
		{
			// The tick handler is removed before disconnecting, so the timer stops calling
			// dispatcherTimer_Tick during and after the disconnect.
			dispatcherTimer.Tick -= new EventHandler(dispatcherTimer_Tick);
			com.Disconnect("stopping all");
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			Application.Current.Shutdown();
		}

		/// <summary>
		/// The wait cursor covers only the log shutdown. StopAll then disconnects before
		/// Window_Closed shuts the application down.
		/// </summary>
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Mouse.OverrideCursor = Cursors.Wait;
			AppEventSource.Log.Shutdown();
			Mouse.OverrideCursor = null;
			StopAll();
		}

		/// <summary>
		/// SelectionChanged is a bubbling routed event, so selections inside the tabs' own lists
		/// reach this handler too and rerun the branch for the current tab. Each branch refreshes
		/// the data of the tab being shown.
		/// </summary>
		private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (tabControl.SelectedItem == null)
				{
					return;
				}
				else if (ChangingRadioPosition || CheckingCompatibleFirmware)
				{
					// While a radio is being moved or firmware compatibility is being checked, any
					// other tab is refused and the main tab is selected again.
					tabControl.SelectedItem = tabMain;
				}
				else
					if (tabControl.SelectedItem == tabRadios)
				{
					UpdateGdcRadios(true);
				}
				else
					if (tabControl.SelectedItem == tabEvents)
				{
					UpdateGdcEvents();
				}
				else
					if (tabControl.SelectedItem == tabMain)
				{
					UpdateMapAndDisplay(-100);
				}
				else
						if (tabControl.SelectedItem == tabRadioMaster)
				{
					if (gpbDetailsMR != null)
					{
						// Setting null first makes the bindings read selectedMasterRadio again,
						// even when it is the same object.
						gpbDetailsMR.DataContext = null;
						gpbDetailsMR.DataContext = selectedMasterRadio;
					}
				}
				else
							if (tabControl.SelectedItem == tabOptions)
				{
					// The interval box is locked each time the options tab opens; Ctrl+1 unlocks
					// it.
					txbInterMessageInterval.IsEnabled = false;
				}
			}
			catch (Exception ex)
			{
				AppEventSource.Log.VisualComponentError(ex.Message + "tabControl_SelectionChanged");
			}
		}

		private void grdZones_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// The image's Tag is its zero-based position, so the menu number is Tag + 1. The
			// Intelbras, Radioenge (checked against txbLorrevioPassword) and JFL menus need a
			// six-character password, and Paradox needs a four-character one. The Compatec menus
			// have no such check.
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbIntelbrasPassword.Text.Trim().Length == 6))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxZoneNumber.Header = Properties.Resources.LabelZone + " " + ContextMenuItemNumber;
				ctxDisableZone.IsEnabled = true;
			}
			else
			{
				ctxZoneNumber.Header = " - - - - - ";
				ctxDisableZone.IsEnabled = false;
			}
		}

		private void grdRadioengeZones_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbLorrevioPassword.Text.Trim().Length == 6))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxRadioengeZoneNumber.Header = Properties.Resources.LabelZone + " " + ContextMenuItemNumber;
				ctxRadioengeDisableZone.IsEnabled = true;
			}
			else
			{
				ctxRadioengeZoneNumber.Header = " - - - - - ";
				ctxRadioengeDisableZone.IsEnabled = false;
			}
		}

		private void grdParadoxZones_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbParadoxPassword.Text.Trim().Length == 4))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxParadoxZoneNumber.Header = Properties.Resources.LabelZone + " " + ContextMenuItemNumber;
				ctxParadoxDisableZone.IsEnabled = true;
			}
			else
			{
				ctxParadoxZoneNumber.Header = " - - - - - ";
				ctxParadoxDisableZone.IsEnabled = false;
			}
		}

		private void grdCompatecZones_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if (e.OriginalSource is System.Windows.Controls.Image)
			{
				int zoneIndex = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				// Compatec numbers 1 to 6 are sectors with bypass on and off. Numbers 37 to 42 are
				// sectors 1 to 6 with arm and disarm: Tag 38 gives 39, shown as Setor 3, while
				// ContextMenuItemNumber keeps 39. Other numbers get dashes and disabled items.
				if (((zoneIndex > 0) && (zoneIndex < 7)) || ((zoneIndex > 36) && (zoneIndex < 43)))
				{
					if ((zoneIndex > 0) && (zoneIndex < 7))
					{
						ctxCompatecZoneNumber.Header = "Setor " + zoneIndex;
						ContextMenuItemNumber = zoneIndex;
						ctxCompatecSetorOn.Header = "Habilita Bypass";
						ctxCompatecSetorOff.Header = "Desabilita Bypass";
					}
					else
					{
						ctxCompatecZoneNumber.Header = "Setor " + (zoneIndex - 36);
						ContextMenuItemNumber = zoneIndex;
						ctxCompatecSetorOn.Header = "Armar";
						ctxCompatecSetorOff.Header = "Desarmar";
					}
					ctxCompatecSetorOn.IsEnabled = true;
					ctxCompatecSetorOff.IsEnabled = true;
				}
				else
				{
					ctxCompatecZoneNumber.Header = " - - - - - ";
					ctxCompatecSetorOn.IsEnabled = false;
					ctxCompatecSetorOff.IsEnabled = false;

					ctxCompatecSetorOn.Header = " - - - - - ";
					ctxCompatecSetorOff.Header = " - - - - - ";
				}
			}
			else
			{
				ctxCompatecZoneNumber.Header = " - - - - - ";
				ctxCompatecSetorOn.IsEnabled = false;
				ctxCompatecSetorOff.IsEnabled = false;

				ctxCompatecSetorOn.Header = " - - - - - ";
				ctxCompatecSetorOff.Header = " - - - - - ";
			}
		}

		private void grdJFLZones_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbJFLPassword.Text.Trim().Length == 6))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxJFLZoneNumber.Header = Properties.Resources.LabelZone + " " + ContextMenuItemNumber;
				ctxJFLDisableZone.IsEnabled = true;
			}
			else
			{
				ctxJFLZoneNumber.Header = " - - - - - ";
				ctxJFLDisableZone.IsEnabled = false;
			}
		}

		private void grdPGMs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbIntelbrasPassword.Text.Trim().Length == 6))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxIntelPGMNumber.Header = Properties.Resources.LabelPGM + " " + ContextMenuItemNumber;
				ctxIntelPGMOn.IsEnabled = true;
				ctxIntelPGMOff.IsEnabled = true;
			}
			else
			{
				ctxIntelPGMNumber.Header = " - - - - - ";
				ctxIntelPGMOn.IsEnabled = false;
				ctxIntelPGMOff.IsEnabled = false;
			}
		}

		private void grdRadioengePGMs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbLorrevioPassword.Text.Trim().Length == 6))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxRadioengePGMNumber.Header = Properties.Resources.LabelPGM + " " + ContextMenuItemNumber;
				ctxRadioengePGMOn.IsEnabled = true;
				ctxRadioengePGMOff.IsEnabled = true;
			}
			else
			{
				ctxRadioengePGMNumber.Header = " - - - - - ";
				ctxRadioengePGMOn.IsEnabled = false;
				ctxRadioengePGMOff.IsEnabled = false;
			}
		}

		private void grdParadoxPGMs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbParadoxPassword.Text.Trim().Length == 4))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxParadoxPGMNumber.Header = Properties.Resources.LabelPGM + " " + ContextMenuItemNumber;
				ctxParadoxPGMOn.IsEnabled = true;
				ctxParadoxPGMOff.IsEnabled = true;
			}
			else
			{
				ctxParadoxPGMNumber.Header = " - - - - - ";
				ctxParadoxPGMOn.IsEnabled = false;
				ctxParadoxPGMOff.IsEnabled = false;
			}
		}

		private void grdCompatecPGMs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// There is no password check here, and the On item is the only one enabled.
			if (e.OriginalSource is System.Windows.Controls.Image)
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxCompatecPGMNumber.Header = Properties.Resources.LabelPGM + " " + ContextMenuItemNumber;
				ctxCompatecPGMOn.IsEnabled = true;
			}
			else
			{
				ctxCompatecPGMNumber.Header = " - - - - - ";
				ctxCompatecPGMOn.IsEnabled = false;
			}
		}

		private void grdJFLPGMs_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbJFLPassword.Text.Trim().Length == 6))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxJFLPGMNumber.Header = Properties.Resources.LabelPGM + " " + ContextMenuItemNumber;
				ctxJFLPGMOn.IsEnabled = true;
				ctxJFLPGMOff.IsEnabled = true;
			}
			else
			{
				ctxJFLPGMNumber.Header = " - - - - - ";
				ctxJFLPGMOn.IsEnabled = false;
				ctxJFLPGMOff.IsEnabled = false;
			}
		}

		private void grdPartitions_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbIntelbrasPassword.Text.Trim().Length == 6))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxPartition.Header = Properties.Resources.LabelPartition + " " + ContextMenuItemNumber;
				ctxActivatePartition.IsEnabled = true;
				ctxDeactivatePartition.IsEnabled = true;
			}
			else
			{
				ctxPartition.Header = " - - - - - ";
				ctxActivatePartition.IsEnabled = false;
				ctxDeactivatePartition.IsEnabled = false;
			}
		}

		private void grdRadioengePartitions_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbLorrevioPassword.Text.Trim().Length == 6))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxRadioengePartition.Header = Properties.Resources.LabelPartition + " " + ContextMenuItemNumber;
				ctxRadioengeActivatePartition.IsEnabled = true;
				ctxRadioengeDeactivatePartition.IsEnabled = true;
				ctxRadioengeStayPartition.IsEnabled = true;
				ctxRadioengeSleepPartition.IsEnabled = true;
			}
			else
			{
				ctxRadioengePartition.Header = " - - - - - ";
				ctxRadioengeActivatePartition.IsEnabled = false;
				ctxRadioengeDeactivatePartition.IsEnabled = false;
				ctxRadioengeStayPartition.IsEnabled = false;
				ctxRadioengeSleepPartition.IsEnabled = false;
			}
		}

		private void grdParadoxPartitions_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbParadoxPassword.Text.Trim().Length == 4))
			{
				ContextMenuItemNumber = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag) + 1;
				ctxParadoxPartition.Header = Properties.Resources.LabelPartition + " " + ContextMenuItemNumber;
				ctxParadoxActivatePartition.IsEnabled = true;
				ctxParadoxDeactivatePartition.IsEnabled = true;
				ctxParadoxStayPartition.IsEnabled = true;
				ctxParadoxSleepPartition.IsEnabled = true;
			}
			else
			{
				ctxParadoxPartition.Header = " - - - - - ";
				ctxParadoxActivatePartition.IsEnabled = false;
				ctxParadoxDeactivatePartition.IsEnabled = false;
				ctxParadoxStayPartition.IsEnabled = false;
				ctxParadoxSleepPartition.IsEnabled = false;
			}
		}

		private void grdJFLPartitions_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if ((e.OriginalSource is System.Windows.Controls.Image)
					&& (txbJFLPassword.Text.Trim().Length == 6))
			{
				int part = Convert.ToInt32((e.OriginalSource as System.Windows.Controls.Image).Tag);
				// Tag 16 is taken as 98, so that image's menu number is 99; every other Tag gives
				// Tag + 1.
				if (part == 16)
				{
					part = 98;
				}

				ContextMenuItemNumber = part + 1;
				ctxJFLPartition.Header = Properties.Resources.LabelPartition + " " + ContextMenuItemNumber;
				ctxJFLActivatePartition.IsEnabled = true;
				ctxJFLDeactivatePartition.IsEnabled = true;
			}
			else
			{
				ctxJFLPartition.Header = " - - - - - ";
				ctxJFLActivatePartition.IsEnabled = false;
				ctxJFLDeactivatePartition.IsEnabled = false;
			}
		}

		/// <summary>
		/// A relay type box that becomes disabled falls back to its first item.
		/// </summary>
		private void cbxRelayType_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender as System.Windows.Controls.ComboBox).IsEnabled)
			{
				(sender as System.Windows.Controls.ComboBox).SelectedIndex = 0;
			}
		}

		#endregion Events Handlers

		#region Left Panel Buttons

		private void txbRadiosSearch_TextChanged(object sender, TextChangedEventArgs e)
		{
			// An empty search matches every radio, since Contains of an empty string is true. The
			// ID is compared as three digits, so 7 reads 007 and a search of 07 matches 7, 70 to
			// 79, 107 and others. Account and name are compared in lower case, and a null account
			// is treated as empty.
			lsbRadios.Items.Filter =
				new Predicate<object>(item => ((Radio)item).RadioID.ToString("D3").Contains(txbRadiosSearch.Text.ToLower()) ||
				((((Radio)item).Account == null) ? "" : ((Radio)item).Account.ToString()).ToLower().Contains(txbRadiosSearch.Text.ToLower())
					|| ((Radio)item).Name.ToString().ToLower().Contains(txbRadiosSearch.Text.ToLower()));
		}

		private void lsbRadios_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The whole update holds Utils._locker, so it does not interleave with other code
			// locking the same object.
			lock (Utils._locker)
			{
				if (lsbRadios.SelectedIndex > -1)
				{
					// Only enabled brand tabs are refreshed, and for Lorrevio the status is reset
					// before the refresh. With no selection, updateRadioInfo(null) runs first.
					if (tabIntelbras.IsEnabled) updateIntelbras();
					if (tabLorrevio.IsEnabled)
					{
						initializeRadioengeStatus();
						updateRadioenge();
					}
					if (tabParadox.IsEnabled) updateParadox();
					if (tabJFL.IsEnabled) updateJFL();
					if (tabCompatec.IsEnabled) updateCompatec();

					tabMeshDetails.Focus();
				}
				else
				{
					updateRadioInfo(null);
					if (tabIntelbras.IsEnabled) updateIntelbras();
					if (tabLorrevio.IsEnabled) updateRadioenge();
					if (tabParadox.IsEnabled) updateParadox();
					if (tabJFL.IsEnabled) updateJFL();
					if (tabCompatec.IsEnabled) updateCompatec();

					tabMeshDetails.Focus();
				}

				// With a ListBox event and a selected item, the quality labels are reset, the
				// radio's details are shown and the method returns. The items are Radio objects,
				// so the int? cast gives null, which is never -1, and any selected item passes. A
				// call with e null, or with nothing selected, clears the four grids and resets the
				// signal labels instead.
				if (e != null)
					if ((e.Source as System.Windows.Controls.ListBox).SelectedItem != null)
						if ((e.Source as System.Windows.Controls.ListBox).SelectedItem as int? != -1)

						{
							lblQualiGWID.Content = "------";
							lblQualiRadioID.Content = "------";
							lblQualiRuidoGW.Content = "------";
							lblQualiRuidoRadio.Content = "------";
							lblQualiSinalGW.Content = "------";
							lblQualiSinalRadio.Content = "------";
							updateRadioInfo((e.Source as System.Windows.Controls.ListBox).SelectedItem as Radio);
							return;
						}

				dtgPGMInputs.ItemsSource = null;
				dtgPGMRelays.ItemsSource = null;
				dtgClientCodePartitions.ItemsSource = null;
				dtgClientCodeEvent.ItemsSource = null;

				lblRSSIBack.Content = Properties.Resources.LabelRSSIRadio;
				lblRSSIGo.Content = Properties.Resources.LabelRSSIGateway;
				lblRSSIBackNumber.Content = "dBm";
				lblRSSIGoNumber.Content = "dBm";
				lblNoiseMaxNumber.Content = "dBm";
				lblNoiseAvgNumber.Content = "dBm";
				lblQualiGWID.Content = Properties.Resources.LabelRSSIRadio;
				lblQualiRadioID.Content = Properties.Resources.LabelRSSIGateway;
			}
		}

		/// <summary>
		/// 0 gives -40. Other values are clamped to 40..140 and return value - 180, so anything
		/// below 40 gives -140, 100 gives -80, and 140 or more gives -40.
		/// </summary>
		private int pgbSignalChange(int value)
		{
			if (value == 0) { return -40; }
			return -180 - (value > 140 ? (-140) : (value < 40 ? (-40) : (-1 * value)));
		}

		#endregion Left Panel Buttons

		#region Main Tab Buttons

		private void btnSetNewMapConfig_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Stores the map's current centre, zoom and the mode chosen in cbxMapMode, then
				// writes the client's settings file. Any failure, including no mode selected,
				// shows an error and is logged.
				systemSettings.MapSettings.MapCenterLat = myMap.Center.Latitude;
				systemSettings.MapSettings.MapCenterLon = myMap.Center.Longitude;

				systemSettings.MapSettings.MapZoom = myMap.ZoomLevel;
				systemSettings.MapSettings.MapMode = Utils.StringToMapMode(cbxMapMode.SelectedItem.ToString());

				systemSettings.Save(Utils.clientConfigFile);
				MessageBox.Show(Properties.Resources.MsgConfigSaved, Properties.Resources.CaptionInformation, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			catch (Exception ex)
			{
				MessageBox.Show(Properties.Resources.MsgConfigNotSaved, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Stop);
				AppEventSource.Log.ConfigFileError("btnSetNewMapConfig_Click: " + ex.Message);
			}
		}

		private void btnLogoff_Click(object sender, RoutedEventArgs e)
		{
			// The result is ignored. A cancelled log-off keeps the current user's permissions,
			// since only a successful login calls AuthProvider.Initialize.
			LoginForm.ShowDialog();
		}

		private void btnCancelChangePosition_Click(object sender, RoutedEventArgs e)
		{
			// A radio move in progress is cancelled first; a firmware check is stopped only when
			// no move is in progress.
			if (ChangingRadioPosition)
			{
				ChangeRadioPositionControl(false);
			}
			else
				if (CheckingCompatibleFirmware)
			{
				SendingFirmwareControl(false, true);
			}
		}

		private void btnAddUser_Click(object sender, RoutedEventArgs e)
		{
			// A new user needs matching passwords, a name of 3 to 20 characters, a password of 4
			// to 20 letters or digits, and a chosen type.
			if ((txbUserPassword1.Password == txbUserPassword2.Password)
				&& (txbUserName.Text.Length > 2) && (txbUserName.Text.Length < 21)
				&& (txbUserPassword1.Password.Length > 3) && (txbUserPassword1.Password.Length < 21)
				&& (cbxUserType.SelectedIndex > -1)
				&& (txbUserPassword1.Password.ToCharArray().All(Char.IsLetterOrDigit)))
			{
				List<UserAccount> ua = new List<UserAccount>();
				ua.AddRange(com.GlobalUsers);

				// Names are compared ignoring case and stored in lower case, which matches the
				// login, since it lowercases the typed name.
				if (ua.Count(x => x.Name.ToLower() == txbUserName.Text.ToLower()) != 0)
				{
					MessageBox.Show(Properties.Resources.ErrorAddingUserExistent, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Stop);
					return;
				}

				UserAccount usr = new UserAccount();
				usr.Name = txbUserName.Text.ToLower();
				// The type is the combo's index, which ACL.GetPermissions reads as 0 for Master
				// and 1 for Supervisor.
				usr.Type = cbxUserType.SelectedIndex;
				usr.Password = ACL.GetMd5HashPassword(cbxUserType.SelectedIndex, txbUserPassword1.Password);

				ua.Add(usr);

				// The whole list, old users plus the new one, is sent; com.GlobalUsers itself is
				// not changed here. The input boxes are cleared only on this path.
				com.BroadcastUsers(ua);

				txbUserPassword1.Password = "";
				txbUserPassword2.Password = "";
				txbUserName.Text = "";
			}
			else
			{
				MessageBox.Show(Properties.Resources.ErrorAddingUser, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Stop);
			}
		}

		private void btnRemoveUser_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				List<UserAccount> ua = new List<UserAccount>();
				ua.AddRange(com.GlobalUsers);

				// Remove fails when nothing is selected, and the throw leads to the no-selection
				// message. The same message also shows for any other exception, including one from
				// BroadcastUsers.
				if (!ua.Remove(lsbUsers.SelectedItem as UserAccount))
					throw new InvalidOperationException(Properties.Resources.ErrorRemovingUserNoUserSelected);

				com.BroadcastUsers(ua);
			}
			catch (Exception)
			{
				MessageBox.Show(Properties.Resources.ErrorRemovingUserNoUserSelected, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Stop);
			}
		}

		#endregion Main Tab Buttons
	}
}
