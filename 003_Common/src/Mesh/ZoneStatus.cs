/*
 * Enumerates zone states as int codes: 0 to 17 are base states, the alias block reuses those
 * numbers, and 18 to 20 extend them.
 */
namespace Common.Mesh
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

        SetorPartNotRead = 10,
        SetorPartOn = 11,
        SetorPartOff = 12,
        SetorPartOnTriggered = 13,
        SetorPartOffTriggered = 14,

        LedNotRead = 15,
        LedOn = 16,
        LedOff = 17,

        // The client's names (its panel views): the numbers above where they name the same state.
        On = Opened,
        OnTriggered = OpenedTriggered,
        OnBypassed = OpenedBypassed,
        OnTriggBypassed = OpenedTriggByp,
        Off = Closed,
        OffTriggered = ClosedTriggered,
        OffBypassed = ClosedBypassed,
        OffTriggBypassed = ClosedTriggByp,
        OpenedTriggeredBypassed = OpenedTriggByp,
        ClosedTriggeredBypassed = ClosedTriggByp,
        SetOff = SetorPartOff,
        Set3 = SetorPartOn,
        // States only the client's views name.
        Set2 = 18,
        Set4 = 19,
        Set5 = 20
    }
}
