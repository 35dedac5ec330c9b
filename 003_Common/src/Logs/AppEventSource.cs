/*
 * Defines the application's single semantic-logging event source. Callers call a method on
 * AppEventSource.Log, which writes an event whose id, level, keyword and message format come from
 * that method's Event attribute. Every message method goes through the private Write helper. Write
 * uses EventSource.WriteEvent when a listener has enabled the source, and otherwise hands the same
 * id and text to ObservableEventListener.Write. Each keyword is a single-bit mask, so listeners
 * can subscribe to any combination of them; the top-level Keywords class repeats the masks for
 * listener code.
 */
using System.Diagnostics.Tracing;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;

namespace Common.Logs
{
    /// <summary>
    /// The application's log events. Each takes one text; the listeners (NMServer's rolling
    /// files) choose them by keyword from Warning up.
    /// </summary>
    [EventSource(Name = "NetManager-AppEventSource")]
    public sealed class AppEventSource : EventSource
    {
        /// <summary>
        /// The one shared instance. The constructor is private, so all logging goes through
        /// AppEventSource.Log.
        /// </summary>
        public static readonly AppEventSource Log = new AppEventSource();

        private AppEventSource() { }

        /// <summary>
        /// Each keyword is a distinct bit, so masks combine by OR. The client's app-log mask 0x7E
        /// is UtilsServer, ServerCommunication, ErrorInAutomapper, Startup, FileDB and ErrorLogging
        /// (2+4+8+16+32+64 = 126). It leaves out Communication, GlobalApplication, Mesh and Master.
        /// </summary>
        public class Keywords
        {
            public const EventKeywords Communication = (EventKeywords)0x0001;
            public const EventKeywords UtilsServer = (EventKeywords)0x0002;
            public const EventKeywords ServerCommunication = (EventKeywords)0x0004;
            public const EventKeywords ErrorInAutomapper = (EventKeywords)0x0008;
            public const EventKeywords Startup = (EventKeywords)0x0010;
            public const EventKeywords FileDB = (EventKeywords)0x0020;
            public const EventKeywords ErrorLogging = (EventKeywords)0x0040;
            public const EventKeywords GlobalApplication = (EventKeywords)0x0080;
            public const EventKeywords Mesh = (EventKeywords)0x0100;
            /// <summary>
            /// Master uses bit 0x0200. A new keyword needs an unused bit and a matching constant in
            /// the outer Keywords class.
            /// </summary>
            public const EventKeywords Master = (EventKeywords)0x0200;
        }

        // Application
        [Event(1, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.Startup)]
        public void Startup(string message) { Write(1, message); }

        /// <summary>
        /// The id passed to Write must equal this method's Event id, because EventSource looks up
        /// the level, keyword and message format by that id.
        /// </summary>
        [Event(2, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.Startup)]
        public void ConfigFileError(string message) { Write(2, message); }

        [Event(3, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.GlobalApplication)]
        public void GlobalApplicationError(string message) { Write(3, message); }

        [Event(4, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.ErrorLogging)]
        public void ErrorLogging(string message) { Write(4, message); }

        [Event(5, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.ErrorInAutomapper)]
        public void ErrorInAutomapper(string message) { Write(5, message); }

        // Communication
        [Event(6, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.Communication)]
        public void CommunicationError(string message) { Write(6, message); }

        /// <summary>
        /// Informational events like this one are logged at Warning, the lowest level the listeners
        /// accept, so they are not filtered out.
        /// </summary>
        [Event(7, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.ServerCommunication)]
        public void ServerCommunication(string message) { Write(7, message); }

        // Mesh and master radio
        [Event(8, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.Mesh)]
        public void CannotAddRadio(string message) { Write(8, message); }

        /// <summary>
        /// The Mesh events share one keyword but differ in level. A listener set to Error receives
        /// CannotAddRadio and FirmwareUpdateError but not this one.
        /// </summary>
        [Event(9, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.Mesh)]
        public void UnknowRadio(string message) { Write(9, message); }

        [Event(10, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.Mesh)]
        public void FirmwareUpdateError(string message) { Write(10, message); }

        /// <summary>
        /// MasterInfo and UnknowMessage are the only events under the Master keyword.
        /// </summary>
        [Event(11, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.Master)]
        public void MasterInfo(string message) { Write(11, message); }

        [Event(12, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.Master)]
        public void UnknowMessage(string message) { Write(12, message); }

        // Database
        [Event(13, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.FileDB)]
        public void ErrorOpeningDB(string message) { Write(13, message); }

