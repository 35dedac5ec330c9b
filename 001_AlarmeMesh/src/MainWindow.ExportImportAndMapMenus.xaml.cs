/*
 * Handles the main window's CSV export and import, adding and removing radios, and the right-click
 * menus of the radio grid and the map. Each grid export writes semicolon-separated CSV through the
 * grid model and then puts a header row, built from the visible column titles, at the top of the
 * file. The import updates or adds radios on the selected master radio. The map menu handler
 * stores nothing itself but reads lastRightClicked, where 0 means the master radio and null means
 * nothing was clicked, and the menu click handlers read it again later. The firmware-transfer and
 * position-change modes change which map menu items are enabled and show a floating prompt.
 */
using AlarmeMesh.Properties;
using AlarmeMesh.Security;
using Common;
using Common.Communication;
using Common.CommunicationEng;
using Common.Logs;
using Common.Maps;
using Common.Mesh;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Controls.Grid.Converter;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace AlarmeMesh
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region DataControl Export Commands
        //EXPORT BUTTON
        private void btnExportRadios_Click(object sender, RoutedEventArgs e)
        {
            // Any failure in the dialog, the export or the header step is logged and swallowed, so
            // this handler never shows the user an error.
            try
            {
                string fileString = dialogFileName("radios", ".csv", "(.csv)|*.csv");
                // A null file name means the dialog returned no file, so nothing is written.
                if (fileString != null)
                {
                    gdcRadios.Model.ExportToCSV(fileString, ";");
                    // This must run after ExportToCSV, because InsertHeader reads back the file
                    // just written and rewrites it with the header as its first line.
                    InsertHeader(fileString, gdcRadios);
                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.ErrorImportExport("Export Radios: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds one line from the header titles of the grid's visible columns, joined by ";", and
        /// adds it before the first line of an existing file. The file is then written again as
        /// UTF-8.
        /// </summary>
        private void InsertHeader(String file, GridDataControl grid)
        {
            String headerInsert = "";
            int i = 0;
            foreach (GridDataVisibleColumn column in (FreezableCollection<GridDataVisibleColumn>)grid.VisibleColumns)
            {
                // A separator goes before every title except the first, so the titles "ID", "Nome"
                // and "Lat" give "ID;Nome;Lat".
                if (i != 0) headerInsert += ";";
                i++;
                headerInsert += column.HeaderText;
            }
            // ToList loads the whole file into memory before it is overwritten. The lazy ReadLines
            // enumeration would otherwise still be reading the file while WriteAllLines writes to
            // it.
            var lines = File.ReadLines(file).ToList();
            lines.Insert(0, headerInsert);
            // Encoding.UTF8 with File.WriteAllLines writes a byte-order mark, whatever encoding
            // ExportToCSV used for the content.
            File.WriteAllLines(file, lines, Encoding.UTF8);
        }

        /// <summary>
        /// Exports the RSSI history grid in the same way as the radio export, with a different
        /// default file name and log text.
        /// </summary>
        private void btnExportRSSI_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileString = dialogFileName("RSSI", ".csv", "(.csv)|*.csv");
                if (fileString != null)
                {
                    gdcRSSIHistory.Model.ExportToCSV(fileString, ";");
                    InsertHeader(fileString, gdcRSSIHistory);
                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.ErrorImportExport("Export RSSI: " + ex.Message);
            }
        }
        

        /// <summary>
        /// Exports the noise history grid with the same export-then-header sequence.
        /// </summary>
        private void btnExportNoise_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileString = dialogFileName("ruido", ".csv", "(.csv)|*.csv");
                if (fileString != null)
                {
                    gdcNoiseHistory.Model.ExportToCSV(fileString, ";");
                    InsertHeader(fileString, gdcNoiseHistory);
                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.ErrorImportExport("Export Noise: " + ex.Message);
            }
        }

        /// <summary>
        /// Exports the master radio noise history grid with the same export-then-header sequence.
        /// </summary>
        private void btnExportMRNoise_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string fileString = dialogFileName("ruido master", ".csv", "(.csv)|*.csv");
                if (fileString != null)
                {
                    gdcMRNoiseHistory.Model.ExportToCSV(fileString, ";");
                    InsertHeader(fileString, gdcMRNoiseHistory);
                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.ErrorImportExport("Export MR Noise: " + ex.Message);
            }
        }

        #endregion
        #region Radios Import 

        

        /// <summary>
        /// Reads a semicolon-separated file of radio id, account, name, latitude and longitude.
        /// Each valid line updates the radio with that id on the selected master radio, or adds a
        /// new radio when none has that id.
        /// </summary>
        private void btnImportLocations_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The lock is held while the file dialog is open and through the whole parse, so
                // any other code that takes Utils._locker waits until the user closes the dialog
                // and the import ends.
                lock (Utils._locker)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.DefaultExt = ".csv";
                    openFileDialog.Filter = Properties.Resources.LabelCSVFiles + "(.csv)|*.csv";
                    if (openFileDialog.ShowDialog() == true)
                    {
                        // Lines are read with Encoding.Default, not the UTF-8 that the exports
                        // write.
                        foreach (string line in File.ReadAllLines(openFileDialog.FileName, Encoding.Default))
                        {
                            // Each line has its own try block, so a line with a bad number is
                            // logged and skipped and the following lines are still imported.
                            try
                            {
                                string[] fields = line.Split(';');
                                // At least five fields are needed: id, account, name, lat and lon.
                                // Fields after the fifth are ignored.
                                if (fields.Count() > 4)//se número de campos menor que o padrão, ignora
                                {
                                    int radioID = Utils.StrToIntDef(fields[0], 0);
                                    // Only ids from 1 to 999 are used. A line whose first field
                                    // converts to the default 0, such as a header row of text, is
                                    // skipped.
                                    if (radioID > 0 && radioID < 1000)//apenas os rdid 001 a 999 sao aceitos, os outros ignora
                                    {
                                        String Account = null;
                                        // The account must be 1 to 4 hex digits. It is upper-cased
                                        // and left-padded with zeros, so "a1" becomes "00A1".
                                        // Anything else leaves Account null.
                                        if (fields[1].Length <= 4 && fields[1].Length >= 1 && Regex.IsMatch(fields[1], @"^[0-9a-fA-F]+$"))
                                        {
                                            Account = fields[1].ToUpper().PadLeft(4, '0');
                                        }


                                        string name = ((fields[2].Length > 30) ? fields[2].Substring(0, 30) : fields[2]);//nomes de radio são truncados com 30 caracteres no máximo

                                        // Radios are matched by RadioID alone. The name, position
                                        // and account of a match are overwritten.
                                        if (selectedMasterRadio.Radios.Where(x => x.RadioID == radioID).Count() > 0) //se ja existe então atualiza os dados
                                        {
                                            Radio rdUpd = selectedMasterRadio.Radios.Where(x => x.RadioID == radioID).First();
                                            rdUpd.Name = name;
                                            // The comma is replaced before the invariant-culture
                                            // parse, so "-23,55" and "-23.55" both give -23.55. A
                                            // value that still does not parse throws, and the
                                            // per-line catch logs it.
                                            rdUpd.Lat = Convert.ToDouble(fields[3].Replace(',', '.'), CultureInfo.InvariantCulture);
                                            rdUpd.Lon = Convert.ToDouble(fields[4].Replace(',', '.'), CultureInfo.InvariantCulture);
                                            // The stored account is replaced even when this line's
                                            // account was invalid and Account is null.
                                            rdUpd.Account = Account;
                                        }
                                        else //senão cria novo registro
                                        {
                                            // The uint cast cannot overflow, because radioID was
                                            // already limited to 1..999.
                                            selectedMasterRadio.AddRadio((uint)radioID, name, Convert.ToDouble(fields[3].Replace(',', '.'), CultureInfo.InvariantCulture), Convert.ToDouble(fields[4].Replace(',', '.'), CultureInfo.InvariantCulture), Account);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                AppEventSource.Log.ErrorImportExport("Import: " + ex.Message);
                            }
                        }
                    }
                }
                // The list refresh and map update run after the lock is released. They also run
                // when the dialog was cancelled.
                lsbRadios.Items.Refresh();
                UpdateMapAndDisplay(-100);
            }
            catch (Exception ex)
            {
                AppEventSource.Log.ErrorImportExport("Import2: " + ex.Message);
                // After logging, the exception is thrown again, unlike in the export handlers.
                throw;
            }
        }
        #endregion

        #region Widgets

        /// <summary>
        /// Treats the search box text as a radio id. Text that does not convert gives -1, and only
        /// ids from 1 to 999, the same range as the import, are broadcast.
        /// </summary>
        private void btnAddRadio_Click(object sender, RoutedEventArgs e)
        {
            int radioID = Utils.StrToIntDef(txbRadiosSearch.Text, -1);

            if (radioID > 0 && radioID < 1000)
            {
                com.BroadcastRadioAdded(radioID);
            }
        }

        private void btnRemoveRadio_Click(object sender, RoutedEventArgs e)
        {
            // With no selected radio the id becomes 0, and the removal dialog is never shown.
            int radioID = (int)(selectedRadio?.RadioID ?? 0);
            if (radioID > 0)
            {
                RemoveRadioForm rmrd = new RemoveRadioForm();
                rmrd.ShowDialog();
                // When the user cancels the password dialog, nothing is broadcast.
                if (rmrd.cancel) return;
                String password = rmrd.password;
                // The literal text "NULL" is sent when the selected radio has no account.
                com.BroadcastRadioRemoved(radioID, selectedRadio?.Account ?? "NULL", password);
            }
        }

        #endregion

        #region ContextMenu and Map Operations
        /// <summary>
        /// Map image of the last right-clicked radio. ChangeRadioPositionControl resizes and shades
        /// it, so it must be set before a position change starts.
        /// </summary>
        public Image lastRightClickedImage
        {
            get
            {
                return _lastRightClickedImage;
            }
            set
            {
                _lastRightClickedImage = value;
            }
        }
        /// <summary>
        /// Int that stores radioID when mouse right-click happens.
        /// </summary>
        public int? lastRightClicked
        {
            get
            {
                return _lastRightClicked;
            }
            set
            {
                _lastRightClicked = value;
            }
        }

        /// <summary>
        /// Reading this property returns the stored value and clears it, so each hover value can be
        /// read only once and a second read returns null.
        /// </summary>
        public int? lastHoverObject
        {
            get
            {
                int? lastHoverTemp = _lastHover;
                _lastHover = null;
                return lastHoverTemp;
            }    
            set
            {
                _lastHover = value;
            }
        }

        /// <summary>
        /// Prepares the radio grid's context menu. Without a selected Radio the event is marked
        /// handled and every item is disabled. Otherwise every item is enabled, except that the
        /// position change needs supervisor access.
        /// </summary>
        private void gdcRadios_ShallContextMenuOpen(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // Setting e.Handled to true stops the menu from opening when the sender is not the
                // grid or the selection is not a Radio.
                if (!(sender is GridDataControl) || !((sender as GridDataControl).SelectedItem is Radio))
                {
                    e.Handled = true;
                    ContextMenu cmFather = (sender as FrameworkElement).ContextMenu;
                    if (cmFather == null) return;

                    foreach (Control c in cmFather.Items)
                    {
                        c.IsEnabled = false;
                    }
                    // This clears the map menu's radio label, ctxRadioID, not the grid menu's
                    // ctxRdLstRadioID.
                    ctxRadioID.Header = "";
                }
                else
                {
                    ContextMenu cmFather = (sender as FrameworkElement).ContextMenu;
                    if (cmFather == null) return;
                    // The label item is disabled so it only shows text and cannot be clicked.
                    ctxRdLstRadioID.IsEnabled = false;
                    ///Datagrid menu radio selection
                    Radio rd = (sender as GridDataControl).SelectedItem as Radio;
                    string name = rd.Name;
                    string account = rd.Account;
                    ctxRdLstRadioID.Header = lastRightClicked + " - " + ((name == "") ? account : name);
                    foreach (Control c in cmFather.Items)
                    {
                        c.IsEnabled = true;

                        // The item is found by comparing its header with the resource string, so
                        // changing either text stops the supervisor check from applying to it.
                        if (c is MenuItem && (c as MenuItem).Header.ToString() == Properties.Resources.MapContextMenuChangePosition)
                        {
                            c.IsEnabled = AuthProvider.Instance.CheckAccess(ACL.CAN_SUPERVISOR);
                        }
                    }
                    // This overwrites the header set above, so the menu shows the radio name and
                    // its master radio name.
                    ctxRdLstRadioID.Header = rd.Name + " - " + rd.MasterRd.Name;
                }
            }
            catch(Exception ex)
            {
                AppEventSource.Log.ErrorInMapOrData("gdcRadios_ShallContextMenuOpen" + ex.Message + ex.InnerException?.Message);
            }
        }

        /// <summary>
        /// Prepares the map context menu from lastRightClicked. A nonzero value means a mesh radio,
        /// with separate handling when a firmware target is being chosen. A value of 0 means the
        /// master radio, which allows only a few items.
        /// </summary>
        private void myMap_ShallContextMenuOpen(object sender, ContextMenuEventArgs e)
        {
            try
            {
                // The menu is suppressed while an RSSI or trace route is shown, when the click was
                // not on an image, and when the clicked image is drawn at the translucent opacity.
                if (showingRSSIRoute || showingTraceRoute || !(e.OriginalSource is Image)
                    || (e.OriginalSource is Image && (e.OriginalSource as Image).Opacity == Definitions.OpacityTranslucent))
                {
                    e.Handled = true;
                    ContextMenu cmFather = (sender as FrameworkElement).ContextMenu;
                    if (cmFather == null) return;

                    foreach (Control c in cmFather.Items)
                    {
                        c.IsEnabled = false;
                    }
                    ctxRadioID.Header = "";
                }
                else
                {
                    ContextMenu cmFather = (sender as FrameworkElement).ContextMenu;
                    if (cmFather == null) return;                    
                    ctxRadioID.IsEnabled = false;
                    ///map menu if radio id is not 0
                    if (lastRightClicked != null && lastRightClicked != 0)
                    {
                        // First throws when no radio has that id. The catch at the end of this
                        // method logs the exception and the menu stays as it was.
                        Radio rd = selectedMasterRadio.Radios.Where(x => x.RadioID == (ulong)lastRightClicked).First();
                        string name = rd.Name;
                        string account = rd.Account;
                        ctxRadioID.Header = lastRightClicked + " - " + ((name == "") ? account : name);
                        // In firmware-selection mode the headers depend on whether the clicked
                        // image's Tag, which holds a radio id, matches the radio already chosen as
                        // sender or receiver.
                        if (CheckingCompatibleFirmware)
                        {
                            if (RadioSendingFirmware != null)
                            {
                                if (RadioSendingFirmware.RadioID != Convert.ToInt32((e.OriginalSource as Image).Tag))
                                {
                                    ctxFirmwareUpdate.Header = Properties.Resources.MapContextMenuFirmwareReceive;
                                }
                                else
                                {
                                    ctxFirmwareUpdate.Header = Properties.Resources.MapContextMenuFirmware;
                                }
                            }
                            if (RadioReceivingFirmware != null)
                            {
                                if (RadioReceivingFirmware.RadioID != Convert.ToInt32((e.OriginalSource as Image).Tag))
                                {
                                    ctxFirmwareUpdateInv.Header = Properties.Resources.MapContextMenuFirmwareSend;
                                }
                                else
                                {
                                    ctxFirmwareUpdateInv.Header = Properties.Resources.MapContextMenuFirmwareInv;
                                }
                            }

                            // All items are disabled. Only the item whose header matches the
                            // prompt shown by SendingFirmwareControl is enabled again. For
                            // example, the prompt to choose a radio to send firmware enables only
                            // the "receive" item.
                            foreach (Control c in cmFather.Items)
                            {
                                c.IsEnabled = false;
                                if (c is MenuItem && (c as MenuItem).Header.ToString() == Properties.Resources.MapContextMenuFirmwareReceive && lblFloatingWindowAlert.Content.ToString() == Properties.Resources.MessageChooseRadioToSendFirmware)
                                {
                                    c.IsEnabled = true;
                                }
                                else if (c is MenuItem && (c as MenuItem).Header.ToString() == Properties.Resources.MapContextMenuFirmwareSend && lblFloatingWindowAlert.Content.ToString() == Properties.Resources.MessageChooseRadioToReceiveFirmware)
                                {
                                    c.IsEnabled = true;
                                }
                            }
                            // The method returns early so the normal enabling below does not undo
                            // the firmware-selection state.
                            return;
                        }

                        lock (Utils._locker)
                        {
                            // This counts whether the clicked radio is sending or receiving
                            // firmware. If it is, the two firmware items become cancel and check
                            // instead of start.
                            int n = selectedMasterRadio.Radios.Where(x => x.firmwareUpdateStatus == FirmwareUpdateStatus.Sending || x.firmwareUpdateStatus == FirmwareUpdateStatus.Receiving).Where(x => x.RadioID == (ulong)lastRightClicked).Count();
                            if (n > 0)
                            {
                                ctxFirmwareUpdate.Header = Properties.Resources.MapContextMenuFirmwareCancel;
                                ctxFirmwareUpdateInv.Header = Properties.Resources.MapContextMenuFirmwareCheck;
                            }
                            else
                            {
                                ctxFirmwareUpdate.Header = Properties.Resources.MapContextMenuFirmware;
                                ctxFirmwareUpdateInv.Header = Properties.Resources.MapContextMenuFirmwareInv;
                            }
                        }
                        // For an ordinary radio every item is enabled, and the position change
                        // again needs supervisor access.
                        foreach (Control c in cmFather.Items)
                        {
                            c.IsEnabled = true;

                            if (c is MenuItem && (c as MenuItem).Header.ToString() == Properties.Resources.MapContextMenuChangePosition)
                            {
                                c.IsEnabled = AuthProvider.Instance.CheckAccess(ACL.CAN_SUPERVISOR);
                            }
                        }
                    }
                    else if (lastRightClicked != null && lastRightClicked == 0)
                    {
                        foreach (Control c in cmFather.Items)
                        {
                            c.IsEnabled = false;
                            // The master radio allows only Info, noise update and position change,
                            // and these are enabled only when firmware selection is not running.
                            if (!CheckingCompatibleFirmware)
                            {
                                if (c is MenuItem)
                                {
                                    if ((c as MenuItem).Header.ToString() == Properties.Resources.MapContextMenuInfo ||
                                        (c as MenuItem).Header.ToString() == Properties.Resources.MapContextMenuUpdateNoise ||
                                        (c as MenuItem).Header.ToString() == Properties.Resources.MapContextMenuChangePosition)
                                    {
                                        c.IsEnabled = true;
                                    }
                                }
                                // The supervisor check runs after the enable above, so it has the
                                // final say on the position change item.
                                if (c is MenuItem && (c as MenuItem).Header.ToString() == Properties.Resources.MapContextMenuChangePosition)
                                {
                                    c.IsEnabled = AuthProvider.Instance.CheckAccess(ACL.CAN_SUPERVISOR);
                                }
                            }
                        }

                        // The label for the master radio shows 0 followed by the master radio
                        // name.
                        ctxRadioID.Header = lastRightClicked + " - " + selectedMasterRadio.Name;
                    }
                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.ErrorInMapOrData("myMap_ShallContextMenuOpen" + ex.Message + ex.InnerException?.Message);
            }
        }

        #region Datagrid Operation
        /// <summary>
        /// Selects the grid's radio in the side list and then uses the location button handler to
        /// show it on the map.
        /// </summary>
        private void RdLstContextMenuGoToMap_Click(object sender, RoutedEventArgs e)
        {
            if (gdcRadios.SelectedItem is Radio)
            {
                lsbRadios.SelectedItem = gdcRadios.SelectedItem as Radio;
                btnRadioLocation_Click(null, null);
            }
        }

        private void RdLstContextMenuTraceRoute_Click(object sender, RoutedEventArgs e)
        {
            if (gdcRadios.SelectedItem is Radio)
            {
                // pendingTraceRoute is set before the request is sent.
                pendingTraceRoute = true;
                sendCommand((gdcRadios.SelectedItem as Radio).RadioID, LorrevioProtocol.TraceRoute);
            }
        }
        private void ContextMenuTraceRoute_Click(object sender, RoutedEventArgs e)
        {
            if (lastRightClicked != null && lastRightClicked != 0)
            {
                int clicked = lastRightClicked ?? 0;
                pendingTraceRoute = true;
                sendCommand((uint)clicked, LorrevioProtocol.TraceRoute);
            }
        }
        /// <summary>
        /// Shows the stored route of the clicked radio when it has one. With an empty route it asks
        /// the radio for a new trace route instead.
        /// </summary>
        private void ContextMenuLastTraceRoute_Click(object sender, RoutedEventArgs e)
        {
            if (lastRightClicked != null && lastRightClicked != 0)
            {
                int clicked = lastRightClicked ?? 0;
                Radio radioRoute = selectedMasterRadio.Radios.Where(x => x.RadioID == (ulong)clicked).First();
                if (radioRoute.Route.Count > 0)
                {
                    ShowTraceRoute(true, radioRoute, myMap);
                }
                else
                {
                    ContextMenuTraceRoute_Click(sender, e);
                }
            }
        }

        private void RdLstContextMenuRssi_Click(object sender, RoutedEventArgs e)
        {
            if (gdcRadios.SelectedItem is Radio)
            {
                sendCommand((gdcRadios.SelectedItem as Radio).RadioID, LorrevioProtocol.RSSI);
            }
        }
        private void ContextMenuRssi_Click(object sender, RoutedEventArgs e)
        {
            if (lastRightClicked != null && lastRightClicked != 0)
            {
                int clicked = lastRightClicked ?? 0;
                rbtShowRSSI.IsChecked = true;
                pendingRSSIRoute = true;
                sendCommand((uint)clicked, LorrevioProtocol.RSSI);
            }
        }
        /// <summary>
        /// Shows the stored RSSI route when the radio has RSSI entries. Otherwise it sends a new
        /// RSSI request through ContextMenuRssi_Click.
        /// </summary>
        private void ContextMenuLastRssi_Click(object sender, RoutedEventArgs e)
        {
            if (lastRightClicked != null && lastRightClicked != 0)
            {
                int clicked = lastRightClicked ?? 0;
                Radio radioRoute = selectedMasterRadio.Radios.Where(x => x.RadioID == (ulong)clicked).First();
                if (radioRoute.RSSI.Count > 0)
                {
                    ShowRSSIRoute(true, radioRoute, myMap);
                }
                else
                {
                    ContextMenuRssi_Click(sender, e);
                }
            }
        }

        private void RdLstContextMenuNoise_Click(object sender, RoutedEventArgs e)
        {
            if (gdcRadios.SelectedItem is Radio)
            {
                sendCommand((gdcRadios.SelectedItem as Radio).RadioID, LorrevioProtocol.Noise);
            }
        }

        private void RdLstContextMenuRemoteRead_Click(object sender, RoutedEventArgs e)
        {
            if (gdcRadios.SelectedItem is Radio)
            {
                sendCommand((gdcRadios.SelectedItem as Radio).RadioID, LorrevioProtocol.RemoteRead);
            }
        }

        /// <summary>
        /// Noise is requested from a mesh radio by id, but when lastRightClicked is 0 the id-less
        /// sendCommand overload is used for the master radio.
        /// </summary>
        private void ContextMenuNoise_Click(object sender, RoutedEventArgs e)
        {
            if (lastRightClicked != null)
            {
                int clicked = lastRightClicked ?? 0;
                rbtShowRSSI.IsChecked = true;
                if (lastRightClicked != 0)
                {
                    sendCommand((uint)clicked, LorrevioProtocol.Noise);
                }
                else
                {
                    sendCommand(LorrevioProtocol.Noise, true);
                }
            }
        }

        private void ContextMenuInfo_Click(object sender, RoutedEventArgs e)
        {
            if (lastRightClicked != null && lastRightClicked != 0)
            {
                int clicked = lastRightClicked ?? 0;
                tabControl.SelectedValue = tabMeshNet;
                tabControlMesh.SelectedValue = tabMeshDetails;
                // The search is cleared and its handler is called directly so the list holds every
                // radio again before the clicked one is selected in it. First throws if no radio
                // in the list has that id.
                txbRadiosSearch.Text = "";
                txbRadiosSearch_TextChanged(this, null);
                lsbRadios.SelectedItem = (lsbRadios.Items.Cast<Radio>().Where(x => x.RadioID == (ulong)clicked).First());
            }
            else if (lastRightClicked != null && lastRightClicked == 0)
            {
                tabControl.SelectedValue = tabRadioMaster;
            }
        }
        private void RdLstContextMenuInfo_Click(object sender, RoutedEventArgs e)
        {
            if (gdcRadios.SelectedItem is Radio)
            {
                uint clicked = (gdcRadios.SelectedItem as Radio).RadioID;
                tabControl.SelectedValue = tabMeshNet;
                tabControlMesh.SelectedValue = tabMeshDetails;
                txbRadiosSearch.Text = "";
                txbRadiosSearch_TextChanged(this, null);
                lsbRadios.SelectedItem = (lsbRadios.Items.Cast<Radio>().Where(x => x.RadioID == clicked).First());
            }
        }

        /// <summary>
        /// Null is mapped to -1 to mean that nothing was clicked. The value 0 selects the master
        /// radio as the radio being moved.
        /// </summary>
        private void ContextMenuPosition_Click(object sender, RoutedEventArgs e)
        {
            int clicked = lastRightClicked ?? -1;
            if (clicked == -1) return;
            // ChangeRadioPositionControl uses lastRightClickedImage, so that image must be set by
            // the map click before this menu item runs.
            ChangeRadioPositionControl(true);
            if (clicked == 0)
            {
                RadioChangingPosition = selectedMasterRadio;
            }
            else
            {
                RadioChangingPosition = selectedMasterRadio.Radios.Where(x => x.RadioID == (ulong)clicked).First();
            }
        }
        #endregion

        /// <summary>
        /// Starts or ends firmware-target selection. The prompt text set here is the value
        /// myMap_ShallContextMenuOpen compares against to decide which firmware item to enable.
        /// </summary>
        private void SendingFirmwareControl(bool isSending, bool sendingTo = true)
        {
            if (isSending) {
                CheckingCompatibleFirmware = true;
                if (sendingTo)
                {
                    lblFloatingWindowAlert.Content = Properties.Resources.MessageChooseRadioToSendFirmware;

                }
                else
                {
                    lblFloatingWindowAlert.Content = Properties.Resources.MessageChooseRadioToReceiveFirmware;
                }
                fltWndMessageChangeRadioPosition.Visibility = Visibility.Visible;
                // Map options are disabled while a target is being chosen, and enabled again when
                // the mode ends.
                gbxMapOptions.IsEnabled = false;
            }
            else
            {
                CheckingCompatibleFirmware = false;
                // Ending the mode clears the right-click state and the map's effects and
                // polylines, so the next menu opens without a stale selection.
                lastRightClicked = null;
                lastRightClickedImage = null;
                mc.cleanupEffectsAndPolys(myMap);
                fltWndMessageChangeRadioPosition.Visibility = Visibility.Hidden;
                gbxMapOptions.IsEnabled = true;
            }
        }

        /// <summary>
        /// Turns position-change mode on or off. On and off must be called in pairs for the same
        /// image, because each call adds or removes 30 units of width and unpaired calls leave the
        /// width changed.
        /// </summary>
        private void ChangeRadioPositionControl(bool isChanging)
        {
            if (isChanging)
            {
                // The shadow lifts the pin: it falls at a 315-degree direction, 25 units deep,
                // with a blur of 5 and an opacity of 0.8.
                DropShadowEffect dpe= new DropShadowEffect();
                dpe.Direction = 315;
                dpe.Color = Brushes.DarkGray.Color;
                dpe.Opacity = 0.8;
                dpe.ShadowDepth = 25;
                dpe.BlurRadius = 5;
                lastRightClickedImage.Width += 30;
                lastRightClickedImage.Effect = dpe;
                myMap.Cursor = Cursors.Hand;
                ChangingRadioPosition = true;
                lblFloatingWindowAlert.Content = Properties.Resources.MessageUseRightButtonToDropPin;
                fltWndMessageChangeRadioPosition.Visibility = Visibility.Visible;
            }
            else
            {
                // This reverses the 30-unit widening and removes the shadow added when the mode
                // started.
                lastRightClickedImage.Width -= 30;
                lastRightClickedImage.Effect = null;
                myMap.Cursor = Cursors.Arrow;
                ChangingRadioPosition = false;
                fltWndMessageChangeRadioPosition.Visibility = Visibility.Hidden;
            }
        }

        #endregion
    }
}
