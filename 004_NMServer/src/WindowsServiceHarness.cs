/*
 * Adapts an IWindowsService to ServiceBase so that the service control manager can run it. The
 * constructor copies the name, event-log source and allowed controls from
 * WindowsServiceAttribute.For. Each ServiceBase override passes its event to the implementation
 * unchanged. Because the name comes from For, the config file's ServiceName overrides the
 * attribute's, so this harness and the installer use the same name.
 */
using System;
using System.ServiceProcess;

namespace NMServer.Framework
{
    /// <summary>
    /// The ServiceBase that the service manager (or Mono's mono-service) runs: hands each
    /// service event to the implementation.
    /// </summary>
    public class WindowsServiceHarness : ServiceBase
    {
        public IWindowsService ServiceImplementation { get; private set; }

        public WindowsServiceHarness(IWindowsService serviceImplementation)
        {
            if (serviceImplementation == null)
                throw new ArgumentNullException("serviceImplementation");

            ServiceImplementation = serviceImplementation;

            // Throws InvalidOperationException when the implementation's type has no
            // WindowsServiceAttribute.
            var attribute = WindowsServiceAttribute.For(serviceImplementation.GetType());
            ServiceName = attribute.Name;
            EventLog.Source = attribute.EventLogSource;
            CanPauseAndContinue = attribute.CanPauseAndContinue;
            CanShutdown = attribute.CanShutdown;
            CanStop = attribute.CanStop;
            // With AutoLog on, ServiceBase writes start, stop, pause and continue entries to the
            // Application event log under the source set above.
            AutoLog = true;
        }

        protected override void OnStart(string[] args)
        {
            ServiceImplementation.OnStart(args);
        }

        protected override void OnStop()
        {
            ServiceImplementation.OnStop();
        }

        protected override void OnPause()
        {
            ServiceImplementation.OnPause();
        }

        protected override void OnContinue()
        {
            ServiceImplementation.OnContinue();
        }

        protected override void OnShutdown()
        {
            ServiceImplementation.OnShutdown();
        }

        protected override void OnCustomCommand(int command)
        {
            ServiceImplementation.OnCustomCommand(command);
        }
    }
}
