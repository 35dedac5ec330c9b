/*
 * Runs a mesh network management server, either as a Windows service or, when started
 * interactively, as a console application. Main chooses between installing, uninstalling and
 * running. Once running, ServiceImplementation.OnStart opens the configuration and sets up logging
 * and the cloud connection. It then loads the mesh and user accounts, starts the client-facing
 * server comSC and the timers, and creates one CommunicationEngine for the configured controller.
 * The timers run on their own threads and share comList, mesh and Utils._locker with the engines
 * and comSC. OnStop saves the network a last time.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Linq;
using NMServer.DB;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using NMServer.Framework;
using Common.MeshDB;
using Common.Logs;
using Common.Communication;
using Common.CommunicationEngServer;
using Common.DB;
using Common;
using Common.MappingsDTO;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using System.Diagnostics.Tracing;

public class NMServerInfoAssembly
{
    public static string getNMServerVersion()
    {
        return typeof(NMServerInfoAssembly).Assembly.GetName().Version.ToString();
    }
}

namespace NMServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            try
            {//user INSTALL or UNINSTALL

                // Flags match without regard to case and with one or two dashes, so "-INSTALL" and
                // "--install" both install. Install is checked first, so it wins when both flags
                // are given.
                if (args.Contains("-install", StringComparer.InvariantCultureIgnoreCase) || args.Contains("--install", StringComparer.InvariantCultureIgnoreCase))
                {
                    WindowsServiceInstaller.RuntimeInstall<ServiceImplementation>();
                }
                else if (args.Contains("-uninstall", StringComparer.InvariantCultureIgnoreCase) || args.Contains("--uninstall", StringComparer.InvariantCultureIgnoreCase))
                {
                    WindowsServiceInstaller.RuntimeUnInstall<ServiceImplementation>(new Installer[] { });
                }
                else
                {
                    var service = new ServiceImplementation();

                    // UserInteractive is false when the service control manager starts the
                    // process, so the service harness is used only in that case.
                    if (Environment.UserInteractive)
                    { // Running as a console application
                        ConsoleHarness.Run(args, service);

                    }
                    else
                    {
                        ServiceBase.Run(new WindowsServiceHarness(service));
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure from install, uninstall or the run harness is printed in red, and
                // Main then returns normally.
                ConsoleHarness.WriteToConsole(ConsoleColor.Red, 
                                              "An exception occurred in Main(): {0}", e);
            }
        }
        
    }

    /// <summary>
    /// Registers the service as "NetMgrServer", with its event log source and automatic start. The
    /// class implements the IWindowsService callbacks that both harnesses drive.
    /// </summary>
    [WindowsService("NetMgrServer",
        DisplayName = "NetManagerServer",
        Description = "NetManagerServer",
        EventLogSource = "NetMServer",
        StartMode = ServiceStartMode.Automatic)]
    public class ServiceImplementation : IWindowsService
    {
        public const string configFile = "";
        /// <summary>
        /// systemSettings, mesh and users stay null until OnStart fills them; Dispose, SaveNetwork
        /// and the timers read them afterwards.
        /// </summary>
        SystemConfigSection systemSettings;
        MeshNetwork mesh;
        List<Common.MeshDB.UserAccount> users;
        /// <summary>
        /// comList is the one list of controller engines that the timers walk and that comSC.Start
        /// receives.
        /// </summary>
        List<CommunicationEngine> comList = new List<CommunicationEngine>();
        // Used to report status to client (GUI) application connected
        CommunicationEngineServerClient comSC = null;

        #region Init
        /// <summary>
        /// Only comSC is built here, because newCommunicationEngine subscribes its handlers. All
        /// other setup waits for OnStart.
        /// </summary>
        public ServiceImplementation()
        {
            // Ctor of thread running the Windows Service
            // Avoid logging of exception here because not visible

            // Initialize communication lib
            comSC = new CommunicationEngineServerClient();

        }

        // Initialize communication for master ip address/port
        public CommunicationEngine newCommunicationEngine()
        {

            // The engine's controller messages, errors, sent-queue changes and connect/disconnect
            // events are all forwarded to connected clients through comSC. The engine needs mesh
            // to be loaded before it is built.
            CommunicationEngine com = new CommunicationEngine(mesh);
            com.ControllerErrorMessageReceived += comSC.ForwardMessagesToClients;
            com.ControllerMessageReceived += comSC.ForwardMessagesToClients;
            com.MessageSentToController += comSC.UpdateClientsQueue;
            com.ControllerConnectedDisconnected += comSC.UpdateClientsControllerConnection;
            CommonInfoAssembly.VersionNMServerCommon = NMServerInfoAssembly.getNMServerVersion();
            return com;

        }

        // Cyclical Timers Starting
        private void InitializeTimers()
        {
            // Startup all timer threads
            double dbTimerInterval = 60 * 1000;
            // System.Timers.Timer raises Elapsed on thread-pool threads, so ticks can overlap each
            // other and OnStop. The intervals are 60 s for saving, 30 s for keepalive and 240 s
            // for firmware. Setting Enabled to true starts each timer.
            dbTimer = new System.Timers.Timer(dbTimerInterval);
            dbTimer.Elapsed += dbTimer_Tick;
            dbTimer.Interval = dbTimerInterval;
            dbTimer.Enabled = true;

            double keepaliveTimerInterval = 30 * 1000;
            keepaliveTimer = new System.Timers.Timer(keepaliveTimerInterval);
            keepaliveTimer.Elapsed += keepaliveTimer_Tick;
            keepaliveTimer.Interval = keepaliveTimerInterval;
            keepaliveTimer.Enabled = true;

            double firmwareUpdateTimerInterval = 4 * 60 * 1000;
            firmwareUpdateTimer = new System.Timers.Timer(firmwareUpdateTimerInterval);
            firmwareUpdateTimer.Elapsed += firmwareUpdateTimer_Tick;
            firmwareUpdateTimer.Interval = firmwareUpdateTimerInterval;
            firmwareUpdateTimer.Enabled = true;
        }

        // Cyclical Timers
        static System.Timers.Timer keepaliveTimer;
        private void debugTimerInterval_Tick(Object sender, EventArgs e)
        {
        }
        /// <summary>
        /// On each 30 s tick, every engine gets a keepalive. A connected engine whose LastPing is
        /// more than 2 minutes old is disconnected, and clients are told that its master is
        /// offline. A disconnected engine is retried once LastPing is more than 3 minutes old.
        /// Example: with LastPing 2.5 minutes old, a connected engine is dropped, but a
        /// disconnected one still waits.
        /// </summary>
        private void keepaliveTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                // Send keep alive message for status request and toggle bit for logic counting (see IsConnected for usage)
                foreach (var com in comList)
                {
                    com.sendKeepaliveMessageToController();

                    // Check connection status (Manage timeout error in receiving message from server)
                    if (com.isConnected && com.LastPing < DateTime.Now - new TimeSpan(0, 2, 0))
                    {
                        com.Disconnect("keep alive timeout");
                        comSC.UpdateClientsGeneric(Common.Communication.ClientServerProtocol.NewControllerOffline(com.master.Name));
                    }
                    else if (!com.isConnected && com.LastPing < DateTime.Now - new TimeSpan(0, 3, 0))
                    {
                        // Connect is called with null here, whereas OnStart passes the master
                        // radio.
                        com.Connect(null);
                    }

                    // Send controller connection status to client also in timeout disconnection
                    
                        comSC.UpdateClientsControllerConnection(null, null);
                        // Controller and cloud states go to clients on every tick, not only after
                        // a change, so clients also learn about timeout disconnections.
                        comSC.UpdateClientsCloudConnection(null, null);

                }

            }
            catch (Exception ex)
            {
                // Even after a failure, clients still receive the current connection states.
                AppEventSource.Log.GlobalApplicationError("keepaliveTimer_Tick" + ex.Message);
                comSC.UpdateClientsControllerConnection(null, null);
                comSC.UpdateClientsCloudConnection(null, null);
            }
        }

        // Cyclical db save
        static System.Timers.Timer dbTimer;
        /// <summary>
        /// Every minute, clients receive mesh.LastUpdate. A save runs once LastUpdate is more than
        /// 30 minutes old. LastUpdate is reset to now before saving, so the next save comes at
        /// least 30 minutes later unless other code moves LastUpdate. Example: LastUpdate 12:00 and
        /// a tick at 12:31 gives a save, and LastUpdate becomes 12:31.
        /// </summary>
        private void dbTimer_Tick(Object sender, EventArgs e)
        { // Done when last update is greater than last save
            try
            {
                comSC.UpdateClientsLastDBSave(mesh.LastUpdate);
                if (mesh.LastUpdate < DateTime.Now - new TimeSpan(0, 30, 0))
                {
                    lock (Utils._locker)
                    {
                        mesh.LastUpdate = DateTime.Now;
                    }
                    SaveNetwork(mesh);
                    Console.WriteLine("Release =========================>SaveNetwork(mesh);");
                }
                // LastBackup is updated only after BackupNetwork returns. If the backup throws,
                // the catch below logs it and the next tick tries again one minute later.
                if (mesh.LastBackup < DateTime.Now - new TimeSpan(6, 0, 0))
                {

                    BackupNetwork();
                    lock (Utils._locker)
                    {
                        mesh.LastBackup = DateTime.Now;
                    }

                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.GlobalApplicationError("dbTimer_Tick" + ex.Message);
            }
        }

        // Cyclical firmware update
        static System.Timers.Timer firmwareUpdateTimer;
        /// <summary>
        /// Every 4 minutes, for each engine, the radios marked UPDATING are copied into a separate
        /// list under the lock. Packets are then sent outside the lock.
        /// </summary>
        private void firmwareUpdateTimer_Tick(Object sender, EventArgs e)
        {
            try
            {
                foreach (var com in comList)
                {
                    MasterRadio master = com.master;
                    List<Radio> radios = new List<Radio>();
                    lock (Utils._locker)
                    {
                        // The return leaves the whole tick when a master has no radios, so later
                        // engines in comList are not visited during that tick.
                        if (master != null && master.Radios != null && master.Radios.Count > 0)
                            radios = master.Radios.Where(x => x.firmwareUpdateStatus == FirmwareUpdateStatus.UPDATING).ToList();
                        else
                            return; // no radios to update
                    }

                    if (radios.Count > 0)
                    {
                        foreach (var radio in radios)
                        {
                            // Save updating status and firmware sent status for radio
                            PacketType packet = LorrevioProtocol.UpdateFirmware.Clone();

                            // Ask for next firmware part to send
                            packet.body[1] = 2;
                            // Each packet is a clone, so the shared UpdateFirmware template stays
                            // unchanged. The 16-bit ID is written low byte first: ID 0x1234 gives
                            // body[2]=0x34 and body[3]=0x12.
                            packet.body[2] = (byte)(radio.firmwareToFromID.RadioID & 0xFF);
                            packet.body[3] = (byte)(radio.firmwareToFromID.RadioID >> 8 & 0xFF);

                            // Send request to radio
                            com.sendMessage(radio.RadioID, packet);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppEventSource.Log.GlobalApplicationError("firmwareUpdateTimer_Tick" + ex.Message);
            }
        }
        #endregion

        #region DB Services
        // Save of mesh Status to File and client connection status update
        private void SaveNetwork(MeshNetwork m)
        {
            try
            {
                // users is refreshed from comSC before saving, so the file gets the account list
                // comSC currently holds. Failures are logged and not rethrown, so the timer and
                // OnStop carry on.
                users = comSC.users;
                Persistence.SaveNetwork(m, systemSettings, users);
            }
            catch (Exception ex)
            {
                AppEventSource.Log.ErrorOpeningDB("SaveNetwork SaveNetwork " + ex.Message + " - " + ex.InnerException?.Message);
            }
        }

        // Backup of last saved db
        private void BackupNetwork()
        {
            // No catch here: a failure propagates to dbTimer_Tick, which logs it.
            Common.DB.Persistence.Backup(systemSettings, systemSettings.AutomaticBackup.SaveInFolder);
        }


       
        #endregion





        /// <summary>
        /// Reads systemSettings.ServerSettings.Port, so this needs OnStart to have opened the
        /// configuration.
        /// </summary>
        public void Dispose()
        {
            // Called on service stop. Please avoid thread termination here, use OnStop instead

            AppEventSource.Log.Startup("Application stopped - Port:" + systemSettings.ServerSettings.Port);
        }

        /// <summary>
        /// Startup runs in stages: settings, logging and cloud; mappings; database load; client
        /// server, timers and controller. A failure at any stage logs it and ends the process with
        /// exit code 1. address and port are declared up here so the final catch can log them; they
        /// keep "" and "-1" if a failure comes before the controller settings are read.
        /// </summary>
        public void OnStart(string[] args)
        {
            // Called by operating system start. Please call 
            // application initialization here
            string address = "";
            string port = "-1";
            try
            {
                #region Timer Startup
                AppEventSource.Log.Startup("Application started");

                // This does not have to run from inside a windows service (as console works too)
                systemSettings = SystemConfigSection.Open();


                // Restore configured logger rules not in cfg files

                var listenerApp = new ObservableEventListener();
                // Each listener passes Warning and above. This one takes the general keywords. Its
                // file rolls at 2*1024 (the library's size argument is in KB), rolls monthly and
                // keeps 48 archives.
                listenerApp.EnableEvents(AppEventSource.Log, EventLevel.Warning, Keywords.Communication | Keywords.UtilsServer | Keywords.ServerCommunication | Keywords.ErrorInAutomapper | Keywords.Startup | Keywords.FileDB | Keywords.ErrorLogging | Keywords.GlobalApplication);
                listenerApp.LogToRollingFlatFile(systemSettings.LogFileSettingsSrv.LogFileNameApp, 2 * 1024, "yyyy", RollFileExistsBehavior.Increment, RollInterval.Month, new CSVFormatter(), 48, true);

                // Mesh and Master events go to separate files, each with a much larger roll size,
                // weekly rolling and the mesh formatter.
                var listenerMesh = new ObservableEventListener();
                listenerMesh.EnableEvents(AppEventSource.Log, EventLevel.Warning, Keywords.Mesh);
                listenerMesh.LogToRollingFlatFile(systemSettings.LogFileSettingsSrv.LogFileNameMesh, 1 * 1024 * 1024, "yyyy", RollFileExistsBehavior.Increment, RollInterval.Week, new MeshFormatter(), 0, true); //Meglio non troncare

                var listenerMaster = new ObservableEventListener();
                listenerMaster.EnableEvents(AppEventSource.Log, EventLevel.Warning, Keywords.Master);
                listenerMaster.LogToRollingFlatFile(systemSettings.LogFileSettingsSrv.LogFileNameMaster, 1 * 1024 * 1024, "yyyy", RollFileExistsBehavior.Increment, RollInterval.Week, new MeshFormatter(), 0, true); //Meglio non troncare

                AppEventSource.Log.ServerCommunication("ServiceImplementation.cs - InitializeCloudConnection() - 362");
                // The cloud state is set to "closed" before InitializeCloudConnection runs.
                UtilsServer.StateCloudConect = "closed";

                CommunicationEngine.InitializeCloudConnection(systemSettings);
                #endregion

            }
            catch (Exception e)
            {
                AppEventSource.Log.ErrorLogging("OnStart \n" + e.Message + e.InnerException?.Message);
                Environment.Exit(1);
            }
            try
            {
                AutoMapperConfig.RegisterMappings();
            }
            catch (Exception e)
            {
                AppEventSource.Log.ErrorInAutomapper("OnStart \n" + e.Message);
                Environment.Exit(1);
            }
            try
            {
                // mesh and users are both filled from the database here. Everything after this
                // stage depends on mesh.
                dbSupport.LoadNetworkFromDB(out mesh, out users, systemSettings);
            }
            catch (Exception e)
            {
                AppEventSource.Log.ErrorOpeningDB("OnStart \n" + e.Message);
                Environment.Exit(1);
            }
            try
            {
                // Test if port is present
                int serverPort = 8080;
                // When TryParse fails it sets serverPort to 0, so 8080 is assigned again. Example:
                // "9000" gives 9000, while "abc" or an empty value gives 8080.
                if (!int.TryParse(systemSettings.ServerSettings.Port, out serverPort))
                { // Configured port is a valid integer, so start service on configured standard port, otherwise on default port (8080)
                    serverPort = 8080;
                }
                // comSC gets comList while the list is still empty. The engine is added to that
                // same list below.
                comSC.Start(serverPort, mesh, users, comList);
                // Start timer that keeps master online and check status
                InitializeTimers();

                // Create configured master comenqueue and connection
                try
                {
                    // Only the first master radio gets an engine. First() throws if the mesh has
                    // none, and the catch below then exits the process.
                    var master = mesh.MasterRadios.First();
                    var cs = systemSettings.ControllerSettings;
                    int portM = 0;
                    address = cs.Address;
                    port = cs.Port;
                    if (int.TryParse(cs.Port, out portM))
                    {
                        lock (Utils._locker)
                        {
                            // The configured controller address overrides the master's endpoint,
                            // under the shared lock because timer threads read master data.
                            master.IPEndpoint = new System.Net.DnsEndPoint(cs.Address, portM);
                        }
                        var comendpoint = newCommunicationEngine();
                        comList.Add(comendpoint);
                        // Start connection to master
                        comendpoint.Connect(master);
                        // UtilsServer.com keeps the same engine that comList holds.
                        UtilsServer.com = comendpoint;
                    }
                    else
                    {
                        // With a non-numeric controller port, the service keeps running with no
                        // engine, so the timers have nothing to iterate.
                        AppEventSource.Log.ErrorInAutomapper("OnStart - Error during connection to controller: " + cs.Address + ":" + cs.Port);
                    }

                }
                catch (Exception e)
                {
                    // No exception should happen here
                    AppEventSource.Log.ErrorInAutomapper("OnStart - Error during connection to controller: " + address + ":" + port + "\n" + e.Message);
                    Environment.Exit(1);
                }
            }
            catch (Exception e)
            {
                AppEventSource.Log.CommunicationError("OnStart - Error during server start: " + address + ":" + port + "\n" + e.Message);
                // Also records the executing assembly version in the startup log before exiting.
                AppEventSource.Log.Startup("LoadNetworkFromDB" + "v" + Assembly.GetExecutingAssembly().GetName().Version.ToString() + " - ");
                Environment.Exit(1);
            }

        }

        /// <summary>
        /// Saves the network one final time. The timers are not stopped here.
        /// </summary>
        public void OnStop()
        {
            SaveNetwork(mesh); // Last save
            // Called by windows service stop. Please call releasing
            // handlers, threads and destroy resources here.
        }

        /// <summary>
        /// No behavior: this and the following callbacks satisfy IWindowsService only.
        /// </summary>
        public void OnPause()
        {
            // Optional - delete if not used
        }

        public void OnContinue()
        {
            // Optional - delete if not used
        }

        public void OnShutdown()
        {
            // Optional - delete if not used
        }

        public void OnCustomCommand(int command)
        {
            // Optional - delete if not used
        }
    }
}
