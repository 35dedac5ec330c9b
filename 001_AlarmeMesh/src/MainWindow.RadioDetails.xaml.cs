/*
 * Fills the main window's detail area from one radio. updateRadioInfo binds the selected radio to
 * the detail tabs and loads its PGM and client-code tables, relay controls, and signal and noise
 * labels. It also enables only the tab of the radio's panel type, shows each panel's last answer,
 * and then calls updateQualidadeLink, which reads those labels back. The Intelbras and Paradox
 * views redraw icon grids from an AlarmCentral: partition and zone states map to SVG files in the
 * Icons folder beside the executable, and PGM icons are recoloured in place. Radio data is read
 * under Utils._locker, the same lock the radio list and grid refreshes take.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Common;
using Common.Logs;
using Common.Mesh;

namespace AlarmeMesh
{
    /// <summary>
    /// The selected radio's details, and the Intelbras and Paradox panel views.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>The version check: the Login window starts it after a login to a server.</summary>
        private DispatcherTimer verifyVersionTimer
        {
            // Reads the timer from LoginForm each time it is used; the window keeps no copy of its
            // own.
            get { return LoginForm.verifyVersionTimer; }
        }

        /// <summary>The events tab, refreshed at once.</summary>
        void UpdateGdcEvents()
        {
            // -1 makes UpdateGdcEvents(int) skip its five-second throttle, so the grid refreshes
            // at once if the events tab is showing.
            UpdateGdcEvents(-1);
        }

        /// <summary>
        /// Shows what changed in a radio. The selected radio fills the detail tabs (their data
        /// context), the PGM and client-code tables, the relays, RSSI, noise and link quality, and
        /// enables the tab of its alarm panel with the panel's last answer; the gateway of the
        /// selected radio gives its noise to the link quality. null clears the details.
        /// </summary>
        void updateRadioInfo(Radio radio)
        {
            try
            {
                // A different, non-null radio is never shown here, and the early return keeps the
                // details on the selected radio. Its noise is used only when it is the selected
                // radio's gateway, meaning its ID equals the gateway ID in lblQualiGWID. Example:
                // the selected radio routes through gateway 3, and an update of radio 3 with
                // NoiseAvg -104 sets the gateway noise label to 104 and recomputes the link
                // quality.
                if (radio != null && radio != selectedRadio)
                {
                    if (selectedRadio != null && lblQualiGWID.Content != null && lblQualiGWID.Content.ToString() == radio.RadioID.ToString())
                    {
                        lblQualiRuidoGW.Content = Math.Abs(radio.NoiseAvg).ToString();
                        updateQualidadeLink();
                    }
                    return;
                }

                // Setting null first makes each binding re-evaluate even when radio is the same
                // object as before, because assigning an equal DataContext raises no change.
                foreach (FrameworkElement view in new FrameworkElement[] { tabMeshDetails, tabDiagnostic, tabHistory, tabPGM, tabPartition })
                {
                    view.DataContext = null;
                    view.DataContext = radio;
                }

                // Radio.Communication, as in Definitions.AlarmCommunication: 2 Lorrevio, 3 Paradox, 4 JFL, 5 Compatec, 6 Intelbras.
                int panel = radio == null ? 0 : radio.Communication;
                // At most one panel tab is enabled, chosen by Communication; for null the value is
                // 0, so all five are disabled, as they are for any other value.
                tabLorrevio.IsEnabled = panel == 2;
                tabParadox.IsEnabled = panel == 3;
                tabJFL.IsEnabled = panel == 4;
                tabCompatec.IsEnabled = panel == 5;
                tabIntelbras.IsEnabled = panel == 6;
                // With null the tabs are unbound and disabled, but the tables, labels and link
                // quality keep their previous content.
                if (radio == null)
                    return;

                // The radio's collections are read and its centrals created under the lock the
                // radio list and grid refreshes also take.
                lock (Utils._locker)
                {
                    // The panel's commands and views need its central before its first answer.
                    if (panel == 2 && radio.LorrevioCentral == null) radio.LorrevioCentral = new AlarmCentral();
                    if (panel == 3 && radio.ParadoxCentral == null) radio.ParadoxCentral = new AlarmCentral();
                    if (panel == 4 && radio.JFLCentral == null) radio.JFLCentral = new AlarmCentral();
                    if (panel == 5 && radio.CompatecCentral == null) radio.CompatecCentral = new AlarmCentral();
                    if (panel == 6 && radio.IntelbrasCentral == null) radio.IntelbrasCentral = new AlarmCentral();

                    // Each ItemsSource goes to null before the new list so the grids rebuild their
                    // rows even when the lists are the same objects; a radio without PGM leaves
                    // both grids empty.
                    dtgPGMInputs.ItemsSource = null;
                    dtgPGMRelays.ItemsSource = null;
                    dtgPGMInputs.ItemsSource = radio.PGM?.Inputs;
                    dtgPGMRelays.ItemsSource = radio.PGM?.Relays;
                    ToggleSwitch.HorizontalToggleSwitch[] relaySwitches = { swtRelay0, swtRelay1, swtRelay2 };
                    ComboBox[] relayTypes = { cbxRelayType0, cbxRelayType1, cbxRelayType2 };
                    // Fills at most three relay controls, or fewer when the PGM has fewer relays;
                    // controls past the last relay keep their old state. The relay time becomes
                    // the combo box index capped at 32, so a time of 45 selects item 32.
                    for (int i = 0; i < 3 && radio.PGM != null && i < radio.PGM.Relays.Count; i++)
                    {
                        relaySwitches[i].IsChecked = radio.PGM.Relays[i].releNA;
                        relayTypes[i].SelectedIndex = (int)Math.Min(radio.PGM.Relays[i].time, 32);
                    }

                    dtgClientCodePartitions.ItemsSource = null;
                    dtgClientCodeEvent.ItemsSource = null;
                    dtgClientCodePartitions.ItemsSource = radio.ClientCodePartitions;
                    dtgClientCodeEvent.ItemsSource = radio.ClientEventCodes;

                    // The RSSI labels change only when the radio has RSSI samples; otherwise they
                    // keep their earlier values. Values are shown with a leading minus, so an
                    // RSSIGo of 85 reads -85 dBm. lblQualiGWID, lblQualiSinalGW and
                    // lblQualiSinalRadio are the inputs that updateQualidadeLink parses.
                    if (radio.RSSI != null && radio.RSSI.Count > 0)
                    {
                        lblRSSIGo.Content = Properties.Resources.LabelRSSIGateway + " (" + radio.GatewayID + ")";
                        lblRSSIBack.Content = Properties.Resources.LabelRSSIRadio;
                        lblRSSIGoNumber.Content = "-" + radio.RSSIGo + " dBm";
                        lblRSSIBackNumber.Content = "-" + radio.RSSIBack + " dBm";
                        lblQualiGWID.Content = radio.GatewayID.ToString();
                        lblQualiSinalGW.Content = "-" + radio.RSSIBack;
                        lblQualiSinalRadio.Content = "-" + radio.RSSIGo;
                        // Gateway 0 takes its noise from the master radio. Any other gateway is
                        // looked up among the master's radios, and if it is missing or has no
                        // noise samples the gateway noise label keeps its old text.
                        if (radio.GatewayID == 0 && selectedMasterRadio != null)
                            lblQualiRuidoGW.Content = Math.Abs(selectedMasterRadio.NoiseAvg).ToString();
                        else
                        {
                            Radio gateway = selectedMasterRadio?.Radios.FirstOrDefault(x => x.RadioID == radio.GatewayID);
                            if (gateway != null && gateway.Noise.Count > 0)
                                lblQualiRuidoGW.Content = Math.Abs(gateway.NoiseAvg).ToString();
                        }
                    }
                    lblQualiRadioID.Content = radio.RadioID.ToString();
                    // The noise labels are set only when there are samples; the quality label
                    // takes the absolute value, so an average of -110 becomes 110.
                    if (radio.Noise != null && radio.Noise.Count > 0)
                    {
                        lblNoiseMaxNumber.Content = radio.NoiseMax + " dBm";
                        lblNoiseAvgNumber.Content = radio.NoiseAvg + " dBm";
                        lblQualiRuidoRadio.Content = Math.Abs(radio.NoiseAvg).ToString();
                    }

                    // Each panel whose central exists and has an answer writes it into its own
                    // tab. Compatec has no time box, and its CompatecHwFwInfo text is shown only
                    // when it is non-empty.
                    showPanelAnswer(radio.LorrevioCentral, txbLorrevioStatus, txbLorrevioStatusTime);
                    showPanelAnswer(radio.ParadoxCentral, txbParadoxStatus, txbParadoxStatusTime);
                    showPanelAnswer(radio.JFLCentral, txbJFLStatus, txbJFLStatusTime);
                    showPanelAnswer(radio.CompatecCentral, txbCompatecStatus, null);
                    if (radio.CompatecCentral != null && !string.IsNullOrEmpty(radio.CompatecCentral.CompatecHwFwInfo))
                        txbCompatecFwHw.Text = radio.CompatecCentral.CompatecHwFwInfo;
                }
                // Runs after the lock is released and reads the labels filled above, so it has to
                // come after them.
                updateQualidadeLink();
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the details stay as far as they were filled.
                AppEventSource.Log.VisualComponentError("updateRadioInfo " + ex.Message);
            }
        }

        /// <summary>The last answer of an alarm panel (Codec's LastMessage), when there is one.</summary>
        private void showPanelAnswer(AlarmCentral central, TextBox status, TextBox time)
        {
            // With no central or an empty LastMessage nothing changes, so the text boxes keep what
            // they showed before.
            if (central == null || string.IsNullOrEmpty(central.LastMessage))
                return;
            status.Text = central.LastMessage;
            // The time is written only when a box is given and a receive time exists, as day/month
            // and time of day, e.g. 05/03 14:07:09.
            if (time != null && central.LastMessageReceived.HasValue)
                time.Text = central.LastMessageReceived.Value.ToString("dd/MM HH:mm:ss", cultureDateLorrevioCWR);
        }

        #region Intelbras and Paradox views

        private void updateIntelbras()
        {
            // Redraws only while the Intelbras tab is selected and the radio has an Intelbras
            // central; otherwise the grids keep their last icons.
            if (tabControlMesh.SelectedItem == tabIntelbras && selectedRadio != null && selectedRadio.IntelbrasCentral != null)
            {
                updatePGMIcons(grdPGMs, selectedRadio.IntelbrasCentral);
                updatePartitionIcons(grdPartitions, selectedRadio.IntelbrasCentral);
                updateZoneIcons(grdZones, selectedRadio.IntelbrasCentral);
            }
        }

        private void updateParadox()
        {
            // Nothing is drawn while another tab is selected.
            if (tabControlMesh.SelectedItem == tabParadox)
            {
                updateParadoxPGMs();
                updateParadoxPartitions();
                updateParadoxZones();
            }
        }

        private void updateParadoxPartitions()
        {
            if (selectedRadio != null && selectedRadio.ParadoxCentral != null)
                updatePartitionIcons(grdParadoxPartitions, selectedRadio.ParadoxCentral);
        }

        /// <summary>Partition icons for the states Codec gives (On, Off, stay, sleep, exit time, triggered).</summary>
        private void updatePartitionIcons(Grid grid, AlarmCentral central)
        {
            // If no partition has been read yet, every icon shows the not-read icon and hint,
            // whatever each entry holds. Example: all entries NotReaded give Partition0.svg with
            // HintNotReaded on every icon; once one entry is On, each icon follows its own entry.
            bool read = central.Partitions.Exists(x => x.Status != PartitionStatus.NotReaded);
            updateIcons(grid, i =>
            {
                // Several states share an icon: stay and sleep use one icon, and every triggered
                // state, armed or not, uses the triggered icon.
                switch (read ? central.Partitions[i].Status : PartitionStatus.NotReaded)
                {
                    case PartitionStatus.On: return "Partition1.svg";
                    case PartitionStatus.OnStay:
                    case PartitionStatus.OnSleep: return "Partition2.svg";
                    case PartitionStatus.OnWaitExit: return "Partition4.svg";
                    case PartitionStatus.OnTriggered:
                    case PartitionStatus.OffTriggered:
                    case PartitionStatus.OnStayTriggered:
                    case PartitionStatus.OnSleepTriggered:
                    case PartitionStatus.OnWaitExitTriggered: return "Partition7.svg";
                    default: return "Partition0.svg";
                }
            }, i => read ? central.Partitions[i].HintStatus : Properties.Resources.HintNotReaded);
        }

        /// <summary>Zone icons for the states Codec gives; Triggered (Intelbras) is an open, triggered zone.</summary>
        private void updateZoneIcons(Grid grid, AlarmCentral central)
        {
            // The rule is the same as for partitions: if no zone has been read, every zone shows
            // ZoneNotRead.svg with the not-read hint.
            bool read = central.Zones.Exists(x => x.Status != ZoneStatus.NotReaded);
            updateIcons(grid, i =>
            {
                switch (read ? central.Zones[i].Status : ZoneStatus.NotReaded)
                {
                    case ZoneStatus.Opened: return "ZoneOpened.svg";
                    case ZoneStatus.Triggered:
                    case ZoneStatus.OpenedTriggered: return "ZoneOpenedTriggered.svg";
                    case ZoneStatus.OpenedBypassed: return "ZoneOpenedBypassed.svg";
                    case ZoneStatus.OpenedTriggByp: return "ZoneOpenedTriggByp.svg";
                    case ZoneStatus.Closed: return "ZoneClosed.svg";
                    case ZoneStatus.ClosedTriggered: return "ZoneClosedTriggered.svg";
                    case ZoneStatus.ClosedBypassed: return "ZoneClosedBypassed.svg";
                    case ZoneStatus.ClosedTriggByp: return "ZoneClosedTriggByp.svg";
                    default: return "ZoneNotRead.svg";
                }
            }, i => read ? central.Zones[i].HintStatus : Properties.Resources.HintNotReaded);
        }

        /// <summary>Each icon of a panel grid (an Image whose Tag is its 0-based index) gets the icon file and hint of its state.</summary>
        private void updateIcons(Grid grid, Func<int, string> iconFile, Func<int, string> hint)
        {
            // Icons are read from an Icons folder next to the running executable, not from
            // application resources.
            string iconsPath = Path.Combine(Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "Icons");
            // The parsed SVGs are cached for this call only, so an icon used by several images is
            // read from disk once and those images share one DrawingImage.
            Dictionary<string, DrawingImage> icons = new Dictionary<string, DrawingImage>();
            foreach (var item in grid.Children)
            {
                // Children that are not Image are skipped; the Image's Tag gives the index passed
                // to both callbacks.
                if (item is Image)
                {
                    string file = "";
                    try
                    {
                        int index = Convert.ToInt32((item as Image).Tag);
                        file = iconFile(index);
                        if (!icons.ContainsKey(file))
                        {
                            using (var stream = new FileStream(Path.Combine(iconsPath, file), FileMode.Open, FileAccess.Read))
                                icons[file] = Svg2Xaml.SvgReader.Load(stream);
                        }
                        (item as Image).Source = icons[file];
                        (item as Image).ToolTip = hint(index);
                    }
                    catch (Exception ex)
                    {
                        // A bad Tag, an index beyond the list, or a missing or unreadable file is
                        // logged with the file name and leaves that image as it was; the other
                        // images still update.
                        AppEventSource.Log.ErrorLoadingImage("Error loading images " + file + " " + ex.Message);
                    }
                }
            }
        }

        /// <summary>PGM icons are recoloured: the PGM's colour, gray when not read.</summary>
        private void updatePGMIcons(Grid grid, AlarmCentral central)
        {
            // As with the other grids, if no PGM has been read, every icon turns gray with the
            // not-read hint.
            bool read = central.PGMs.Exists(x => x.Status != PGMStatus.NotRead);
            foreach (var item in grid.Children)
            {
                if (item is Image)
                {
                    try
                    {
                        // The brush is set on the first geometry inside the image's nested drawing
                        // groups, so the icon must keep that structure. Any other shape, or an
                        // index past the PGM list, throws and is logged for that image only.
                        PGM pgm = central.PGMs[Convert.ToInt32((item as Image).Tag)];
                        (item as Image).ToolTip = read ? pgm.HintStatus : Properties.Resources.HintNotReaded;
                        (((((item as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush = read ? pgm.ColorStatus : Brushes.Gray;
                    }
                    catch (Exception ex)
                    {
                        AppEventSource.Log.VisualComponentError(ex.Message);
                    }
                }
            }
        }

        #endregion
    }
}
