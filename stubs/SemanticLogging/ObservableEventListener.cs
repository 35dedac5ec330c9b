// Stand-in for EnterpriseLibrary Semantic Logging's ObservableEventListener: an EventListener that hands each event, as an
// EventEntry, to its observers (the sinks).
using System;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    public sealed class ObservableEventListener : EventListener, IObservable<EventEntry>
    {
        static readonly List<ObservableEventListener> listeners = new List<ObservableEventListener>();
        readonly List<IObserver<EventEntry>> observers = new List<IObserver<EventEntry>>();
        readonly Dictionary<EventSource, Tuple<EventLevel, EventKeywords>> enabled = new Dictionary<EventSource, Tuple<EventLevel, EventKeywords>>();

        public new void EnableEvents(EventSource eventSource, EventLevel level, EventKeywords matchAnyKeyword)
        {
            base.EnableEvents(eventSource, level, matchAnyKeyword);
            lock (listeners)
            {
                enabled[eventSource] = Tuple.Create(level, matchAnyKeyword);
                if (!listeners.Contains(this))
                    listeners.Add(this);
            }
        }

        public IDisposable Subscribe(IObserver<EventEntry> observer)
        {
            lock (observers)
                observers.Add(observer);
            return new Unsubscriber(this, observer);
        }

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            Publish(EventEntry.Create(eventData));
        }

        // Mono's EventSource and EventListener deliver nothing (their WriteEvent and EnableEvents are empty). An EventSource may
        // hand each event here as well: it reaches the listeners that enabled the source, by level and keywords, only while the
        // runtime itself is not delivering the source's events (IsEnabled() false), so no event arrives twice.
        public static void Write(EventSource eventSource, int eventId, params object[] payload)
        {
            if (eventSource == null || eventSource.IsEnabled())
                return;
            // The event's level, keywords, name and message template come from the source method
            // whose Event attribute has this id; with no such method the event gets LogAlways, no
            // keywords, a null name and a null FormattedMessage.
            MethodInfo method = eventSource.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.GetCustomAttribute<EventAttribute>()?.EventId == eventId);
            EventAttribute attribute = method?.GetCustomAttribute<EventAttribute>();
            EventLevel level = attribute?.Level ?? EventLevel.LogAlways;
            EventKeywords keywords = attribute?.Keywords ?? EventKeywords.None;
            EventEntry entry = null;
            ObservableEventListener[] current;
            lock (listeners)
                current = listeners.ToArray();
            foreach (ObservableEventListener listener in current)
            {
                Tuple<EventLevel, EventKeywords> filter;
                lock (listeners)
                    if (!listener.enabled.TryGetValue(eventSource, out filter))
                        continue;
                // A listener enabled at LogAlways, or with no keywords, takes every level or
                // keyword, as EventListener filters do; an event at LogAlways or without keywords
                // passes any filter.
                if (level != EventLevel.LogAlways && filter.Item1 != EventLevel.LogAlways && level > filter.Item1)
                    continue;
                if (keywords != EventKeywords.None && filter.Item2 != EventKeywords.None && (keywords & filter.Item2) == 0)
                    continue;
                entry = entry ?? EventEntry.Create(eventId, method?.Name, level, attribute?.Message, payload);
                listener.Publish(entry);
            }
        }

        void Publish(EventEntry entry)
        {
            IObserver<EventEntry>[] current;
            lock (observers)
                current = observers.ToArray();
            foreach (IObserver<EventEntry> observer in current)
                observer.OnNext(entry);
        }

        sealed class Unsubscriber : IDisposable
        {
            readonly ObservableEventListener owner;
            readonly IObserver<EventEntry> observer;

            public Unsubscriber(ObservableEventListener owner, IObserver<EventEntry> observer)
            {
                this.owner = owner;
                this.observer = observer;
            }

            public void Dispose()
            {
                lock (owner.observers)
                    owner.observers.Remove(observer);
            }
        }
    }
}
