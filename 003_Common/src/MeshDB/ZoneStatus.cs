/*
 * Zone states as ints, grouped in ranges; NotReaded and NotRead both equal zero, so they compare
 * equal.
 */
namespace Common.MeshDB
{
    public enum ZoneStatus : int
    {
        NotReaded = 0,
        NotRead = 0,
        Opened = 1,
        Closed = 2,
        Triggered = 3,

        OpenedTriggered = 4,
        ClosedTriggered = 5,

        OpenedBypassed = 6,
        ClosedBypassed = 7,

        OpenedTriggByp = 8,
        ClosedTriggByp = 9,

        /// <summary>
        /// Values 10–14 are SetorPart states and 15–17 are LED states.
        /// </summary>
        SetorPartNotRead = 10,
        SetorPartOn = 11,
        SetorPartOff = 12,
        SetorPartOnTriggered = 13,
        SetorPartOffTriggered = 14,

        LedNotRead = 15,
        LedOn = 16,
        LedOff = 17
    }
}
