// Stand-in for EnterpriseLibrary Semantic Logging's RollFileExistsBehavior and RollInterval (rolling flat file sink):
// the values the callers pass.
namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Sinks
{
    public enum RollFileExistsBehavior
    {
        Increment
    }

    public enum RollInterval
    {
        Week,
        Month
    }
}
