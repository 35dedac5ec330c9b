using System.IO;
using System.IO.Compression;

namespace Setup
{
    /// <summary>
    /// Unpacks a zip archive into a folder like ZipFile.ExtractToDirectory, but into a folder that may already hold
    /// the files: each file is replaced or kept according to the Overwrite mode.
    /// </summary>
    public static class Compression
    {
        public enum Overwrite
        {
            /// <summary>Every file of the archive replaces the one on disk.</summary>
            Always,
            /// <summary>A file on disk is replaced only when the archive's copy is newer.</summary>
            IfNewer,
            /// <summary>Files already on disk are kept.</summary>
            Never
        }

        public static void ImprovedExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, Overwrite overwriteMethod = Overwrite.IfNewer)
        {
            using (ZipArchive archive = ZipFile.OpenRead(sourceArchiveFileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string filePath = Path.Combine(destinationDirectoryName, entry.FullName.Replace('/', Path.DirectorySeparatorChar));
                    // entries ending in a separator are folders
                    if (entry.Name == "")
                    {
                        Directory.CreateDirectory(filePath);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    switch (overwriteMethod)
                    {
                        case Overwrite.Always:
                            entry.ExtractToFile(filePath, true);
                            break;
                        case Overwrite.IfNewer:
                            if (!File.Exists(filePath) || File.GetLastWriteTime(filePath) < entry.LastWriteTime.LocalDateTime)
                                entry.ExtractToFile(filePath, true);
                            break;
                        case Overwrite.Never:
                            if (!File.Exists(filePath))
                                entry.ExtractToFile(filePath);
                            break;
                    }
                }
            }
        }
    }
}
