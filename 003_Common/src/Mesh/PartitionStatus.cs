namespace Common.Mesh
{
    public enum PartitionStatus : int
    {
        NotReaded = 0,
        None = 0,
        On = 1,
        Off = 2,
        OnStay = 3,
        OnSleep = 4,
        OnWaitExit = 5,

        OnTriggered = 6,
        OffTriggered = 7,
        OnStayTriggered = 8,
        OnSleepTriggered = 9,
        OnWaitExitTriggered = 10,

        LedNotRead = 11,
        LedOn = 12,
        LedOff = 13
    }
}
