using System;

namespace NMServer.Framework
{
    /// <summary>
    /// What a service implementation offers to the harnesses: the console harness when run
    /// interactively, the WindowsServiceHarness when run by the service manager.
    /// </summary>
    public interface IWindowsService : IDisposable
    {
        void OnStart(string[] args);
        void OnStop();
        void OnPause();
        void OnContinue();
        void OnShutdown();
        void OnCustomCommand(int command);
    }
}
