/*
 * Values 0–9 match Common.MeshDB.ZoneStatus, which also has SetorPart and LED entries.
 */
namespace Common.MeshDTO
{
    public enum ZoneStatus : int
    {
        NotReaded = 0,
        Opened = 1,
        Closed = 2,
        Triggered = 3,

        /// <summary>
        /// Values 4–9 combine opened or closed with triggered, bypassed, or both.
        /// </summary>
        OpenedTriggered = 4,
        ClosedTriggered = 5,

        OpenedBypassed = 6,
        ClosedBypassed = 7,

        OpenedTriggByp = 8,
        ClosedTriggByp = 9
    }
}
