/*
 * Turns data events into screen updates. HandleDataEvent takes a RadioIDEvent and, by radio ID,
 * runs updates on the UI thread: the automation view, the repeated-radio lists, the events grid,
 * the radio list, one radio's screen, and then the map. ID 0 updates the master radio, and other
 * non-negative IDs update one radio's details, any pending RSSI or trace route, and its panel tab;
 * negative IDs refresh lists and grids. updateQualidadeLink rates the go and back legs of the
 * selected radio's link from the labels that updateRadioInfo fills. The events grid's column
 * filters are saved into its Tag when they change and put back after each refresh.
 */
using AlarmeMesh.Properties;
using Common;
using Common.CommunicationEng;
using Common.Maps;
using Common.Mesh;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using Syncfusion.UI.Xaml.Charts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Common.Communication;

namespace AlarmeMesh {
    /// <summary>
    /// Interação lógica para MainWindow.xam
    /// </summary>
    public partial class MainWindow : Window {

        public void HandleDataEvent(object sender, EventArgs args) {
            // Any exception here, such as args that are not a RadioIDEvent, is ignored and ends
            // the handling of this event.
            try {
                // Dispatcher.Invoke runs each update on the UI thread and waits for it, so the
                // handler can be raised from any thread. ID -144 goes to UpdateAutomation only
                // while com.automation exists; otherwise it continues through the checks below.
                if (((RadioIDEvent)args).RadioID == -144 && com.automation != null) {
                    Dispatcher.Invoke(new UpdateScreenCallback(UpdateAutomation), ((RadioIDEvent)args).RadioID);
                    return;
                }
                if (((RadioIDEvent)args).RadioID == ClientServerProtocol.NewNMServerRadiosRepetReceived) {
                    Dispatcher.Invoke(new UpdateScreenCallback(UpdateRadiosRepetidos), ((RadioIDEvent)args).RadioID);
                    return;
                }
                // Until the window, radio list and events grid exist, the event is dropped and the
                // map is not refreshed.
                if (wndMain == null || lsbRadios == null || gdcEvents == null) { return; }
                // Every negative ID refreshes the events grid, and every negative ID except -100
                // also refreshes the radio list; non-negative IDs update one radio's screen.
                // Example: ID 12 runs UpdateScreen(12), while ID -100 refreshes only the events
                // grid, and both then reach the map refresh.
                if (((RadioIDEvent)args).RadioID < 0) { Dispatcher.Invoke(new UpdateScreenCallback(UpdateGdcEvents), ((RadioIDEvent)args).RadioID); }
                if (((RadioIDEvent)args).RadioID < 0 && ((RadioIDEvent)args).RadioID != -100) {
                    Dispatcher.Invoke(new UpdateScreenCallback(UpdateRadioListBox), ((RadioIDEvent)args).RadioID);
                } else if (((RadioIDEvent)args).RadioID >= 0) {
                    Dispatcher.Invoke(new UpdateScreenCallback(UpdateScreen), ((RadioIDEvent)args).RadioID);
                }
                // Each event that passes the checks above ends with a map refresh, which applies
                // its own conditions.
                Dispatcher.Invoke(new UpdateScreenCallback(UpdateMapAndDisplay), -99);
            } catch {
            }
        }

