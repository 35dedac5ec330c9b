namespace Common.MeshDTO
{
    public enum FirmwareUpdateStatus : int
    {
        OK = 0,
        Sending = 1,
        Receiving = 2
    }
}
