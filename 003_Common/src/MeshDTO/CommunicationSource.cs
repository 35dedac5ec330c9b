/*
 * Int codes naming a communication channel; zero means the source is unknown.
 */
namespace Common
{
    public enum CommunicationSource : int
    {
        Unknown = 0,
        Serial = 1,
        Ethernet = 2,
        GPRS = 3,
        Extended = 4
    }
}