        [Event(14, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.FileDB)]
        public void ErrorInBackupProcess(string message) { Write(14, message); }

        /// <summary>
        /// Events 15 to 20 are Warning-level FileDB progress notes, while events 13 and 14 are the
        /// FileDB errors.
        /// </summary>
        [Event(15, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.FileDB)]
        public void CleanupDB(string message) { Write(15, message); }

        [Event(16, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.FileDB)]
        public void LoadingMeshNetwork(string message) { Write(16, message); }

        [Event(17, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.FileDB)]
        public void SavingMeshNetwork(string message) { Write(17, message); }

        [Event(18, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.FileDB)]
        public void LoadingUsers(string message) { Write(18, message); }

        [Event(19, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.FileDB)]
        public void SavingUsers(string message) { Write(19, message); }

        [Event(20, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.FileDB)]
        public void RemovingUsers(string message) { Write(20, message); }

        // The client (AlarmeMesh): its app log takes the keywords 0x7E, its mesh log Communication.
        [Event(21, Message = "Shutdown", Level = EventLevel.Warning, Keywords = Keywords.Startup)]
        public void Shutdown()
        {
            // Shutdown has no payload, so it skips Write and calls the parameterless WriteEvent
            // and fallback; its text comes only from the attribute.
            if (IsEnabled())
                WriteEvent(21);
            else
                ObservableEventListener.Write(this, 21);
        }

        /// <summary>
        /// DebugInfo is at Warning level, so it is recorded whenever the Startup keyword is enabled
        /// at Warning.
        /// </summary>
        [Event(22, Message = "{0}", Level = EventLevel.Warning, Keywords = Keywords.Startup)]
        public void DebugInfo(string message) { Write(22, message); }

        [Event(23, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.Startup)]
        public void InitializationError(string message) { Write(23, message); }

        [Event(24, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.Startup)]
        public void ApplicationConfigurationError(string message) { Write(24, message); }

        /// <summary>
        /// Events 25 to 29 share the ErrorLogging keyword with event 4, so a listener can tell them
        /// apart only by id, not by keyword.
        /// </summary>
        [Event(25, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.ErrorLogging)]
        public void VisualComponentError(string message) { Write(25, message); }

        [Event(26, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.ErrorLogging)]
        public void ErrorLoadingImage(string message) { Write(26, message); }

        [Event(27, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.ErrorLogging)]
        public void ErrorImportExport(string message) { Write(27, message); }

        [Event(28, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.ErrorLogging)]
        public void OperationError(string message) { Write(28, message); }

        [Event(29, Message = "{0}", Level = EventLevel.Error, Keywords = Keywords.ErrorLogging)]
        public void ErrorInMapOrData(string message) { Write(29, message); }

        /// <summary>
        /// NonEvent keeps this helper out of EventSource's set of events, so it gets no event id of
        /// its own.
        /// </summary>
        [NonEvent]
        private void Write(int eventId, string message)
        {
            // IsEnabled() is true once any listener has enabled this source. A null message
            // becomes an empty string on both paths.
            if (IsEnabled())
                WriteEvent(eventId, message ?? string.Empty);
            else // Mono's EventSource delivers nothing: hand the event to the listeners directly
                ObservableEventListener.Write(this, eventId, message ?? string.Empty);
        }
    }

    /// <summary>
    /// The keywords for the listeners (the same values as AppEventSource.Keywords).
    /// </summary>
    public class Keywords
    {
        /// <summary>
        /// These consts copy the nested class's values. Referencing assemblies compile the value
        /// in, so changing one means rebuilding those assemblies as well.
        /// </summary>
        public const EventKeywords Communication = AppEventSource.Keywords.Communication;
        public const EventKeywords UtilsServer = AppEventSource.Keywords.UtilsServer;
        public const EventKeywords ServerCommunication = AppEventSource.Keywords.ServerCommunication;
        public const EventKeywords ErrorInAutomapper = AppEventSource.Keywords.ErrorInAutomapper;
        public const EventKeywords Startup = AppEventSource.Keywords.Startup;
        public const EventKeywords FileDB = AppEventSource.Keywords.FileDB;
        public const EventKeywords ErrorLogging = AppEventSource.Keywords.ErrorLogging;
        public const EventKeywords GlobalApplication = AppEventSource.Keywords.GlobalApplication;
        public const EventKeywords Mesh = AppEventSource.Keywords.Mesh;
        public const EventKeywords Master = AppEventSource.Keywords.Master;
    }
}
