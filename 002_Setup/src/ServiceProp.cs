using System.ComponentModel;
using System.ServiceProcess;

namespace Setup
{
    /// <summary>
    /// One row of dtgServices: a Windows service running NMServer.exe. Path is the registered command line
    /// (WMI PathName, possibly quoted); Service is the controller the start and stop buttons use.
    /// </summary>
    public class ServiceProp
    {
        public ServiceProp(string name, string display, string path, string status, string startType, ServiceController service)
        {
            Name = name;
            Display = display;
            Path = path;
            Status = status;
            StartType = startType;
            Service = service;
        }

        public string Name { get; set; }
        public string Display { get; set; }
        public string Path { get; set; }
        public string Status { get; set; }
        public string StartType { get; set; }
        [Browsable(false)]
        public ServiceController Service { get; set; }
    }
}
