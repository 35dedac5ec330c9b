// Stand-in for EnterpriseLibrary Semantic Logging's IEventTextFormatter.
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters
{
    public interface IEventTextFormatter
    {
        void WriteEvent(EventEntry eventEntry, TextWriter writer);
    }
}
