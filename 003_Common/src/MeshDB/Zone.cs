/*
 * Maps a zone's status to a display brush and a localized hint text, each through a single
 * conditional chain over the status enum. The two chains list different subsets of statuses. A
 * value can therefore have its own hint but take the color fallback, as the SetorPart statuses do.
 */
using Common.Properties;

namespace Common.MeshDB
{
    public class Zone
    {
        public ZoneStatus Status;

        public System.Windows.Media.Brush ColorStatus
        {
            get
            {
                // Each status is tested for equality once, so the order of the tests changes no
                // result. Triggered variants, bypassed or not, give Red. Bypassed-only gives Blue,
                // Opened gives Goldenrod, Closed and LedOff give Green, and the two not-read
                // states give Gray. Any status not named, such as SetorPartOn, falls through to
                // Red.
                return
                        Status == ZoneStatus.NotRead ? System.Windows.Media.Brushes.Gray :
                        Status == ZoneStatus.Opened ? System.Windows.Media.Brushes.Goldenrod :
                        Status == ZoneStatus.OpenedTriggered ? System.Windows.Media.Brushes.Red :
                        Status == ZoneStatus.OpenedBypassed ? System.Windows.Media.Brushes.Blue :
                        Status == ZoneStatus.OpenedTriggByp ? System.Windows.Media.Brushes.Red :
                        Status == ZoneStatus.ClosedBypassed ? System.Windows.Media.Brushes.Blue :
                        Status == ZoneStatus.ClosedTriggered ? System.Windows.Media.Brushes.Red :
                        Status == ZoneStatus.ClosedTriggByp ? System.Windows.Media.Brushes.Red :
                        Status == ZoneStatus.LedNotRead ? System.Windows.Media.Brushes.Gray :
                        Status == ZoneStatus.LedOn ? System.Windows.Media.Brushes.Red :
                        Status == ZoneStatus.LedOff ? System.Windows.Media.Brushes.Green :
                        Status == ZoneStatus.Closed ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
            }
        }

        public string HintStatus
        {
            get
            {
                // Each listed status gets its own hint, while SetorPartNotRead and LedNotRead
                // reuse the not-read hint. Any status not named falls through to
                // HintZoneTriggered.
                return
                        Status == ZoneStatus.NotRead ? Resources.HintNotReaded :
                        Status == ZoneStatus.Opened ? Resources.HintZoneOpen :
                        Status == ZoneStatus.Closed ? Resources.HintZoneClosed :
                        Status == ZoneStatus.ClosedBypassed ? Resources.HintZoneClosedBypassed :
                        Status == ZoneStatus.ClosedTriggByp ? Resources.HintZoneClosedTriggByp :
                        Status == ZoneStatus.ClosedTriggered ? Resources.HintZoneClosedTriggered :
                        Status == ZoneStatus.OpenedTriggered ? Resources.HintZoneOpenedTriggered :
                        Status == ZoneStatus.OpenedBypassed ? Resources.HintZoneOpenedBypassed :
                        Status == ZoneStatus.OpenedTriggByp ? Resources.HintZoneOpenedTriggByp :
                        Status == ZoneStatus.SetorPartNotRead ? Resources.HintNotReaded :
                        Status == ZoneStatus.SetorPartOn ? Resources.HintSetorPartOn :
                        Status == ZoneStatus.SetorPartOff ? Resources.HintSetorPartOff :
                        Status == ZoneStatus.SetorPartOnTriggered ? Resources.HintSetorPartOnTriggered :
                        Status == ZoneStatus.SetorPartOffTriggered ? Resources.HintSetorPartOffTriggered :
                        Status == ZoneStatus.LedNotRead ? Resources.HintNotReaded :
                        Status == ZoneStatus.LedOn ? Resources.HintLedOn :
                        Status == ZoneStatus.LedOff ? Resources.HintLedOff : Resources.HintZoneTriggered;
            }
        }
    }
}