        void RefreshRadiosListBox(bool force = false) {
            if (lsbRadios != null) {
                // Takes the same lock as the radio detail and grid updates.
                lock (Utils._locker) {
                    try {
                        if (force) {
                            txbRadiosSearch.Text = "@";
                            txbRadiosSearch.Text = ""; //Força refresh para que busca possa atualizar - q eu saiba nao tem como atualizar pesquisa programaticamente
                        }
                        lsbRadios.Items.Refresh();
                    }
                    catch (Exception) {
                        // If the refresh throws, it is tried once more, and a second failure is
                        // ignored.
                        try {
                            lsbRadios.Items.Refresh();
                        }
                        catch (Exception ) {
                        }   
                    }
                }
            }
        }
        void UpdateGdcEvents(int radioID) {
            // The events tab is bound to the current master radio on every call, even when the
            // grid is not refreshed.
            if (gdcEvents != null && tabEvents != null && tabEvents.DataContext != selectedMasterRadio) {
                tabEvents.DataContext = selectedMasterRadio;
            }
            if (gdcEvents != null && gdcEvents.Model.View != null && tabControl.SelectedItem == tabEvents) {
                // Refreshes only while the events tab is selected, and then at most once in five
                // seconds unless radioID is -1. Example: calls at 0 s and 6 s refresh, and a call
                // at 3 s is skipped.
                if (radioID == -1 || (DateTime.Now - lastGdcEventsUpdate).TotalSeconds > 5) {
                    lock (Utils._locker) {
                        lastGdcEventsUpdate = DateTime.Now;
                        gdcEvents.Model.View.Refresh();
                        // Saved column filters are reapplied after each refresh.
                        gdcEvents_Restore(this, null);
                    }
                }
            }
        }
        private void gdcEvents_FilterChanged(object sender, Syncfusion.Windows.Controls.Grid.GridFilterEventArgs e) {
            // A copy of every visible column's filters is saved in the grid's Tag, keyed by the
            // column's mapping name. The predicates are new objects, so later edits to the grid's
            // filters do not change the saved set.
            Dictionary<string, System.Collections.ObjectModel.ObservableCollection<Syncfusion.Windows.Data.FilterPredicate>> dictionary =
                new Dictionary<string, System.Collections.ObjectModel.ObservableCollection<Syncfusion.Windows.Data.FilterPredicate>>();
            foreach (Syncfusion.Windows.Controls.Grid.GridDataVisibleColumn dataColumn in gdcEvents.VisibleColumns) {
                if (dataColumn.Filters != null && dataColumn.Filters.Count > 0) {
                    System.Collections.ObjectModel.ObservableCollection<Syncfusion.Windows.Data.FilterPredicate> filters = new System.Collections.ObjectModel.ObservableCollection<Syncfusion.Windows.Data.FilterPredicate>();
                    foreach (Syncfusion.Windows.Data.FilterPredicate filter in dataColumn.Filters) {
                        filters.Add(new Syncfusion.Windows.Data.FilterPredicate { FilterBehavior = filter.FilterBehavior, FilterType = filter.FilterType, FilterValue = filter.FilterValue, IsCaseSensitive = filter.IsCaseSensitive, PredicateType = filter.PredicateType });
                    }
                    dictionary.Add(dataColumn.MappingName, filters);
                }
            }
            // With no filters at all, Tag is cleared and the next restore does nothing.
            if (dictionary.Count > 0) {
                gdcEvents.Tag = dictionary;
            } else {
                gdcEvents.Tag = null;
            }
        }
        private void gdcEvents_Restore(object sender, Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs args) {
            Dictionary<string, System.Collections.ObjectModel.ObservableCollection<Syncfusion.Windows.Data.FilterPredicate>> dictionary = gdcEvents.Tag as Dictionary<string, System.Collections.ObjectModel.ObservableCollection<Syncfusion.Windows.Data.FilterPredicate>>;
            if (dictionary == null) {
                return;
            }
            foreach (KeyValuePair<string, System.Collections.ObjectModel.ObservableCollection<Syncfusion.Windows.Data.FilterPredicate>> filter in dictionary) {
                // Only columns whose filter list is empty get the saved predicates back, and a
                // column that already has filters keeps them. The saved predicate objects
                // themselves are added, not copies.
                if (filter.Value.Count > 0 && gdcEvents.VisibleColumns[filter.Key].Filters.Count() == 0) {
                    gdcEvents.VisibleColumns[filter.Key].Filters.Clear();
                    foreach (Syncfusion.Windows.Data.FilterPredicate predicate in filter.Value) {
                        gdcEvents.VisibleColumns[filter.Key].Filters.Add(predicate);
                    }
                }
            }
        }

        void UpdateGdcRadios(bool force = false) {
            if (gdcRadios != null || gdcRadios.DataContext != selectedMasterRadio) {
                gdcRadios.DataContext = selectedMasterRadio;
            }
            // The radios grid refreshes only while its tab is selected; the update time is
            // recorded before the refresh.
            if (gdcRadios != null && gdcRadios.Model.View != null && tabControl.SelectedItem == tabRadios) {
                lastGdcRadiosUpdate = DateTime.Now;
                lock(Utils._locker) {
                    gdcRadios.Model.View.Refresh();
                }
            }
        } 

