using IWshRuntimeLibrary;

namespace Setup
{
    /// <summary>
    /// Writes a Windows shortcut (.lnk) through WScript.Shell.
    /// </summary>
    public static class Shortcut
    {
        /// <summary>
        /// Creates or replaces the shortcut at fileName pointing at targetPath. A null arguments, workingDirectory,
        /// description, hotkey or iconPath leaves that field empty.
        /// </summary>
        public static void Create(string fileName, string targetPath, string arguments, string workingDirectory, string description, string hotkey, string iconPath)
        {
            var shell = new WshShell();
            var shortcut = (IWshShortcut)shell.CreateShortcut(fileName);
            shortcut.TargetPath = targetPath;
            if (arguments != null) shortcut.Arguments = arguments;
            if (workingDirectory != null) shortcut.WorkingDirectory = workingDirectory;
            if (description != null) shortcut.Description = description;
            if (hotkey != null) shortcut.Hotkey = hotkey;
            if (iconPath != null) shortcut.IconLocation = iconPath;
            shortcut.Save();
        }
    }
}
