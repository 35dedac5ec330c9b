/*
 * Runs the server's automatic polling and handles the clients' automation messages. A
 * System.Timers.Timer fires every AutomInterMessageInterval ms and sends one packet per tick
 * through the first connected engine with a master. The packets walk through every pair of radio
 * (in ID order) and request type, with automationStep as the position. Enable, disable and setup
 * messages change ControllerSettings, save them, restart the timer and send the new setup to all
 * clients. A check message restarts the timer and answers only the client that asked.
 */
using Common.Communication;
using Common.Logs;
using Common.CommunicationEng;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common.CommunicationEngServer
{
    /// <summary>
    /// Automation: while enabled, outside the excluded hours, one request (RSSI, noise, diagnostic,
    /// remote read, as set up) goes to one radio at each AutomInterMessageInterval, in turn.
    /// Its setup travels as ActionAutomationSetup("interval;RSSI;noise;diagnostic;remoteRead;enabled;exceptionList"),
    /// flags "1"/"0" and the exception list as in ControllerSettings ("06:00-12:00,12:01-23:59").
    /// </summary>
    public partial class CommunicationEngineServerClient
    {
        /// <summary>
        /// Its Elapsed handler runs on thread-pool threads, not on a UI thread.
        /// </summary>
        private System.Timers.Timer automationTimer;
        /// <summary>
        /// Position in the cycle of radio and request pairs; it is brought back into range on every
        /// tick.
        /// </summary>
        private int automationStep = 0;

        private void InitializeAutomationTimer()
        {
            // The 45000 ms here is replaced by AutomInterMessageInterval whenever automation is
            // enabled.
            automationTimer = new System.Timers.Timer(45000);
            automationTimer.Elapsed += automationTimer_Tick;
            RestartAutomationTimer();
        }

        private void RestartAutomationTimer()
        {
            var cs = Utils.systemSettings?.ControllerSettings;
            // Stopped first, so a disabled or missing setup leaves the timer off.
            automationTimer.Enabled = false;
            if (cs == null || !cs.AutomEnabled)
                return;
            // Timer.Interval must be positive, otherwise the setter throws an ArgumentException.
            automationTimer.Interval = cs.AutomInterMessageInterval;
            automationTimer.Enabled = true;
        }

        private void automationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                var cs = Utils.systemSettings?.ControllerSettings;
                // The setup is read again on every tick, because a client may change it between
                // ticks.
                if (cs == null || !cs.AutomEnabled || SettingsAutomation(cs).IsExcluded(DateTime.Now.TimeOfDay))
                    return;
                var com = comList?.FirstOrDefault(x => x.isConnected && x.master != null);
                if (com == null)
                    return;

                var requests = new List<PacketType>();
                if (cs.AutomRSSI) requests.Add(LorrevioProtocol.RSSI);
                if (cs.AutomNoise) requests.Add(LorrevioProtocol.Noise);
                if (cs.AutomDiagnostic) requests.Add(LorrevioProtocol.Diagnostic);
                if (cs.AutomRemoteRead) requests.Add(LorrevioProtocol.RemoteRead);
                List<uint> radios;
                // The IDs are copied under the network lock and sorted, so the order of the cycle
                // does not depend on how the list is stored.
                lock (Utils._locker)
                    radios = com.master.Radios.Select(x => x.RadioID).OrderBy(x => x).ToList();
                if (requests.Count == 0 || radios.Count == 0)
                    return;

                // With radios 3, 7, 9 and requests RSSI, Noise there are 6 steps: step 0 is radio
                // 3 RSSI, step 1 radio 3 Noise, step 2 radio 7 RSSI, and step 6 wraps back to 0.
                // Taking the modulo here also keeps the step in range when radios or requests are
                // removed.
                automationStep = automationStep % (radios.Count * requests.Count);
                // Each send gets a clone of the shared protocol packet.
                com.sendMessage(radios[automationStep / requests.Count], requests[automationStep % requests.Count].Clone());
                automationStep++;
            }
            catch (Exception ex)
            {
                // Any error is logged, so the next tick can still run.
                AppEventSource.Log.GlobalApplicationError("automationTimer_Tick" + ex.Message);
            }
        }

        private void AutomationMessage(ClientConnection client, byte[] msg)
        {
            var settings = Utils.systemSettings;
            if (settings == null)
                return;
            var cs = settings.ControllerSettings;

            // A check saves nothing; it only restarts the timer and answers the client that asked.
            if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeCheckAutomation))
            {
                RestartAutomationTimer();
                Send(client, ClientServerProtocol.ActionAutomationSetup(AutomationSetupString()));
                return;
            }
            if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeEnableAutomation))
                cs.AutomEnabled = true;
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeDisableAutomation))
                cs.AutomEnabled = false;
            else if (ClientServerProtocol.IsMessageOfType(msg, ClientServerProtocol.TypeSetupAutomation))
            {
                // An unreadable setup is ignored, with no save and no reply.
                var setup = Automation.FromSetupString(Encoding.ASCII.GetString(ClientServerProtocol.GetPayloadFromMessage(msg)));
                if (setup == null)
                    return;
                cs.AutomInterMessageInterval = setup.InterMessageInterval;
                cs.AutomRSSI = setup.RSSI;
                cs.AutomNoise = setup.Noise;
                cs.AutomDiagnostic = setup.Diagnostic;
                cs.AutomRemoteRead = setup.RemoteRead;
                cs.AutomEnabled = setup.Enabled;
                // Stored in hh:mm form; periods that cannot be parsed are dropped on the way.
                cs.ExceptionList = setup.ExceptionListText;
            }
            else
                return;

            // A failed save is only logged; the change still holds in memory and is still sent to
            // the clients.
            try
            {
                settings.Save();
            }
            catch (Exception ex)
            {
                AppEventSource.Log.ConfigFileError("Automation setup save " + ex.Message);
            }
            RestartAutomationTimer();
            // Every client gets the new setup, the sender included.
            UpdateClientsGeneric(ClientServerProtocol.ActionAutomationSetup(AutomationSetupString()));
        }

        private string AutomationSetupString()
        {
            return SettingsAutomation(Utils.systemSettings.ControllerSettings).ToSetupString();
        }

        /// <summary>
        /// Turns the settings into an Automation, used both for the exclusion test on every tick
        /// and for the setup string.
        /// </summary>
        private static Automation SettingsAutomation(ControllerSettings cs)
        {
            return new Automation
            {
                InterMessageInterval = cs.AutomInterMessageInterval,
                RSSI = cs.AutomRSSI,
                Noise = cs.AutomNoise,
                Diagnostic = cs.AutomDiagnostic,
                RemoteRead = cs.AutomRemoteRead,
                Enabled = cs.AutomEnabled,
                exceptionList = Automation.ParseExceptionList(cs.ExceptionList)
            };
        }
    }
}