        void UpdateRadioListBox(int radioID) {
            // -101 shows the master radio's inter-message interval. Any value outside 5000 to
            // 60000 is first reset to 45000, so both 3000 and 70000 become 45000.
            if (radioID == -101) {
                if(selectedMasterRadio.InterMessageInterval < 5000 ||
                   selectedMasterRadio.InterMessageInterval > 60000) {
                    selectedMasterRadio.InterMessageInterval = 45000;
                }
                txbInterMessageInterval.Text = selectedMasterRadio.InterMessageInterval.ToString();
            }
            else if (radioID == -99 || radioID == -1) {
                RefreshRadiosListBox(force: true);
            } else if (radioID > -2) {
                RefreshRadiosListBox();
            }
            // The radios grid is refreshed for every ID.
            UpdateGdcRadios();
            // The details are redrawn only when the event's ID equals the selected radio's ID.
            if (lsbRadios.SelectedIndex > -1 && radioID == ((Radio)lsbRadios.SelectedItem).RadioID) {
                updateRadioInfo((Radio)lsbRadios.SelectedItem);
            }
        }

        void UpdateScreen(int radioID) {
            // ID 0 is the master radio itself; any other ID is looked up among its radios.
            if (radioID == 0) {
                updateMasterRadioInfo(selectedMasterRadio);
            } else {
                Radio radio;
                lock (Utils._locker) {
                    // First throws when no radio has that ID, which ends this update before the
                    // list or details change.
                    radio = selectedMasterRadio.Radios.First(x => x.RadioID == radioID);
                }
                RefreshRadiosListBox();
                // A pending RSSI route is drawn only if the radio's RSSI arrived within the last
                // 10 seconds. Otherwise a pending trace route is drawn when the radio's route is
                // new, so at most one of the two is drawn per update.
                if (pendingRSSIRoute && radio.RSSI != null && radio.RSSI.Count > 0 && DateTime.Now - radio.RSSIReceived < new TimeSpan(0, 0, 10)) {
                    ShowRSSIRoute(true, radio, myMap);
                } else if (pendingTraceRoute && radio.Route != null && radio.Route.Count > 0 && radio.RouteNew) {
                    ShowTraceRoute(true, radio, myMap);
                }
                updateRadioInfo(radio);
                // updateRadioInfo has just enabled the tab of this radio's panel type, so only
                // that panel's view is refreshed.
                if (tabIntelbras.IsEnabled) {
                    updateIntelbras();
                }
                if (tabLorrevio.IsEnabled) {
                    updateRadioenge();
                }
                if (tabParadox.IsEnabled) {
                    updateParadox();
                }
                if (tabJFL.IsEnabled) {
                    updateJFL();
                }
                if (tabCompatec.IsEnabled) {
                    updateCompatec();
                }
            }
            // Runs for ID 0 as well as for single radios.
            UpdateGdcRadios(false);
        }

        void ShowRSSIRoute(bool show, Radio radio = null, Map myMap = null) {
            if (show) {
                // Showing clears the pending flag so later updates do not draw the route again. It
                // also sets showingRSSIRoute, which keeps UpdateMapAndDisplay from replacing the
                // route with a layer. Hiding only clears that flag and hides the options.
                rbtShowRSSI.IsChecked = true;
                pendingRSSIRoute = false;
                mc.getRSSIRoute(radio, myMap);
                showingRSSIRoute = true;
                gbxCommandRSSIOptions.Visibility = Visibility.Visible;
                lblCommandRSSIInfo.Content = radio.RSSIReceived.ToString("dd/MM/yy HH:mm");
            } else {
                showingRSSIRoute = false;
                gbxCommandRSSIOptions.Visibility = Visibility.Hidden;
            }
        }

        void ShowTraceRoute(bool show, Radio radio = null, Map myMap = null) {
            if (show) {
                // RouteNew is cleared so the next update of this radio does not draw the same
                // route again; showingTraceRoute blocks map layer redraws until the route is
                // hidden.
                radio.RouteNew = false;
                pendingTraceRoute = false;
                mc.getTraceRoute(radio, myMap);
                showingTraceRoute = true;
                gbxCommandRouteOptions.Visibility = Visibility.Visible;
                lblCommandRouteInfo.Content = radio.RouteReceived.ToString("dd/MM/yy HH:mm");
            } else {
                showingTraceRoute = false;
                gbxCommandRouteOptions.Visibility = Visibility.Hidden;
            }
        }

