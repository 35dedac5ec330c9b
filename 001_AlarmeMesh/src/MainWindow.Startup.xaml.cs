/*
 * Runs the main window's start-up and its background upkeep. The constructor sets up logging, the
 * communication engine and the timers, then shows the login dialog and keeps loading the mesh from
 * the chosen server until a load succeeds or the dialog is cancelled. A half-second timer
 * refreshes the status bar from the engine's connection flags. After 30 seconds offline it
 * reconnects and reloads the mesh, and every three hours it trims old events, RSSI and noise
 * samples under Utils._locker. A one-second timer, started after a reconnect, waits for the server
 * to report its version and shuts the application down on a mismatch. All of these read and
 * replace the shared mesh field and the com engine.
 */
using AlarmeMesh.Security;
using Common;
using Common.CommunicationEng;
using Common.Logs;
using Common.MappingsDTO;
using Common.Mesh;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using ToggleSwitch;
using Polyline = Microsoft.Maps.MapControl.WPF.Polyline;

namespace AlarmeMesh
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        private CultureInfo cultureDateLorrevioCWR = new CultureInfo("pt-BR");
        /// <summary>
        /// Kept as a field because every reconnect reads the server and small-mesh choice again,
        /// and the version check disables and re-enables this dialog.
        /// </summary>
        private Login LoginForm = new Login();
        private DateTime lastGdcEventsUpdate = DateTime.MinValue;
        private DateTime lastGdcRadiosUpdate = DateTime.MinValue;
        private DateTime UpdateMapAndDisplayLastUpdate = DateTime.MinValue;
        private Common.Maps.MapControl mc = new Common.Maps.MapControl();
        /// <summary>
        /// DispatcherTimer ticks run on the UI thread, so its handler can touch controls directly;
        /// InitializeTimers sets its interval and starts it.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private DispatcherTimer keepaliveTimer = new DispatcherTimer();
        /// <summary>
        /// Number of version-check ticks tolerated without a server version before the application
        /// is closed; see verifyVersionTimer_Tick for how the count is compared.
        /// </summary>
        public int verifyVersionTimeout = 4;

        #region MapMode Changer
        /// <summary>
        /// Replaces the map's mode object. The AerialMode argument turns labels on for the hybrid
        /// choice and off for plain aerial, and any other MapMode value leaves the current mode in
        /// place.
        /// </summary>
        private void changeMapMode(MapMode mode)
        {
            if (mode == MapMode.Road)
            {
                this.myMap.Mode = new Microsoft.Maps.MapControl.WPF.RoadMode();
            }
            else if (mode == MapMode.HybridDayNight)
            {
                this.myMap.Mode = new Microsoft.Maps.MapControl.WPF.AerialMode(true);
            }
            else if (mode == MapMode.Aerial)
            {
                this.myMap.Mode = new Microsoft.Maps.MapControl.WPF.AerialMode(false);
            }
        }
        #endregion

        #region selectedRadio & selectedMasterRadio

        /// <summary>
        /// Not a user choice: it is the first master radio of the loaded mesh. It is null when
        /// there is no mesh or list, or when the first entry is null or not a MasterRadio.
        /// </summary>
        private MasterRadio selectedMasterRadio
        {
            get
            {
                if (mesh == null || mesh.MasterRadios == null || mesh.MasterRadios.First() == null)
                    return null;
                else
                    return mesh.MasterRadios.First() as MasterRadio;
            }
        }
        /// <summary>
        /// The radio highlighted in lsbRadios, or null when nothing is selected (SelectedIndex -1)
        /// or the item is not a Radio.
        /// </summary>
        private Radio selectedRadio
        {
            get
            {
                if (lsbRadios.SelectedIndex > -1)
                    return lsbRadios.SelectedItem as Radio;
                else
                    return null;
            }
        }
        #endregion

        public MainWindow()
        {
            try
            {

                AutoMapperConfig.RegisterMappings();
                AppEventSource.Log.Startup("Start");

                //Tratamento para erros globais
                AppDomain.CurrentDomain.UnhandledException += globalExceptionHandler;

                // The engine gets the application dispatcher and is also stored in
                // Common.Utils.com, so both places refer to this same instance; HandleDataEvent
                // receives its UIChangeableDataReceived notifications.
                com = new CommunicationEngine(Application.Current.Dispatcher);
                Common.Utils.com = com;
                this.com.UIChangeableDataReceived += new CommunicationEngine.ChangedEventHandler(this.HandleDataEvent);

                // Timers start before the login dialog is shown; the half-second tick returns
                // early while statusBar is still null.
                InitializeTimers();

                // The override is fixed to pt-BR here, so the check below always passes.
                cultureOverrideConfig = "pt-BR";

                if (cultureOverrideConfig != null && cultureOverrideConfig != "")
                {
                    // UI culture ends as pt-BR, so resource strings resolve in Portuguese.
                    // CurrentCulture is set to pt-BR and then replaced by en-IN, which is what
                    // number and date formatting on this thread then uses.
                    var cul = new CultureInfo(cultureOverrideConfig);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = cul;
                    System.Threading.Thread.CurrentThread.CurrentCulture = cul;
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-IN");
                }


                // Supplies the log file names below and the server list bound to the login dialog.
                systemSettings = SystemConfigSection.Open();

                try
                {
                    // This listener takes warnings and above for the keyword mask given into a CSV
                    // file that rolls at 2048 KB or monthly, keeping up to 48 archives. The second
                    // listener takes only Communication-keyword events into a separate mesh log
                    // that rolls weekly.
                    var appListener = new ObservableEventListener();
                    appListener.EnableEvents(AppEventSource.Log, EventLevel.Warning, (EventKeywords)126);


                    var rollingFlat = RollingFlatFileLog.LogToRollingFlatFile(appListener, systemSettings.LogFileSettingsCli.LogFileNameApp,
                        2048, "yyyy", RollFileExistsBehavior.Increment, RollInterval.Month, new CSVFormatter(), 48, true);

                    var meshListener = new ObservableEventListener();
                    meshListener.EnableEvents(AppEventSource.Log, EventLevel.Warning, AppEventSource.Keywords.Communication);


                    var rollingFlatFile = RollingFlatFileLog.LogToRollingFlatFile(meshListener, systemSettings.LogFileSettingsCli.LogFileNameMesh,
                        1024 * 1024, "yyyy", RollFileExistsBehavior.Increment, RollInterval.Week, new MeshFormatter(), 0, true);

                }
                catch (Exception ex)
                {
                    // A failure while creating the sinks is only logged; start-up continues.
                    AppEventSource.Log.InitializationError("Error during initialization" + ex.Message);
                }


                // Nullable because ShowDialog returns bool?; everything below treats anything
                // other than an explicit false as "continue".
                bool? dialogResult = true;
                try
                {

                    bool dbOK = false;
                    LoginForm.systemSettings = systemSettings;
                    LoginForm.com = com;
                    LoginForm.cbxServer.ItemsSource = systemSettings.ServerInfoCollection;
                    // Blocks until the login dialog closes; the server selection and small-mesh
                    // checkbox it leaves are read after this.
                    dialogResult = LoginForm.ShowDialog();

                    // Kept in a field so reconnects load the same kind of mesh the user chose at
                    // login.
                    smallMesh = LoginForm.chbSmallMesh.IsChecked == true;

                    // dialogResult does not change inside the loop, so after a confirmed login a
                    // failed load shows the error and tries again with the same server and choice.
                    while (!dbOK && dialogResult != false)
                    {
                        var loadingScreen = new Loading();
                        loadingScreen.Show();
                        // Synchronous load on the UI thread while the loading window is visible; a
                        // null result means the load failed.
                        mesh = this.com.LoadNetworkFromServer(LoginForm.cbxServer.SelectedItem as ServerInfo, smallMesh);
                        loadingScreen.Visibility = Visibility.Hidden;
                        Mouse.OverrideCursor = null;

                        if (mesh != null)
                        {
                            // The XAML controls are built only after a mesh has loaded, and they
                            // stay null if it never does. The null checks on gdcEvents and
                            // tpAutomExclTime11 in this class cover that case.
                            InitializeComponent();
                            lvwNetworks.ItemsSource = mesh.MasterRadios;
                            dbOK = true;
                            loadingScreen.Hide();
                        }
                        else
                        {
                            AppEventSource.Log.ErrorOpeningDB("Error loading mesh at startup");
                            MessageBox.Show(AlarmeMesh.Properties.Resources.ErrorDuringConnection, AlarmeMesh.Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        loadingScreen.Close();

                    }
                }
                catch (Exception ex)
                {
                    // Any exception while loading ends the application after the error message.
                    AppEventSource.Log.ErrorOpeningDB("Error loading DB at startup" + ex.Message);
                    MessageBox.Show(AlarmeMesh.Properties.Resources.ErrorOppeningDB, AlarmeMesh.Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    System.Windows.Application.Current.Shutdown();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }

                // A null dialog result proceeds just like OK; only an explicit false takes the
                // cancel path.
                if (dialogResult != false)
                {
                    tryInitialSetup();
                    UpdateMapAndDisplay(-100);

                    // Warns when server and client clocks differ by more than one minute either
                    // way. For example, a difference of +90 s or -90 s shows the message, while 59
                    // s does not.
                    if (com.serverTimeDif > new TimeSpan(0, 1, 0) || com.serverTimeDif < new TimeSpan(0, -1, 0))
                        MessageBox.Show(AlarmeMesh.Properties.Resources.MessageServerTimeTooDifferent, AlarmeMesh.Properties.Resources.CaptionAttention, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                }
                else
                {
                    // On cancel, an auth provider is still initialised with a permission set
                    // before the window closes and the application shuts down.
                    var perm = Common.ACL.GetPermissions(0x09);
                    AuthProvider.Initialize<DefaultAuthProvider>(perm);
                    Close();
                    System.Windows.Application.Current.Shutdown();
                }

            }
            catch (Exception e)
            {
                AppEventSource.Log.InitializationError("Error during initialization" + e.Message);
                MessageBox.Show(AlarmeMesh.Properties.Resources.ErrorInApplicationConfiguration, AlarmeMesh.Properties.Resources.CaptionError, MessageBoxButton.OK, MessageBoxImage.Hand);
                System.Windows.Application.Current.Shutdown();
            }
            // Hooked outside the try because gdcEvents exists only if InitializeComponent ran; the
            // null check keeps a failed or cancelled start from throwing here.
            if (gdcEvents != null)
                gdcEvents.Model.FilterChanged += gdcEvents_FilterChanged;

        }

        /// <summary>
        /// Builds one log line from the exception message and up to two levels of inner messages,
        /// joined without separators. It adds whether the runtime is terminating and the sender's
        /// text and type; deeper inner exceptions are left out, and the handler only logs.
        /// </summary>
        private void globalExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;

            string message = e.Message;
            if (e.InnerException != null)
            {
                message += e.InnerException.Message;
                if (e.InnerException.InnerException != null)
                    message += e.InnerException.InnerException.Message;
            }

            AppEventSource.Log.GlobalApplicationError(message + " Terminating: " + args.IsTerminating.ToString() + "   Sender:" + sender.ToString() + " " + sender.GetType());

        }

        /// <summary>
        /// The 500 ms status refresh and the 30 s keepalive start at once. The version-check timer
        /// gets its one-second interval and handler but stays stopped until a reconnect starts it.
        /// </summary>
        private void InitializeTimers()
        {
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            dispatcherTimer.Start();

            keepaliveTimer.Tick += keepaliveTimer_Tick;
            keepaliveTimer.Interval = new TimeSpan(0, 0, 30);
            keepaliveTimer.Start();

            verifyVersionTimer.Tick += verifyVersionTimer_Tick;
            verifyVersionTimer.Interval = new TimeSpan(0, 0, 1);
            verifyVersionTimer.Stop();
        }

        /// <summary>
        /// A failed ping is only logged; the next tick, 30 seconds later, tries again.
        /// </summary>
        private void keepaliveTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                com.Ping();
            }
            catch (Exception ex)
            {
                AppEventSource.Log.GlobalApplicationError("keepaliveTimer_Tick" + ex.Message);
            }
        }

        private void verifyVersionTimer_Tick(object sender, EventArgs e)
        {
            try
            {

                // The login dialog stays disabled while the server version is unknown, and a wait
                // cursor is shown.
                LoginForm.btnLogin.IsEnabled = false;
                LoginForm.IsEnabled = false;
                Mouse.OverrideCursor = Cursors.Wait;

                // "N.N.N.N" is the value written just before this timer is started, so any other
                // value means the server has reported its version.
                if (com.NMServerVersion != "N.N.N.N")
                {
                    verifyVersionTimer.Stop();
                    contVerifyVersionTimeout = 0;
                    Mouse.OverrideCursor = null;
                    // Only an exact string match with the client assembly version passes; any
                    // difference, even in the last part, closes the application.
                    if (com.NMServerVersion == AlarmMeshInfoAssembly.getAlarmMeshVersion())
                    {
                        AppEventSource.Log.DebugInfo("Conexao entre Server e Client - Versões de softwares iguais: V-" + com.NMServerVersion);
                        LoginForm.btnLogin.IsEnabled = true;
                        LoginForm.IsEnabled = true;
                    }
                    else
                    {
                        AppEventSource.Log.DebugInfo("As versões entre o <Servidor> e o <Cliente> são diferentes: Cliente - " + AlarmMeshInfoAssembly.getAlarmMeshVersion() + " : Servidor - " + com.NMServerVersion);
                        MessageBox.Show("As versões entre o << Servidor >> e o << Cliente >> são diferentes: Cliente-" + AlarmMeshInfoAssembly.getAlarmMeshVersion() + " : Servidor-" + com.NMServerVersion + "\n\nAtualize as versões entre servidor e cliente!\n\n O sistema será finalizado!", "Checagem de versão entre: Servidor e Cliente", MessageBoxButton.OK, MessageBoxImage.Hand);
                        closeAplicationVersion();
                        LoginForm.btnLogin.IsEnabled = true;
                        LoginForm.IsEnabled = true;
                    }
                }

                // Post-increment compare: with verifyVersionTimeout 4 and the counter starting at
                // 0, the ticks see 0, 1, 2, 3 and then 4. So it fires on the fifth tick without a
                // version, about five seconds after the timer starts.
                if ((contVerifyVersionTimeout++ >= verifyVersionTimeout) && (com.NMServerVersion == "N.N.N.N"))
                {
                    verifyVersionTimer.Stop();
                    Mouse.OverrideCursor = null;
                    contVerifyVersionTimeout = 0;
                    AppEventSource.Log.DebugInfo("As versões entre o <Servidor> e o <Cliente> são diferentes: Cliente - " + AlarmMeshInfoAssembly.getAlarmMeshVersion() + " : Servidor - Não informada ou inferior a 2.13.0.0");
                    MessageBox.Show("As versões entre o << Servidor >> e o << Cliente >> são diferentes: Cliente-" + AlarmMeshInfoAssembly.getAlarmMeshVersion() + " : Servidor-" + com.NMServerVersion + "\n\nAtualize as versões entre servidor e cliente!\n\n O sistema será finalizado!", "Checagem de versão entre: Servidor e Cliente", MessageBoxButton.OK, MessageBoxImage.Hand);
                    closeAplicationVersion();
                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.GlobalApplicationError("VerifyVersionTimer_Tick" + ex.Message);
            }
        }

        /// <summary>
        /// Disconnects the engine first and then requests shutdown and closes the main window, in
        /// that order.
        /// </summary>
        private void closeAplicationVersion()
        {
            com.Disconnect("stopping all");
            System.Windows.Application.Current.Shutdown();
            System.Windows.Application.Current.MainWindow.Close();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // default(DateTime) equals DateTime.MinValue; used here as the "never set" marker for
            // mesh.LastUpdate and com.disconnectedSince.
            DateTime nullTime = new DateTime();

            try
            {
                if (statusBar == null)
                    return;

                // Connected branch: the background reflects controller state, with the window
                // colour when a controller is connected and orange when none is.
                if (com != null && com.isConnected)
                {
                    stbStatusBar.Foreground = Brushes.Black;

                    if (com.isControllerConnected)
                    {
                        stbStatusBar.Background = SystemColors.WindowBrush;
                    }
                    else
                    {
                        stbStatusBar.Background = Brushes.Orange;
                    }

                    IsOnline.IsChecked = true;

                    if (com.isControllerConnected)
                    {
                        IsConnected.IsChecked = true;
                    }
                    else
                    {

                        IsConnected.IsChecked = false;
                    }
                    statusBar[0] = "Servidor: " + AlarmeMesh.Properties.Resources.StatusBarOnline;
                    // The controller and cloud show online only if the flag is set and its last
                    // update is within 45 seconds. For example, a flag still true but last updated
                    // 50 s ago shows offline.
                    statusBar[2] = "Controladora(s): " + ((com.isControllerConnected && com.isControllerConnectedLastUpdate >= DateTime.Now - new TimeSpan(0, 0, 45)) ? AlarmeMesh.Properties.Resources.StatusBarOnline : AlarmeMesh.Properties.Resources.StatusBarOffline);
                    statusBar[4] = "Cloud: " + ((com.isCloudConnected && com.isCloudConnectedLastUpdate >= DateTime.Now - new TimeSpan(0, 0, 45)) ? AlarmeMesh.Properties.Resources.StatusBarOnline : AlarmeMesh.Properties.Resources.StatusBarOffline);

                    // If selectedMasterRadio is null this line throws, the rest of the branch is
                    // skipped and the catch below logs it.
                    statusBar[6] = AlarmeMesh.Properties.Resources.StatusBarRadios + ": " + selectedMasterRadio.Radios.Count;

                    // A mesh whose LastUpdate was never set shows dashes instead of a date.
                    if (mesh.LastUpdate == nullTime)
                    {
                        statusBar[8] = AlarmeMesh.Properties.Resources.LabelDB + ":  - - - - -";
                    }
                    else
                    {
                        statusBar[8] = AlarmeMesh.Properties.Resources.LabelDB + ": " + mesh.LastUpdate.ToString("dd/MM/yy HH:mm", CultureInfo.CurrentCulture);
                    }

                    statusBar[10] = AlarmeMesh.Properties.Resources.StatusBarSent + com.PackageOut;
                    statusBar[12] = AlarmeMesh.Properties.Resources.StatusBarReceived + com.PackageIn;
                    statusBar[14] = com.StatusBarMessage;

                }
                else
                {
                    // Stamped only on the first offline tick, so the 30-second wait counts from
                    // when the connection was first seen down.
                    if (com.disconnectedSince == nullTime)
                        com.disconnectedSince = DateTime.Now;
                    stbStatusBar.Background = Brushes.Red;
                    bool wasdisconnected = false;
                    IsConnected.IsChecked = false;
                    IsOnline.IsChecked = false;

                    Mouse.OverrideCursor = null;

                    // True only on the tick where the previous display still said online, so
                    // ErrorDuringConnection is cleared once, at the transition.
                    if ((statusBar[0] as string).Contains(AlarmeMesh.Properties.Resources.StatusBarOnline))
                        wasdisconnected = true;
                    statusBar[0] = "Servidor: " + AlarmeMesh.Properties.Resources.StatusBarOffline;
                    statusBar[2] = "Controladora: " + AlarmeMesh.Properties.Resources.StatusBarOffline;
                    statusBar[4] = "Cloud: " + AlarmeMesh.Properties.Resources.StatusBarOffline;
                    statusBar[6] = "";
                    statusBar[8] = "";
                    statusBar[10] = "";
                    statusBar[12] = "";
                    com.PackageOut = "";
                    com.PackageIn = "";
                    if (wasdisconnected && com.ErrorDuringConnection)
                    {
                        com.ErrorDuringConnection = false;
                    }

                    // try to reconnect after 30 seconds
                    int disconnectedTimeBeforeTryingToReconnect = 30;
                    // Reconnects only when no attempt is running, the engine is not really
                    // connected and more than 30 s have passed. For example, 31 s offline triggers
                    // the reload, while at 20 s the else branch shows a 10 s countdown.
                    if (!com.isConnecting && !com.isReallyConnected && DateTime.Now - com.disconnectedSince > new TimeSpan(0, 0, disconnectedTimeBeforeTryingToReconnect))
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // Closes the old connection before reloading with the server and smallMesh
                        // choice made at login.
                        com.Disconnect("To try again");
                        MeshNetwork m = com.LoadNetworkFromServer(LoginForm.cbxServer.SelectedItem as ServerInfo, smallMesh);
                        if (m != null)
                        {
                            // Resetting the version to the placeholder before starting the timer
                            // makes the check wait for the version reported on this new
                            // connection.
                            com.NMServerVersion = "N.N.N.N";
                            verifyVersionTimer.Start();

                            mesh = m;
                            // Cleared and reassigned so the list is rebuilt from the new mesh's
                            // master radios.
                            lvwNetworks.ItemsSource = null;
                            lvwNetworks.ItemsSource = mesh.MasterRadios;
                            // Logs are emptied and the events grid, radio list, screen and map are
                            // all refreshed from the new mesh.
                            com.ComLog = "";
                            com.EventLog = "";
                            UpdateGdcEvents(0);
                            UpdateRadioListBox(-99);
                            UpdateScreen(0);
                            UpdateMapAndDisplay(-99);

                        }
                    }
                    else
                    {
                        // Shows the remaining seconds, truncated; 12.7 s offline gives 30 - 12.7 =
                        // 17.3, displayed as 17s.
                        statusBar[12] = AlarmeMesh.Properties.Resources.StatusBarReconnectIn + (int)(disconnectedTimeBeforeTryingToReconnect - (DateTime.Now - com.disconnectedSince).TotalSeconds) + "s";
                    }

                }


                // Redraws the status bar items after this tick's changes to statusBar.
                stbStatusBar.Items.Refresh();



            }
            catch (Exception ex)
            {
                AppEventSource.Log.GlobalApplicationError("dispatcherTimer_Tick" + ex.Message);
            }
            finally
            {
                // Clears a wait cursor set for a reconnect, even if the reload threw.
                Mouse.OverrideCursor = null;
            }

            // A separate try, so a status-bar failure does not skip cleanup, and cleanup errors
            // are logged under their own event.
            try
            {

                /////////// tratamento do clean ///////////

                if (mesh.LastCleanup < DateTime.Now - new TimeSpan(3, 0, 0))
                {

                    // Runs at most once per three hours. LastCleanup is set inside the lock before
                    // trimming, so later ticks skip cleanup until it is three hours old again.
                    AppEventSource.Log.DebugInfo("Cleanup memory start");
                    lock (Utils._locker)
                    {
                        mesh.LastCleanup = DateTime.Now;

                        // Removes events older than evPreserveDays days; with 7 that means events
                        // received more than 168 hours ago. ToList materialises the matches first,
                        // so the removals do not modify the collection being enumerated.
                        selectedMasterRadio.Events.Where(x => x.Received < DateTime.Now - new TimeSpan(com.evPreserveDays * 24, 0, 0)).ToList().ForEach(j =>
                        {
                            selectedMasterRadio.Events.Remove(j);
                        });
                    }


                    // Each radio's RSSI and noise lists are trimmed under separate lock
                    // acquisitions, so the lock is released between lists and between radios
                    // instead of being held for the whole pass.
                    foreach (Radio rd in selectedMasterRadio.Radios)
                    {
                        lock (Utils._locker)
                        {
                            rd.RSSI.Where(x => x.Received < DateTime.Now - new TimeSpan(com.rssiPreserveDays * 24, 0, 0)).ToList().ForEach(j =>
                            {
                                rd.RSSI.Remove(j);
                            });
                        }

                        lock (Utils._locker)
                        {
                            rd.Noise.Where(x => x.Received < DateTime.Now - new TimeSpan(com.noisePreserveDays * 24, 0, 0)).ToList().ForEach(j =>
                            {
                                rd.Noise.Remove(j);
                            });
                        }
                    }
                    AppEventSource.Log.DebugInfo("Cleanup memory start");
                }

            }
            catch (Exception ex)
            {
                AppEventSource.Log.CleanupDB("dispatcherTimer_Tick, Cleanup memory error" + ex.Message);
            }

        }

        /// <summary>
        /// Flashes the status bar text from white to red and back in 0.3 s legs for 1.5 s in total.
        /// </summary>
        private void StatusBarFade(string message)
        {


            ColorAnimation flash = new ColorAnimation
            {
                From = Colors.White,
                To = Colors.Red,
                AutoReverse = true,
                Duration = TimeSpan.FromSeconds(.3),
                RepeatBehavior = new RepeatBehavior(TimeSpan.FromSeconds(1.5))
            };
            // A fresh SolidColorBrush is needed because the predefined Brushes assigned elsewhere
            // are frozen and cannot be animated.
            stbStatusBar.Foreground = new SolidColorBrush();
            stbStatusBar.Foreground.BeginAnimation(SolidColorBrush.ColorProperty, flash);

            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(4.5);
            timer.Tick += new EventHandler(delegate (object o, EventArgs a)
            {
                timer.Stop();

            });
            timer.Start();
        }


        /// <summary>
        /// Handles edits in either coordinate pair: the MR boxes broadcast the first master radio's
        /// position, and the other pair the selected radio's. Both boxes of the pair are read
        /// whichever one fired, so each broadcast carries the latest latitude and longitude
        /// together. A null selected radio throws and is logged by the catch.
        /// </summary>
        private void valueChangedUpdateMapAndDisplayTXB(object sender, RoutedEventArgs e)
        {
            try
            {

                if ((sender as TextBox).Name == "txbRadioLatMR" || (sender as TextBox).Name == "txbRadioLonMR")
                {
                    string txtLat = txbRadioLatMR.Text;
                    string txtLon = txbRadioLonMR.Text;
                    double lat, lon;

                    // Commas become points and parsing uses invariant culture, so "-23,5" and
                    // "-23.5" both yield -23.5. Nothing is sent unless both values parse;
                    // otherwise the raw text is logged.
                    if (Double.TryParse(txtLat.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out lat) &&
                        Double.TryParse(txtLon.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out lon))
                    {
                        AppEventSource.Log.DebugInfo("valueChangedUpdateMapAndDisplay BroadcastRadioPosition - Lat: " + txbRadioLatMR.Text + " Lon: " + txbRadioLonMR.Text);
                        com.BroadcastRadioPosition((int)selectedMasterRadio.RadioID, lat, lon);
                    }
                    else
                    {
                        AppEventSource.Log.OperationError("ERROR: Convert to double valueChangedUpdateMapAndDisplay BroadcastRadioPosition - Lat: " + txbRadioLatMR.Text + " Lon: " + txbRadioLonMR.Text);
                    }

                }
                else if ((sender as TextBox).Name == "txbRadioLat" || (sender as TextBox).Name == "txbRadioLon")
                {
                    string txtLat = txbRadioLat.Text;
                    string txtLon = txbRadioLon.Text;
                    double lat, lon;

                    if (Double.TryParse(txtLat.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out lat) &&
                       Double.TryParse(txtLon.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out lon))
                    {
                        AppEventSource.Log.DebugInfo("valueChangedUpdateMapAndDisplay BroadcastRadioPosition - Lat: " + txbRadioLat.Text + " Lon: " + txbRadioLon.Text);
                        com.BroadcastRadioPosition((int)selectedRadio.RadioID, lat, lon);
                    }
                    else
                    {
                        AppEventSource.Log.OperationError("ERROR: Convert to double valueChangedUpdateMapAndDisplay BroadcastRadioPosition - Lat: " + txbRadioLat.Text + " Lon: " + txbRadioLon.Text);
                    }

                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.GlobalApplicationError("valueChangedUpdateMapAndDisplay" + ex.Message);
            }
        }

        #region Automation

        /// <summary>
        /// Copies the engine's automation settings into the automation controls, doing nothing
        /// until the engine, its automation object and those controls exist. An interval below
        /// 45000 is raised to 45000 on the settings object itself before it is shown. A missing
        /// exception list is replaced by two default windows, 06:00–12:00 and 12:01–23:59, so the
        /// Count &gt;= 2 check then passes.
        /// </summary>
        public void UpdateAutomation(int parameter)
        {
            if (com != null && com.automation != null && tpAutomExclTime11 != null)
            {
                if (com.automation.InterMessageInterval < 45000)
                    com.automation.InterMessageInterval = 45000;

                List<Tuple<TimeSpan, TimeSpan>> defaultExceptions = new List<Tuple<TimeSpan, TimeSpan>>();
                defaultExceptions.Add(new Tuple<TimeSpan, TimeSpan>(DateTime.Parse("06:00").TimeOfDay, DateTime.Parse("12:00").TimeOfDay));
                defaultExceptions.Add(new Tuple<TimeSpan, TimeSpan>(DateTime.Parse("12:01").TimeOfDay, DateTime.Parse("23:59").TimeOfDay));

                com.automation.exceptionList = com.automation.exceptionList ?? defaultExceptions;

                udAutomSecondsInterMessages.Value = com.automation.InterMessageInterval;
                chbAutomRSSI.IsChecked = com.automation.RSSI;
                chbAutomNoise.IsChecked = com.automation.Noise;
                chbAutomDiagnostic.IsChecked = com.automation.Diagnostic;
                chbAutomRemoteRead.IsChecked = com.automation.RemoteRead;

                swtAutomation.IsChecked = com.automation.Enabled;
                if (com.automation.exceptionList != null && com.automation.exceptionList.Count >= 2)
                {
                    // The colon is escaped because TimeSpan custom formats need literal characters
                    // escaped; a six-hour TimeSpan prints as 06:00.
                    tpAutomExclTime11.Text = com.automation.exceptionList[0].Item1.ToString(@"hh\:mm");
                    tpAutomExclTime12.Text = com.automation.exceptionList[0].Item2.ToString(@"hh\:mm");
                    tpAutomExclTime21.Text = com.automation.exceptionList[1].Item1.ToString(@"hh\:mm");
                    tpAutomExclTime22.Text = com.automation.exceptionList[1].Item2.ToString(@"hh\:mm");
                }
                else
                {
                    // Reached only when the list has fewer than two entries; the pickers show the
                    // default times while the stored list keeps its entries.
                    tpAutomExclTime11.Text = "06:00";
                    tpAutomExclTime12.Text = "12:00";
                    tpAutomExclTime21.Text = "12:01";
                    tpAutomExclTime22.Text = "23:59";
                }
            }
        }

        #endregion
    }
}
