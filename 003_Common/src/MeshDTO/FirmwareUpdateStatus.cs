namespace Common
{
    public enum FirmwareUpdateStatus : int
    {
        OK = 0,
        Sending = 1,
        Receiving = 2,

        // No transfer in progress: None (client) and Idle (server) are OK.
        None = OK,
        Idle = OK,
        // A radio sending firmware, polled by the server (UPDATING) or picked in the client (Selected).
        UPDATING = Sending,
        Selected = Sending,
        InProgress = Receiving
    }
}