        void updateQualidadeLink() {
            // não pega em qualquer alteração da tela
            imgQualiEstGo.Source = new BitmapImage(new Uri("Images/QualiBomD.png", UriKind.Relative));

            // The historical gateway noise label is reset on each call and filled below only when
            // the gateway noise comes from the master radio box or from the radios grid.
            lblQualiRuidoGWHist.Content = "------";

            try {
                // "------" is the placeholder for a missing value. If any of the five labels still
                // holds it, both legs and the power check show no reading.
                if (lblQualiGWID.Content.ToString() != "------" &&
                    lblQualiRadioID.Content.ToString() != "------" &&
                    lblQualiRuidoRadio.Content.ToString() != "------" &&
                    lblQualiSinalGW.Content.ToString() != "------" &&
                    lblQualiSinalRadio.Content.ToString() != "------") {
                    // The two signal labels hold the negative RSSI text from updateRadioInfo, and
                    // a difference over 20 between them flags a power problem. Example: -70 and
                    // -95 differ by 25, so PotenciaRuim is shown; -80 and -95 differ by 15, so
                    // PotenciaOK is shown.
                    if (Math.Abs(Convert.ToInt32(lblQualiSinalGW.Content.ToString())
                                 - Convert.ToInt32(lblQualiSinalRadio.Content.ToString())) > 20) {
                        imgSinalRSSI.Source = new BitmapImage(new Uri("Images/PotenciaRuim.png", UriKind.Relative));
                        txtSinalRSSI.Text = "Verificar possível problema de potência no equipamento.";
                    } else {
                        imgSinalRSSI.Source = new BitmapImage(new Uri("Images/PotenciaOK.png", UriKind.Relative));
                        txtSinalRSSI.Text = "Valores de potência OK.";
                    }
                    // Gateway 0 is the master radio, whose noise updateRadioInfo takes from the
                    // master, and it selects a different back image.
                    if (lblQualiGWID.Content.ToString() == "0") {
                        imgQualiBack.Source = new BitmapImage(new Uri("Images/QualiRadGM.png", UriKind.Relative));
                    } else {
                        imgQualiBack.Source = new BitmapImage(new Uri("Images/QualiRadGR.png", UriKind.Relative));
                    }

                    //perna IDA = GO
                    try {
                        // The go leg compares the radio's noise with lblQualiSinalRadio, both as
                        // positive numbers, and the margin is noise minus signal. Example: noise
                        // -110 and signal -85 give a margin of 25, which is BOM; a margin of 15 is
                        // REGULAR, below 10 is RUIM, and a zero on either side means no reading.
                        int ri = Math.Abs(Convert.ToInt32(lblQualiRuidoRadio.Content.ToString()));
                        int rssi = Math.Abs(Convert.ToInt32(lblQualiSinalRadio.Content.ToString()));
                        int dif = ri - rssi;
                        if (ri == 0 || rssi == 0) {
                            lblQualiEstGo.Content = "SEM LEITURA";
                            imgQualiEstGo.Source = new BitmapImage(new Uri("Images/QualiDesatD.png", UriKind.Relative));
                        } else if (dif >= 20) {
                            lblQualiEstGo.Content = "BOM";
                            imgQualiEstGo.Source = new BitmapImage(new Uri("Images/QualiBomD.png", UriKind.Relative));
                        } else if (dif >= 10 && dif < 20) {
                            lblQualiEstGo.Content = "REGULAR";
                            imgQualiEstGo.Source = new BitmapImage(new Uri("Images/QualiRegD.png", UriKind.Relative));
                        } else {
                            lblQualiEstGo.Content = "RUIM";
                            imgQualiEstGo.Source = new BitmapImage(new Uri("Images/QualiRuimD.png", UriKind.Relative));
                        }
                    } catch {
                        // A label that does not parse as a number gives no reading for this leg
                        // only.
                        lblQualiEstGo.Content = "SEM LEITURA";
                        imgQualiEstGo.Source = new BitmapImage(new Uri("Images/QualiDesatD.png", UriKind.Relative));
                    }

                    //perna VOLTA = BACK
                    try {
                        int ri = 0;
                        int gw;
                        // The gateway noise label is used when it parses after removing a minus.
                        // Otherwise gateway 0 takes the master radio's average noise from
                        // txbNoiseAvgMR, and any other gateway is looked up in the radios grid's
                        // list. If the gateway is not found, the noise stays 0, which shows as no
                        // reading.
                        if (int.TryParse(lblQualiRuidoGW.Content.ToString().Replace("-", ""), out gw)) {
                            ri = Math.Abs(Convert.ToInt32(lblQualiRuidoGW.Content.ToString()));
                        } else if (lblQualiGWID.Content.ToString() == "0") {
                            ri = Math.Abs(Convert.ToInt32(txbNoiseAvgMR.Text));
                            lblQualiRuidoGWHist.Content = ri.ToString();
                        } else {
                            uint gwID = Convert.ToUInt32(lblQualiGWID.Content.ToString());

                            foreach (Radio radio in gdcRadios.ItemsSource as List<Radio>) {
                                if (radio.RadioID == gwID) {
                                    ri = Math.Abs(radio.NoiseAvg);
                                    lblQualiRuidoGWHist.Content = ri.ToString();
                                    break;
                                }
                            }
                        }

                        // The back leg uses the same thresholds as the go leg, applied to the
                        // gateway's noise and lblQualiSinalGW.
                        int rssi = Math.Abs(Convert.ToInt32(lblQualiSinalGW.Content.ToString()));
                        int dif = ri - rssi;

                        if (ri == 0 || rssi == 0) {
                            lblQualiEstBack.Content = "SEM LEITURA";
                            imgQualiEstBack.Source = new BitmapImage(new Uri("Images/QualiDesatE.png", UriKind.Relative));
                        } else if (dif >= 20) {
                            lblQualiEstBack.Content = "BOM";
                            imgQualiEstBack.Source = new BitmapImage(new Uri("Images/QualiBomE.png", UriKind.Relative));
                        } else if (dif >= 10 && dif < 20) {
                            lblQualiEstBack.Content = "REGULAR";
                            imgQualiEstBack.Source = new BitmapImage(new Uri("Images/QualiRegE.png", UriKind.Relative));
                        } else {
                            lblQualiEstBack.Content = "RUIM";
                            imgQualiEstBack.Source = new BitmapImage(new Uri("Images/QualiRuimE.png", UriKind.Relative));
                        }
                    } catch {
                        lblQualiEstBack.Content = "SEM LEITURA";
                        imgQualiEstBack.Source = new BitmapImage(new Uri("Images/QualiDesatE.png", UriKind.Relative));
                    }
                } else {
                    // With any value missing, both legs and the power check are shown as
                    // unavailable.
                    lblQualiEstGo.Content = "SEM LEITURA";
                    imgQualiEstGo.Source = new BitmapImage(new Uri("Images/QualiDesatD.png", UriKind.Relative));
                    lblQualiEstBack.Content = "SEM LEITURA";
                    imgQualiEstBack.Source = new BitmapImage(new Uri("Images/QualiDesatE.png", UriKind.Relative));

                    imgSinalRSSI.Source = new BitmapImage(new Uri("Images/PotenciaDesat.png", UriKind.Relative));
                    txtSinalRSSI.Text = "Valores de sinal RSSI indisponíveis.";
                }
            } catch {
                // Any other failure, such as a label with null content, shows the same unavailable
                // state.
                lblQualiEstGo.Content = "SEM LEITURA";
                imgQualiEstGo.Source = new BitmapImage(new Uri("Images/QualiDesatD.png", UriKind.Relative));
                lblQualiEstBack.Content = "SEM LEITURA";
                imgQualiEstBack.Source = new BitmapImage(new Uri("Images/QualiDesatE.png", UriKind.Relative));

                imgSinalRSSI.Source = new BitmapImage(new Uri("Images/PotenciaDesat.png", UriKind.Relative));
                txtSinalRSSI.Text = "Valores de sinal RSSI indisponíveis.";

            }
        }

