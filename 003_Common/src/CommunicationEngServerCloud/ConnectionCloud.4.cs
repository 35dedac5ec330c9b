namespace Common.CommunicationEngServerCloud
{
    public partial class ConnectionCloud
    {
    }
}
