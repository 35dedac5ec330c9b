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
            IEventTextFormatter formatter = null, int maxArchivedFiles = 0, bool isAsync = false)
        {
            var sink = new RollingFlatFileSink(fileName, rollSizeKB, timestampPattern, rollFileExistsBehavior, rollInterval, formatter, maxArchivedFiles);
            sink.Subscription = eventStream.Subscribe(sink);
            return sink;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    public class RollingFlatFileSink : IObserver<EventEntry>, IDisposable
    {
        readonly object sync = new object();
        readonly string fileName;
        readonly long rollSizeInBytes;
        readonly string timestampPattern;
        readonly RollFileExistsBehavior rollFileExistsBehavior;
        readonly RollInterval rollInterval;
        readonly IEventTextFormatter formatter;
        readonly int maxArchivedFiles;
        StreamWriter writer;
        DateTime nextRollDateTime;

        internal IDisposable Subscription { get; set; }

        public RollingFlatFileSink(string fileName, int rollSizeKB, string timestampPattern, RollFileExistsBehavior rollFileExistsBehavior,
            RollInterval rollInterval, IEventTextFormatter formatter, int maxArchivedFiles)
        {
            fileName = Environment.ExpandEnvironmentVariables(fileName);
            this.fileName = Path.IsPathRooted(fileName) ? fileName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            rollSizeInBytes = rollSizeKB * 1024L;
            this.timestampPattern = timestampPattern;
            this.rollFileExistsBehavior = rollFileExistsBehavior;
            this.rollInterval = rollInterval;
            this.formatter = formatter ?? new LineFormatter();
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

        public void OnCompleted()
        {
            Dispose();
        }

        public void OnError(Exception error)
        {
            Dispose();
        }

        public void Dispose()
        {
            Subscription?.Dispose();
            lock (sync)
            {
                writer?.Dispose();
                writer = null;
            }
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
            switch (rollInterval)
            {
                case RollInterval.Minute: return from.AddMinutes(1);
                case RollInterval.Hour: return from.AddHours(1);
                case RollInterval.Day: return from.AddDays(1);
                case RollInterval.Week: return from.AddDays(7);
                case RollInterval.Month: return from.AddMonths(1);
                case RollInterval.Year: return from.AddYears(1);
                case RollInterval.Midnight: return from.AddDays(1).Date;
                default: return DateTime.MaxValue;
            }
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
            string archive = ArchiveFileName(DateTime.Now);
            if (File.Exists(archive))
                File.Delete(archive);
            File.Move(fileName, archive);
            PurgeArchives();
            Open();
        }

        // <name>[.<timestamp>][.<sequence>]<extension>; Increment takes the next free sequence, Overwrite replaces the archive.
        string ArchiveFileName(DateTime now)
        {
            string directory = Path.GetDirectoryName(fileName);
            string baseName = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            if (!string.IsNullOrEmpty(timestampPattern))
                baseName += "." + now.ToString(timestampPattern, CultureInfo.InvariantCulture);
            if (rollFileExistsBehavior == RollFileExistsBehavior.Increment)
            {
                int sequence = 0;
                foreach (string file in Directory.GetFiles(directory, baseName + ".*" + extension))
                {
                    string name = Path.GetFileName(file);
                    string middle = name.Substring(baseName.Length + 1, name.Length - baseName.Length - 1 - extension.Length);
                    if (int.TryParse(middle, NumberStyles.None, CultureInfo.InvariantCulture, out int n) && n > sequence)
                        sequence = n;
                }
                baseName += "." + (sequence + 1).ToString(CultureInfo.InvariantCulture);
            }
            return Path.Combine(directory, baseName + extension);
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

        sealed class LineFormatter : IEventTextFormatter
        {
            public void WriteEvent(EventEntry eventEntry, TextWriter writer)
            {
                writer.WriteLine(eventEntry.Timestamp.ToString("o", CultureInfo.InvariantCulture) + " " + eventEntry.Schema?.Level + " " +
                    eventEntry.EventId + " " + eventEntry.FormattedMessage);
            }
        }
    }
}
