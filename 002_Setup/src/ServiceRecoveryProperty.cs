using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Setup
{
    /// <summary>
    /// SC_ACTION (winsvc.h): what the service manager does after a failure. Type: 0 none, 1 restart the service,
    /// 2 reboot the computer, 3 run the failure command; Delay in milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SC_ACTION
    {
        public int Type;
        public uint Delay;
    }

    /// <summary>
    /// Sets a service's recovery options (the "Recovery" tab of services.msc) through advapi32's
    /// ChangeServiceConfig2 with SERVICE_CONFIG_FAILURE_ACTIONS.
    /// </summary>
    public static class ServiceRecoveryProperty
    {
        private const uint SC_MANAGER_CONNECT = 0x0001;
        private const uint SERVICE_CHANGE_CONFIG = 0x0002;
        private const uint SERVICE_START = 0x0010;
        private const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVICE_FAILURE_ACTIONS
        {
            public uint dwResetPeriod;
            public string lpRebootMsg;
            public string lpCommand;
            public int cActions;
            public IntPtr lpsaActions;
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenService(IntPtr scManager, string serviceName, uint desiredAccess);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "ChangeServiceConfig2W")]
        private static extern bool ChangeServiceConfig2(IntPtr service, int infoLevel, ref SERVICE_FAILURE_ACTIONS info);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr handle);

        /// <summary>
        /// Gives the service the failure actions in order (first, second, subsequent failures), the period in
        /// seconds after which the failure count is reset, the command run by a type 3 action and, when
        /// rebootMsgEnabled, the message broadcast before a type 2 reboot. Throws Win32Exception on failure.
        /// The installs give restart actions only; a reboot action would also need SeShutdownPrivilege.
        /// </summary>
        public static void ChangeRecoveryProperty(string serviceName, List<SC_ACTION> actions, uint resetPeriod, string command, bool rebootMsgEnabled, string rebootMsg)
        {
            IntPtr scManager = OpenSCManager(null, null, SC_MANAGER_CONNECT);
            if (scManager == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error());
            IntPtr service = IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(SC_ACTION));
            IntPtr actionsBuffer = Marshal.AllocHGlobal(size * Math.Max(actions.Count, 1));
            try
            {
                service = OpenService(scManager, serviceName, SERVICE_CHANGE_CONFIG | SERVICE_START);
                if (service == IntPtr.Zero)
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                for (int i = 0; i < actions.Count; i++)
                    Marshal.StructureToPtr(actions[i], actionsBuffer + i * size, false);

                var failureActions = new SERVICE_FAILURE_ACTIONS
                {
                    dwResetPeriod = resetPeriod,
                    lpRebootMsg = rebootMsgEnabled ? rebootMsg : null,
                    lpCommand = command,
                    cActions = actions.Count,
                    lpsaActions = actionsBuffer
                };
                if (!ChangeServiceConfig2(service, SERVICE_CONFIG_FAILURE_ACTIONS, ref failureActions))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                Marshal.FreeHGlobal(actionsBuffer);
                if (service != IntPtr.Zero)
                    CloseServiceHandle(service);
                CloseServiceHandle(scManager);
            }
        }
    }
}
