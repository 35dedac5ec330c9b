/*
 * Formats each semantic logging event as one semicolon-separated line: id, timestamp, level,
 * message, event name, process id, thread id.
 */
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using System.IO;

namespace Common.Logs {
	public class CSVFormatter : IEventTextFormatter {
		public void WriteEvent(EventEntry eventEntry, TextWriter writer) {
			// A null Schema leaves the level and event name fields empty, but the separators
			// remain, so every line keeps seven fields.
			writer.WriteLine(eventEntry.EventId + ";" + eventEntry.Timestamp + ";" + eventEntry.Schema?.Level + ";" +
				eventEntry.FormattedMessage + ";" + eventEntry.Schema?.EventName + ";" +
				eventEntry.ProcessId + ";" + eventEntry.ThreadId);
		}
	}
}
