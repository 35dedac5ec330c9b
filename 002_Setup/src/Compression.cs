using System.IO;
using System.IO.Compression;

namespace Setup
{
    /// <summary>
    /// Unpacks a zip archive into a folder like ZipFile.ExtractToDirectory, but into a folder that may already hold
    /// the files: each file of the archive replaces the one on disk.
    /// </summary>
    public static class Compression
    {
        public enum Overwrite
        {
            /// <summary>Every file of the archive replaces the one on disk (the one mode the installs use).</summary>
            Always
        }

        public static void ImprovedExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName, Overwrite overwriteMethod)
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
                    entry.ExtractToFile(filePath, true);
                }
            }
        }
    }
}
