using System;
using System.ServiceProcess;

namespace NMServer.Framework
{
    /// <summary>
    /// Describes the service for the installer and the service harness. The name and display name
    /// given here are the defaults: NMServer.exe.config's ServiceName/ServiceDisplayName win.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class WindowsServiceAttribute : Attribute
    {
        public WindowsServiceAttribute(string name)
        {
            Name = name;
            DisplayName = name;
            Description = name;
            EventLogSource = name;
            StartMode = ServiceStartMode.Manual;
            CanPauseAndContinue = true;
            CanShutdown = true;
            CanStop = true;
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string EventLogSource { get; set; }
        public ServiceStartMode StartMode { get; set; }
        public bool CanPauseAndContinue { get; set; }
        public bool CanShutdown { get; set; }
        public bool CanStop { get; set; }

        // The attribute of a service type, with the names from the program's config file.
        public static WindowsServiceAttribute For(Type serviceType)
        {
            var attribute = (WindowsServiceAttribute)GetCustomAttribute(serviceType, typeof(WindowsServiceAttribute));
            if (attribute == null)
                throw new InvalidOperationException("The service type " + serviceType.FullName + " has no WindowsServiceAttribute.");
            var settings = System.Configuration.ConfigurationManager.AppSettings;
            if (!string.IsNullOrEmpty(settings["ServiceName"]))
                attribute.Name = settings["ServiceName"];
            if (!string.IsNullOrEmpty(settings["ServiceDisplayName"]))
                attribute.DisplayName = settings["ServiceDisplayName"];
            return attribute;
        }
    }
}
