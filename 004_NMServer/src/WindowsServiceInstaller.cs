/*
 * Installs or removes the service while the program runs. RuntimeInstall and RuntimeUnInstall wrap
 * a WindowsServiceInstaller for the service type in a TransactedInstaller whose context carries
 * the assembly path, then run Install or Uninstall on it. The constructor rejects types that do
 * not implement IWindowsService and reads the service's settings through
 * WindowsServiceAttribute.For. ConfigureInstallers adds the child installers only when Install or
 * Uninstall runs: a process installer using the LocalSystem account and a service installer.
 * base.Install or base.Uninstall then runs those children.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;

namespace NMServer.Framework
{
    /// <summary>
    /// Registers and unregisters the service (NMServer.exe --install / --uninstall), under the name
    /// and display name that NMServer.exe.config holds.
    /// </summary>
    public class WindowsServiceInstaller : Installer
    {
        public WindowsServiceAttribute Configuration { get; private set; }

        public WindowsServiceInstaller(Type windowsServiceType)
        {
            if (!typeof(IWindowsService).IsAssignableFrom(windowsServiceType))
                throw new ArgumentException("Type to install must implement IWindowsService.", "windowsServiceType");

            Configuration = WindowsServiceAttribute.For(windowsServiceType);
        }

        public static void RuntimeInstall<T>() where T : IWindowsService
        {
            // The /assemblypath= argument tells the ServiceProcessInstaller which executable the
            // service runs; Location is the file of the assembly that declares T.
            string path = "/assemblypath=" + typeof(T).Assembly.Location;

            using (var ti = new TransactedInstaller())
            {
                ti.Installers.Add(new WindowsServiceInstaller(typeof(T)));
                ti.Context = new InstallContext(null, new[] { path });
                // An empty Hashtable is the starting saved state; TransactedInstaller rolls the
                // whole install back if any child installer throws.
                ti.Install(new Hashtable());
            }
        }

        public static void RuntimeUnInstall<T>(params Installer[] otherInstallers) where T : IWindowsService
        {
            string path = "/assemblypath=" + typeof(T).Assembly.Location;

            using (var ti = new TransactedInstaller())
            {
                ti.Installers.Add(new WindowsServiceInstaller(typeof(T)));
                // Any extra installers passed in are uninstalled in the same TransactedInstaller
                // run as the service.
                ti.Installers.AddRange(otherInstallers);
                ti.Context = new InstallContext(null, new[] { path });
                ti.Uninstall(null);
            }
        }

        public override void Install(IDictionary savedState)
        {
            ConsoleHarness.WriteToConsole(ConsoleColor.White, "Installing service {0}.", Configuration.Name);
            ConfigureInstallers();
            base.Install(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
            ConsoleHarness.WriteToConsole(ConsoleColor.White, "Un-Installing service {0}.", Configuration.Name);
            ConfigureInstallers();
            base.Uninstall(savedState);
        }

        private void ConfigureInstallers()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = Configuration.Name,
                DisplayName = Configuration.DisplayName,
                Description = Configuration.Description,
                StartType = Configuration.StartMode,
            });
        }
    }
}
