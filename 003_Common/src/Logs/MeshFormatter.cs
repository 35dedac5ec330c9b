/*
 * Formats logging events with the same line layout as MasterFormatter, including a padded message
 * length.
 */
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using System.IO;

namespace Common.Logs {
	public class MeshFormatter : IEventTextFormatter {
		public void WriteEvent(EventEntry eventEntry, TextWriter writer) {
			// Fields are id, timestamp, four-digit message length such as "0005", message, level,
			// event name, process id and thread id.
			writer.WriteLine(eventEntry.EventId + ";" + eventEntry.Timestamp + ";" + eventEntry.FormattedMessage?.Length.ToString("0000") + ";" +
				eventEntry.FormattedMessage + ";" + eventEntry.Schema?.Level + ";" + eventEntry.Schema?.EventName + ";" +
				eventEntry.ProcessId + ";" + eventEntry.ThreadId);
		}
	}
}
