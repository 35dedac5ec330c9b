// Stand-in for EnterpriseLibrary Semantic Logging's EventEntry and EventSchema: one event as a sink sees it.
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    /// <summary>
    /// Holds only name and level; the library's schema also carries provider, task, opcode,
    /// keywords and version.
    /// </summary>
    public class EventSchema
    {
        public EventSchema(string eventName, EventLevel level)
        {
            EventName = eventName;
            Level = level;
        }

        public string EventName { get; private set; }
        public EventLevel Level { get; private set; }
    }

    /// <summary>
    /// Unlike the library's, no payload, provider id or activity id is kept, so a formatter sees
    /// the payload only inside FormattedMessage.
    /// </summary>
    public class EventEntry
    {
        static readonly int currentProcessId = Process.GetCurrentProcess().Id;

        public EventEntry(int eventId, string formattedMessage, DateTimeOffset timestamp, int processId, int threadId, EventSchema schema)
        {
            EventId = eventId;
            FormattedMessage = formattedMessage;
            Timestamp = timestamp;
            ProcessId = processId;
            ThreadId = threadId;
            Schema = schema;
        }

        public int EventId { get; private set; }
        public string FormattedMessage { get; private set; }
        public DateTimeOffset Timestamp { get; private set; }
        public int ProcessId { get; private set; }
        public int ThreadId { get; private set; }
        public EventSchema Schema { get; private set; }

        // The event's Message template filled with its payload, as EventSource messages are.
        internal static EventEntry Create(int eventId, string eventName, EventLevel level, string message, object[] payload)
        {
            string formatted = message;
            try
            {
                if (message != null)
                    formatted = string.Format(CultureInfo.InvariantCulture, message, payload ?? new object[0]);
            }
            catch (FormatException)
            {
            }
            return new EventEntry(eventId, formatted, DateTimeOffset.Now, currentProcessId, Environment.CurrentManagedThreadId,
                new EventSchema(eventName, level));
        }

        internal static EventEntry Create(EventWrittenEventArgs e)
        {
            return Create(e.EventId, e.EventName, e.Level, e.Message, e.Payload?.ToArray());
        }
    }
}
