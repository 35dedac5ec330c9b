using System;

namespace IWshRuntimeLibrary
{
    // The Windows Script Host object model (wshom.ocx, "IWshRuntimeLibrary") that a COM reference would import;
    // a COM reference does not build with dotnet, so these reach WScript.Shell through late binding.

    /// <summary>A .lnk shortcut opened or created through WshShell.CreateShortcut.</summary>
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        string Hotkey { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    /// <summary>The WScript.Shell object.</summary>
    public class WshShell
    {
        private readonly dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));

        /// <summary>Opens the shortcut at pathLink, or a new one that Save writes there.</summary>
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(shell.CreateShortcut(pathLink));
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly dynamic link;

            public WshShortcut(object link)
            {
                this.link = link;
            }

            public string TargetPath { get { return link.TargetPath; } set { link.TargetPath = value; } }
            public string Arguments { get { return link.Arguments; } set { link.Arguments = value; } }
            public string WorkingDirectory { get { return link.WorkingDirectory; } set { link.WorkingDirectory = value; } }
            public string Description { get { return link.Description; } set { link.Description = value; } }
            public string Hotkey { get { return link.Hotkey; } set { link.Hotkey = value; } }
            public string IconLocation { get { return link.IconLocation; } set { link.IconLocation = value; } }
            public void Save() { link.Save(); }
        }
    }
}
