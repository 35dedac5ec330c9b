// Stand-in for EnterpriseLibrary Semantic Logging's rolling flat file sink and its LogToRollingFlatFile extension: writes each
// event through the formatter into the file, and rolls the file over by size and by interval.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    public static class RollingFlatFileLog
    {
        // isAsync is accepted; events are written as they arrive, so none is lost when the process ends.
        public static RollingFlatFileSink LogToRollingFlatFile(this IObservable<EventEntry> eventStream, string fileName, int rollSizeKB,
            string timestampPattern, RollFileExistsBehavior rollFileExistsBehavior, RollInterval rollInterval,
            IEventTextFormatter formatter, int maxArchivedFiles, bool isAsync)
        {
            // rollFileExistsBehavior is dropped here: archives always get the next free sequence
            // number, as Increment does in the library.
            var sink = new RollingFlatFileSink(fileName, rollSizeKB, timestampPattern, rollInterval, formatter, maxArchivedFiles);
            eventStream.Subscribe(sink);
            return sink;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    public class RollingFlatFileSink : IObserver<EventEntry>
    {
        readonly object sync = new object();
        readonly string fileName;
        readonly long rollSizeInBytes;
        readonly string timestampPattern;
        readonly RollInterval rollInterval;
        readonly IEventTextFormatter formatter;
        readonly int maxArchivedFiles;
        StreamWriter writer;
        DateTime nextRollDateTime;

        public RollingFlatFileSink(string fileName, int rollSizeKB, string timestampPattern, RollInterval rollInterval,
            IEventTextFormatter formatter, int maxArchivedFiles)
        {
            fileName = Environment.ExpandEnvironmentVariables(fileName);
            this.fileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            rollSizeInBytes = rollSizeKB * 1024L;
            this.timestampPattern = timestampPattern;
            this.rollInterval = rollInterval;
            this.formatter = formatter;
            this.maxArchivedFiles = maxArchivedFiles;
            lock (sync)
                Open();
        }

        public void OnNext(EventEntry value)
        {
            var text = new StringWriter(CultureInfo.CurrentCulture);
            formatter.WriteEvent(value, text);
            lock (sync)
            {
                if (writer == null)
                    Open();
                if ((rollSizeInBytes > 0 && writer.BaseStream.Length >= rollSizeInBytes) || DateTime.Now >= nextRollDateTime)
                    Roll();
                writer.Write(text.ToString());
                writer.Flush();
            }
        }

        /// <summary>
        /// The library's sink flushes and closes its file on completion; here completion and errors
        /// are ignored and the file stays open until the process ends, each event having been
        /// flushed as it was written.
        /// </summary>
        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }

        void Open()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            DateTime now = DateTime.Now;
            bool existed = File.Exists(fileName);
            if (!existed)
            {
                using (File.Create(fileName)) { }
                File.SetCreationTime(fileName, now); // a file made again under an archived name may inherit its creation time
            }
            var stream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
            writer = new StreamWriter(stream, new UTF8Encoding(false));
            nextRollDateTime = NextRollDateTime(existed ? File.GetCreationTime(fileName) : now);
        }

        DateTime NextRollDateTime(DateTime from)
        {
            // Any interval other than Week rolls monthly; the stub has no None, so unlike the
            // library every file is archived at least once a month, counted from its creation
            // time.
            return rollInterval == RollInterval.Week ? from.AddDays(7) : from.AddMonths(1);
        }

        void Roll()
        {
            if (writer.BaseStream.Length == 0)
            {
                nextRollDateTime = NextRollDateTime(DateTime.Now);
                return;
            }
            writer.Dispose();
            writer = null;
            File.Move(fileName, ArchiveFileName(DateTime.Now));
            PurgeArchives();
            Open();
        }

        // <name>.<timestamp>.<sequence><extension>, the next free sequence (Increment).
        string ArchiveFileName(DateTime now)
        {
            string directory = Path.GetDirectoryName(fileName);
            string baseName = Path.GetFileNameWithoutExtension(fileName) + "." + now.ToString(timestampPattern, CultureInfo.InvariantCulture);
            string extension = Path.GetExtension(fileName);
            int sequence = 0;
            foreach (string file in Directory.GetFiles(directory, baseName + ".*" + extension))
            {
                string name = Path.GetFileName(file);
                string middle = name.Substring(baseName.Length + 1, name.Length - baseName.Length - 1 - extension.Length);
                if (int.TryParse(middle, NumberStyles.None, CultureInfo.InvariantCulture, out int n) && n > sequence)
                    sequence = n;
            }
            return Path.Combine(directory, baseName + "." + (sequence + 1).ToString(CultureInfo.InvariantCulture) + extension);
        }

        void PurgeArchives()
        {
            if (maxArchivedFiles <= 0)
                return;
            string directory = Path.GetDirectoryName(fileName);
            string pattern = Path.GetFileNameWithoutExtension(fileName) + ".*" + Path.GetExtension(fileName);
            var archives = Directory.GetFiles(directory, pattern)
                .Where(f => !string.Equals(Path.GetFullPath(f), Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase))
                .Select(f => new FileInfo(f))
                .OrderByDescending(f => f.LastWriteTimeUtc).ThenByDescending(f => f.Name, StringComparer.OrdinalIgnoreCase);
            foreach (FileInfo old in archives.Skip(maxArchivedFiles))
                old.Delete();
        }
    }
}
