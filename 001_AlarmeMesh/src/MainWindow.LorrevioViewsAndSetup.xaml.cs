/*
 * Refreshes the Lorrevio partition, zone and PGM views, runs the main window's one-time setup, and
 * handles map and view events. The three update methods follow the same rule as the JFL views:
 * once any item of a kind has been read, each Image in the matching grid is resolved by its Tag as
 * an index into the selected radio's LorrevioCentral lists and shown with a status icon or color;
 * otherwise all of them are shown as not read. tryInitialSetup applies saved map settings, binds
 * controls to the map and the communication object, fills combo boxes and the status bar, and
 * shows the first master radio, rethrowing any failure after logging it and telling the user. The
 * map right-click handler picks between finishing a radio move, leaving firmware checking,
 * remembering a clicked radio image, and clearing effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Common;
using Common.Mesh;
using Common.Maps;
using Common.CommunicationEng;
using Common.Communication;

using Microsoft.Maps.MapControl.WPF;
using System.IO;
using System.Diagnostics;
using System.Windows.Threading;
using Common.Logs;
using AlarmeMesh.Security;

namespace AlarmeMesh
{
    /// <summary>
    /// Interação lógica para MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region HELPERS
        
        /// <summary>
        /// Redraws the Lorrevio partition grid from the central's Partitions list, and does nothing
        /// when no radio or no Lorrevio central is selected.
        /// </summary>
        private void updateLorrevioPartitions()
        {
            // Icons are read from an Icons folder beside the executable, located through the
            // current process's main module.
            string resFilePath = Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "Icons");

            if (this.selectedRadio != null && this.selectedRadio.LorrevioCentral != null)
            {
                // A single partition with a read status makes the whole grid draw per status;
                // otherwise every image shows the not-read icon.
                if (this.selectedRadio.LorrevioCentral.Partitions.Exists(x => x.Status != PartitionStatus.NotRead))
                {
                    // All eleven SVG icons are read and parsed on each call, outside the per-image
                    // try, so a missing file propagates out of the method. Each DrawingImage is
                    // shared by every image with that status.
                    DrawingImage imgPartition0 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition0.svg")
                        ))
                    );

                    DrawingImage imgPartition1 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition1.svg")
                        ))
                    );

                    DrawingImage imgPartition2 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition2.svg")
                        ))
                    );

                    DrawingImage imgPartition3 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition3.svg")
                        ))
                    );

                    DrawingImage imgPartition4 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition4.svg")
                        ))
                    );

                    DrawingImage imgPartition5 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition5.svg")
                        ))
                    );

                    DrawingImage imgPartition7 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition7.svg")
                        ))
                    );

                    DrawingImage imgPartition6 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition6.svg")
                        ))
                    );

                    DrawingImage imgPartition8 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition8.svg")
                        ))
                    );

                    DrawingImage imgPartition9 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition9.svg")
                        ))
                    );

                    DrawingImage imgPartition10 = Svg2Xaml.SvgReader.Load(
                        new MemoryStream(File.ReadAllBytes(
                            Path.Combine(resFilePath, @"Partition10.svg")
                        ))
                    );


                    // Non-Image children of the grid are skipped.
                    foreach (Object image in grdLorrevioPartitions.Children)
                    {
                        if (image is Image)
                        {
                            try
                            {
                                // The Tag converts to the list index; for example, Tag "2" reads
                                // Partitions[2]. An unparsable Tag or an out-of-range index is
                                // caught and logged, and that image stays as it was.
                                Partition partition = this.selectedRadio.LorrevioCentral.Partitions[Convert.ToInt32((image as Image).Tag)];
                                (image as Image).ToolTip = partition.HintStatus;

                                // Desarmada and any unlisted status, NotRead included, share
                                // imgPartition0. Disparada uses Partition6.svg and SabotagemSirene
                                // uses Partition7.svg, so file numbers do not follow branch order.
                                if (partition.Status == PartitionStatus.Desarmada)
                                {
                                    (image as Image).Source = imgPartition0;
                                }
                                else if (partition.Status == PartitionStatus.ArmadaTotal)
                                {
                                    (image as Image).Source = imgPartition1;
                                }
                                else if (partition.Status == PartitionStatus.ArmadaPerimetral)
                                {
                                    (image as Image).Source = imgPartition2;
                                }
                                else if (partition.Status == PartitionStatus.ArmadaPorSenha)
                                {
                                    (image as Image).Source = imgPartition3;
                                }
                                else if (partition.Status == PartitionStatus.Tempo)
                                {
                                    (image as Image).Source = imgPartition4;
                                }
                                else if (partition.Status == PartitionStatus.ModoPanico)
                                {
                                    (image as Image).Source = imgPartition5;
                                }
                                else if (partition.Status == PartitionStatus.SabotagemSirene)
                                {
                                    (image as Image).Source = imgPartition7;
                                }
                                else if (partition.Status == PartitionStatus.Disparada)
                                {
                                    (image as Image).Source = imgPartition6;
                                }
                                else if (partition.Status == PartitionStatus.Fogo)
                                {
                                    (image as Image).Source = imgPartition8;
                                }
                                else if (partition.Status == PartitionStatus.TempoEntradaBuzzer)
                                {
                                    (image as Image).Source = imgPartition9;
                                }
                                else if (partition.Status == PartitionStatus.InicioSaidaAutoSP)
                                {
                                    (image as Image).Source = imgPartition10;
                                }
                                else
                                {
                                    (image as Image).Source = imgPartition0;
                                }
                            }
                            catch (Exception exc)
                            {
                                // Each image is logged separately so the remaining partitions are
                                // still drawn.
                                AppEventSource.Log.VisualComponentError(exc.Message);
                            }

                        }
                    }

                } else
                {
                    // With nothing read yet, every partition image shows the generic not-read hint
                    // and Partition0.svg.
                    if (this.selectedRadio != null && this.selectedRadio.LorrevioCentral != null)
                    {
                        DrawingImage imgPartition0 = Svg2Xaml.SvgReader.Load(
                            new MemoryStream(File.ReadAllBytes(
                                Path.Combine(resFilePath, @"Partition0.svg")
                            ))
                        );

                        foreach (Object image in grdLorrevioPartitions.Children)
                        {
                            if (image is Image)
                            {
                                try
                                {
                                    (image as Image).ToolTip = Properties.Resources.HintNotReaded; 
                                    (image as Image).Source = imgPartition0;
                                }
                                catch (Exception exc)
                                {
                                    AppEventSource.Log.VisualComponentError(exc.Message);
                                }
                            }
                        }
                    }
                }   
            }
        }

        /// <summary>
        /// Redraws the Lorrevio zone grid from the Zones list, using the same read versus not-read
        /// split as the partition view.
        /// </summary>
        private void updateLorrevioZones()
        {
            string resFilePath = Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), "Icons");
            // path is reassigned before each icon load and is the file name placed in error logs.
            // While the loop runs, it holds ZoneClosedTriggByp.svg, the last file loaded.
            string path = "";

            if (this.selectedRadio != null && this.selectedRadio.LorrevioCentral != null)
            {
                // Any zone with a read status switches the grid to per-zone icons.
                if (this.selectedRadio.LorrevioCentral.Zones.Exists(x => x.Status != ZoneStatus.NotRead))
                {

                    // Every zone icon is loaded before the loop and outside any try, so a read or
                    // parse failure ends the method with an exception.
                    path = Path.Combine(resFilePath, @"Zone2.svg");
                    DrawingImage ZoneOff = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"Zone1.svg");
                    DrawingImage ZoneOn = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneNotRead.svg");
                    DrawingImage NotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneOpened.svg");
                    DrawingImage Openned = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneOpenedTriggered.svg");
                    DrawingImage OpennedTriggered = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneOpenedBypassed.svg");
                    DrawingImage OpennedBypassed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneOpenedTriggByp.svg");
                    DrawingImage OpennedTriggeredBypassed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneClosed.svg");
                    DrawingImage Closed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneClosedTriggered.svg");
                    DrawingImage ClosedTriggered = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneClosedBypassed.svg");
                    DrawingImage ClosedBypassed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    path = Path.Combine(resFilePath, @"ZoneClosedTriggByp.svg");
                    DrawingImage ClosedTriggeredBypassed = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));

                    foreach (Object image in grdLorrevioZones.Children)
                    {
                        if (image is Image)
                        {
                            try
                            {
                                (image as Image).ToolTip = this.selectedRadio.LorrevioCentral.Zones[Convert.ToInt32((image as Image).Tag)].HintStatus;

                                // The Tag indexes Zones; for example, Tag "40" reads Zones[40] for
                                // both the tooltip and the status.
                                ZoneStatus zoneStatus = this.selectedRadio.LorrevioCentral.Zones[Convert.ToInt32((image as Image).Tag)].Status;
                                // Opened and Closed statuses each have plain, triggered, bypassed
                                // and triggered-plus-bypassed icons. Any other status, NotRead
                                // included, falls to the not-read icon.
                                if (zoneStatus == ZoneStatus.Opened)
                                {
                                    (image as Image).Source = Openned;
                                }
                                else if (zoneStatus == ZoneStatus.OpenedTriggered)
                                {
                                    (image as Image).Source = OpennedTriggered;
                                }
                                else if (zoneStatus == ZoneStatus.OpenedBypassed)
                                {
                                    (image as Image).Source = OpennedBypassed;
                                }
                                else if (zoneStatus == ZoneStatus.OpenedTriggeredBypassed)
                                {
                                    (image as Image).Source = OpennedTriggeredBypassed;
                                }
                                else if (zoneStatus == ZoneStatus.Closed)
                                {
                                    (image as Image).Source = Closed;
                                }
                                else if (zoneStatus == ZoneStatus.ClosedTriggered)
                                {
                                    (image as Image).Source = ClosedTriggered;
                                }
                                else if (zoneStatus == ZoneStatus.ClosedBypassed)
                                {
                                    (image as Image).Source = ClosedBypassed;
                                }
                                else if (zoneStatus == ZoneStatus.ClosedTriggeredBypassed)
                                {
                                    (image as Image).Source = ClosedTriggeredBypassed;
                                }
                                else
                                {
                                    (image as Image).Source = NotRead;
                                }
                            }
                            catch (Exception exc)
                            {
                                // Zone errors are logged as image-loading errors together with the
                                // last loaded file name.
                                AppEventSource.Log.ErrorLoadingImage("Error loading Lorrevio images " + path + " " + exc.Message);
                            }
                        }
                    }

                } else
                {
                    // No zone read yet: every zone image gets ZoneNotRead.svg and the generic
                    // hint.
                    path = Path.Combine(resFilePath, @"ZoneNotRead.svg");
                    DrawingImage NotRead = Svg2Xaml.SvgReader.Load(new MemoryStream(File.ReadAllBytes(path)));
                    foreach (Object image in grdLorrevioZones.Children)
                    {
                        if (image is Image)
                        {
                            try
                            {
                                (image as Image).ToolTip = Properties.Resources.HintNotReaded;
                                (image as Image).Source = NotRead;
                            }
                            catch (Exception exc)
                            {
                                AppEventSource.Log.ErrorLoadingImage("Error loading Lorrevio images " + path + " " + exc.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recolors the Lorrevio PGM images instead of swapping icons, so no files are read; it
        /// does nothing without a selected radio and Lorrevio central.
        /// </summary>
        private void updateLorrevioPGMs()
        {
            if (this.selectedRadio != null && this.selectedRadio.LorrevioCentral != null)
            {
                // Any PGM with a read status switches every PGM to its own color; otherwise all
                // are grayed.
                if (this.selectedRadio.LorrevioCentral.PGMs.Exists(x => x.Status != PGMStatus.NotRead))
                {
                    foreach (Object image in grdLorrevioPGMs.Children)
                    {
                        if (image is Image)
                        {
                            // The first GeometryDrawing inside the first nested DrawingGroup of
                            // the current Source gets the PGM's ColorStatus brush, with the Tag as
                            // the PGM index. A Source without that layout makes a cast yield null,
                            // and the resulting NullReferenceException is logged.
                            try
                            {
                                (image as Image).ToolTip = this.selectedRadio.LorrevioCentral.PGMs[Convert.ToInt32((image as Image).Tag)].HintStatus;
                                (((((image as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush
                                            = this.selectedRadio.LorrevioCentral.PGMs[Convert.ToInt32((image as Image).Tag)].ColorStatus;
                            } catch (Exception exc)
                            {
                                AppEventSource.Log.VisualComponentError(exc.Message);
                            }
                        }
                    }

                } else
                {
                    // No PGM read yet: every PGM image is grayed and given the generic hint.
                    if (this.selectedRadio != null && this.selectedRadio.LorrevioCentral != null)
                    {
                        foreach (Object image in grdLorrevioPGMs.Children)
                        {
                            if (image is Image)
                            {
                                try
                                {
                                    (image as Image).ToolTip = Properties.Resources.HintNotReaded;
                                    (((((image as Image).Source as DrawingImage).Drawing as DrawingGroup).Children[0] as DrawingGroup).Children[0] as GeometryDrawing).Brush
                                               = Brushes.Gray;
                                }
                                catch (Exception exc)
                                {
                                    AppEventSource.Log.VisualComponentError(exc.Message);
                                }
                            }
                        }
                    }
                }   
            }
        }

        /// <summary>
        /// Returns the number of bytes produced by binary-serializing the object into an in-memory
        /// stream. An object whose type is not serializable makes BinaryFormatter throw a
        /// SerializationException.
        /// </summary>
        private int GetObjectSize(object TestObject)
        {

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, TestObject);
            return ms.ToArray().Length;

        }

        /// <summary>
        /// Runs the window's one-time setup. Map settings are applied inside an inner try whose
        /// failures are logged and shown but let setup continue; any later failure is logged,
        /// reported to the user and rethrown to the caller.
        /// </summary>
        private void tryInitialSetup()
        {
            AppEventSource.Log.Startup("tryInitialSetup");
            try
            {
                try
                {
                    //Escondendo a janelinha que aparece no mouse up do mapa
                    fltWndMessageChangeRadioPosition.Visibility = Visibility.Hidden;

                    //Setando cultura do mapa, se precisar
                    if (cultureOverrideConfig != null && cultureOverrideConfig != "")
                    {
                        // The map culture is overridden only when a non-empty override is
                        // configured.
                        myMap.Culture = cultureOverrideConfig;
                    }
                    //Setando a posição do mapa, seja default, seja a última salva
                    double latitude = systemSettings.MapSettings.MapCenterLat;
                    double longitude = systemSettings.MapSettings.MapCenterLon;
                    double zoom = systemSettings.MapSettings.MapZoom;
                    MapMode mode = systemSettings.MapSettings.MapMode;

                    // The saved center and zoom are applied only when all are in range: latitude
                    // -90 to 90, longitude -180 to 180, zoom 0 to 22. For example, latitude 95
                    // fails the test, an error box is shown, and the map keeps its current view
                    // and text fields, while the map mode below is still applied.
                    if (latitude >= -90 && latitude <= 90 && longitude >= -180 && longitude <= 180 &&
                        zoom >= 0 && zoom <= 22)
                    {
                        myMap.SetView(new Microsoft.Maps.MapControl.WPF.Location(latitude, longitude), zoom);
                        txbMapLat.Text = latitude.ToString();
                        txbMapLon.Text = longitude.ToString();
                        txbMapZoom.Text = zoom.ToString();
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.ErrorMapDefaultValues, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // The saved mode is set on the combo box and also applied directly through
                    // changeMapMode.
                    cbxMapMode.SelectedValue = systemSettings.MapSettings.MapMode;
                    changeMapMode(mode);
                }
                catch (Exception err)
                {
                    AppEventSource.Log.InitializationError("Error during tryInitialSetup" + err.Message);
                    MessageBox.Show(Properties.Resources.ErrorMapDefaultValues, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                //Se não tiver nenhum master radio configurado no XML, alerta o usuario
                if (mesh.MasterRadios.Count == 0)
                {
                    // The warning does not stop setup. With no master radios, the First() call
                    // near the end throws InvalidOperationException, which the outer catch logs,
                    // reports and rethrows.
                    MessageBox.Show(Properties.Resources.ErrorNoMasterRadiosConfigured, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                //Configurando o binding dos controles
                this.gpbGroupBoxMapDefinitions.DataContext = myMap;
                // The communication log, events log, command queue and user list all bind to com;
                // the map definitions group binds to the map itself.
                this.txbCommunicationLog.DataContext = com;
                this.txbEventsLog.DataContext = com;
                this.lbxCommandQueue.DataContext = com;
                this.lsbUsers.DataContext = com;
                
                #region Configurando os controles de interação na área de configuração do Master

                // The master protocol, keep-alive version and command event lists are filled but
                // left disabled, so they only display values.
                cbxMasterProtocol.ItemsSource = Definitions.MasterProtocol;
                cbxMasterProtocol.IsEnabled = false;

                cbxKeepAliveVersion.ItemsSource = Definitions.KeepAliveVersion;
                cbxKeepAliveVersion.IsEnabled = false;

                cbxProtocolRadioPartition.ItemsSource = Definitions.AlarmCommunication;

                // cbxMapMode lists the MapMode enum names, and the saved mode is selected through
                // Utils.MapModeToString; cbxMapMode_SelectionChanged converts the selection back
                // with Utils.StringToMapMode.
                cbxMapMode.ItemsSource = Enum.GetNames(typeof(MapMode));
                cbxMapMode.SelectedItem = Utils.MapModeToString(systemSettings.MapSettings.MapMode);

                Dictionary<int, string> antennaType = new Dictionary<int, string>();
                // Antenna types are filtered by hardware version. When VersionHWString contains
                // "460", only entries whose text starts with a space are kept; otherwise only
                // entries whose text does not. An entry with empty text makes Substring throw,
                // which ends setup through the outer catch.
                bool v6 = selectedMasterRadio.VersionHWString.Contains("460");
                foreach (KeyValuePair<int, string> typ in Definitions.AntennaType)
                {
                    if ((typ.Value.Substring(0, 1) == " " && v6) || (typ.Value.Substring(0, 1) != " " && !v6))
                    {
                        antennaType.Add(typ.Key, typ.Value);
                    }
                }
                cbxAntennaType.ItemsSource = antennaType;

                cbxCommandEvent.ItemsSource = Definitions.CommandEvent;
                cbxCommandEvent.IsEnabled = false;

                cbxUserType.ItemsSource = Common.Communication.Definitions.UserTypes;

                txbConfigChannel.IsReadOnly = true;

                #endregion

                //Mostrar informações da CSC no main window
                statusBar = new List<Object> { "Offline", new Separator(), "Radios:", new Separator(), "Cloud:", new Separator(), "0", new Separator(), "", new Separator(),
                                                "", new Separator(), "", new Separator(), "" };

                // statusBar holds fifteen items, eight strings separated by seven Separator
                // objects, and the status bar displays them through ItemsSource.
                stbStatusBar.ItemsSource = statusBar;

                // Each of the four password boxes is given a value and then cleared before its
                // watermark is made visible, so all of them start empty with the watermark
                // showing.
                txbIntelbrasPassword.Text = "999999";
                txbIntelbrasPassword.Text = "";
                txbIntelbrasPassword.WatermarkTextIsVisible = true;

                txbLorrevioPassword.Text = "999999";
                txbLorrevioPassword.Text = "";
                txbLorrevioPassword.WatermarkTextIsVisible = true;

                txbParadoxPassword.Text = "999999";
                txbParadoxPassword.Text = "";
                txbParadoxPassword.WatermarkTextIsVisible = true;

                txbJFLPassword.Text = "999999";
                txbJFLPassword.Text = "";
                txbJFLPassword.WatermarkTextIsVisible = true;

                //Tempo de relé das PGM's
                Dictionary<int, string> tempoPGM = new Dictionary<int, string>();
                // Relay time options: key 0 is labeled "seco", and keys 1 to 32 map to "N seg"
                // (key 5 gives "5 seg"). That makes 33 entries, and the same dictionary serves all
                // three relay combo boxes.
                tempoPGM.Add(0, "seco");
                for (int index = 1; index < 33; index++)
                {
                    tempoPGM.Add(index, index + " seg");
                }
                cbxRelayType0.ItemsSource = tempoPGM;
                cbxRelayType1.ItemsSource = tempoPGM;
                cbxRelayType2.ItemsSource = tempoPGM;

                //Painel de users
                if (!AuthProvider.Instance.CheckAccess(ACL.CAN_MASTER))
                {
                    // Users without the CAN_MASTER access right get the first row of the side grid
                    // collapsed to zero height, which hides it.
                    grdGridSideBoxes.RowDefinitions[0].Height = new GridLength(0);
                }

                //Preenchendo objeto para fazer o binding na tela
                this.txbRadioMasterConfig.Text = ((MasterRadio)mesh.MasterRadios.First()).ToString();

                // The first master radio's text is shown above and the radio is passed to
                // updateMasterRadioInfo; First() throws when the collection is empty.
                this.updateMasterRadioInfo(mesh.MasterRadios.First());
            }
            catch (Exception err)
            {
                AppEventSource.Log.ApplicationConfigurationError(Properties.Resources.ErrorInApplicationConfiguration+err.Message);
                MessageBox.Show(Properties.Resources.ErrorInApplicationConfiguration + "\n" + Properties.Resources.ErrorInApplicationConfiguration2, Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Error);
                // Rethrowing hands the failure to the caller after the user has been told and the
                // error has been logged.
                throw;
            }

        }
        #endregion

        #region EVENTOS DE VIEW
        /// <summary>
        /// Hides the floating window whenever the pointer leaves the map.
        /// </summary>
        private void myMap_MouseLeave(object sender, MouseEventArgs e)
        {
            fltWndFloatingWindow.Visibility = Visibility.Hidden;
        }
        #endregion

        #region EVENTOS SEM CONTROLE
        /// <summary>
        /// SelectedIndex is -1 when nothing is selected, and SelectedItem would then be null, so
        /// the mode is left unchanged.
        /// </summary>
        private void cbxMapMode_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (cbxMapMode.SelectedIndex > -1)
                changeMapMode(Utils.StringToMapMode(cbxMapMode.SelectedItem.ToString()));
        }
        #endregion
        #region CLEAR MAP LAYER
        
        /// <summary>
        /// The status, signal and firmware layer buttons each ask mc to redraw the map with that
        /// layer for the current mesh.
        /// </summary>
        private void rbtShowStatus_Click(object sender, RoutedEventArgs e)
        {
            mc.getStatusLayer(this.mesh, myMap, null);
        }

        private void rbtShowRSSI_Click(object sender, RoutedEventArgs e)
        {
            mc.getSignalLayer(this.mesh, myMap, null);
        }

        private void rbtShowFirmware_Checked(object sender, RoutedEventArgs e)
        {
            mc.getFirmwareLayer(this.mesh, myMap, null);
        }

        private void myMap_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Right-clicks are handled by mode, checked in this order. While a radio is being
            // moved, the mode is ended, the clicked screen point is converted to a map location,
            // the map is refreshed, and the new latitude and longitude are broadcast for that
            // radio's ID.
            if (ChangingRadioPosition)
            {
                ChangeRadioPositionControl(false);
                Microsoft.Maps.MapControl.WPF.Location loc = myMap.ViewportPointToLocation(e.GetPosition(sender as IInputElement));
                UpdateMapAndDisplay(-100);
                com.BroadcastRadioPosition((int)RadioChangingPosition.RadioID, loc.Latitude, loc.Longitude);
            } else if (CheckingCompatibleFirmware && !(e.OriginalSource is Image))
            {
                // While checking firmware compatibility, a click off any image leaves that mode; a
                // click on an image falls through to the last branch instead.
                SendingFirmwareControl(false, true);
            } else
            {
                Object obj = e.OriginalSource;
                // A click on a radio image records its Tag as an int and the image itself, then
                // returns before cleanup, so the current map effects remain.
                if (obj is Image)
                {
                    lastRightClicked = Convert.ToInt32((obj as Image).Tag);
                    this.lastRightClickedImage = obj as Image;
                    return;
                }

                // A click on the empty map clears effects, restores the status view and refreshes
                // the map.
                cleanupEffectsAndRestoreStatus();
                UpdateMapAndDisplay(-100);
            }
        }
        #endregion

    }
}