        void updateMasterRadioInfo(MasterRadio mr) {
            // When the selected radio's gateway is the master radio, the master's fresh noise
            // feeds the link quality first.
            if (lblQualiGWID.Content.ToString() == "0") {
                lblQualiRuidoGW.Content = Math.Abs(mr.NoiseAvg).ToString();
                updateQualidadeLink();
            }
            // Every binding is set to null and then to the master radio, so it re-evaluates even
            // when the same object is assigned again.
            txbMasterSerialNumber1.DataContext = null;
            txbMasterSerialNumber2.DataContext = null;
            txbMasterSerialNumber3.DataContext = null;
            txbMasterSerialNumber4.DataContext = null;
            txbPeriodicTestInterval.DataContext = null;
            if (gdcRadios.DataContext != mr) {
                gdcRadios.DataContext = null;
            }
            gbxMasterRadio.DataContext = null;
            gbxMasterRadioInfo.DataContext = null;
            gbxAutomation.DataContext = null;
            gdcMRNoiseHistory.DataContext = null;
            sfChartGridM1.DataContext = null;
            sfChartGridM3.DataContext = null;
            gbxMasterRadio.DataContext = mr;
            // The radios grid is bound only while its tab is selected. Otherwise it keeps a null
            // context, unless it already held this master radio.
            if (tabControl.SelectedItem == tabRadios && gdcRadios.DataContext != mr) {
                gdcRadios.DataContext = mr;
            }
            gbxMasterRadioInfo.DataContext = mr;
            // The radio list shows the master's radios, sorted by RadioID ascending.
            lsbRadios.ItemsSource = mr.Radios;
            lsbRadios.Items.SortDescriptions.Add(new SortDescription("RadioID", ListSortDirection.Ascending));
            lsbRadios.Items.Refresh();
            txbMasterSerialNumber1.DataContext = mr;
            txbMasterSerialNumber2.DataContext = mr;
            txbMasterSerialNumber3.DataContext = mr;
            txbMasterSerialNumber4.DataContext = mr;
            gbxAutomation.DataContext = mr;
            gdcMRNoiseHistory.DataContext = mr;
            txbPeriodicTestInterval.DataContext = mr;
            // The gauge models are created once, from the first master radio seen; later calls
            // overwrite only the current value in each.
            if (vbat == null || vline == null || vtemp == null) {
                vbat = new ViewBat(mr.VoltageBatMin, mr.VoltageBat, mr.VoltageBatMax);
                vline = new ViewLine(mr.VoltageLine);
                vtemp = new ViewTemp(mr.Temperature);
            } else {
                vbat.voltbat[0].v = mr.VoltageBat;
                vline.voltbat[0].v = mr.VoltageLine;
                vtemp.tempbat[0].v = mr.Temperature;
            }
            // The limit lines follow the master's current battery and temperature limits on every
            // call.
            vmaxline.Y1 = mr.VoltageBatMax;
            vminline.Y1 = mr.VoltageBatMin;
            vmaxTemp.Y1 = mr.TemperatureMax;
            vminTemp.Y1 = mr.TemperatureMin;
            sfChartGridM1.DataContext = vbat;
            sfChartGridM3.DataContext = vtemp;
        }

        public void UpdateMapAndDisplay(int radioID = -100) {
            // The map is redrawn only on the main tab, and only while no radio is being moved, no
            // RSSI or trace route is shown and no firmware check runs.
            // UpdateMapAndDisplayLastUpdate must also be more than three seconds old.
            if (!ChangingRadioPosition && !showingRSSIRoute && !showingTraceRoute && !CheckingCompatibleFirmware &&
                tabControl.SelectedItem == tabMain && UpdateMapAndDisplayLastUpdate < DateTime.Now - new TimeSpan(0, 0, 3)) {
                // The checked radio button picks one layer; with none checked, nothing is drawn.
                if (rbtShowStatus.IsChecked ?? false) {
                    mc.getStatusLayer(mesh, myMap);
                } else if (rbtShowRSSI.IsChecked ?? false) {
                    mc.getSignalLayer(mesh, myMap);
                } else if (rbtShowFirmware.IsChecked ?? false) {
                    mc.getFirmwareLayer(mesh, myMap);
                }
            }
        }
    }
}
