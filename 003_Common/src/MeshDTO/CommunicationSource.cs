namespace Common.MeshDTO
{
    public enum CommunicationSource : int
    {
        Unknown = 0,
        Serial = 1,
        Ethernet = 2
    }
}
