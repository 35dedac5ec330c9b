/*
 * Turns a partition's Status into a WPF brush and a hint string for display. Both properties
 * recompute from the public Status field on every read, so setting Status changes what they
 * return, though nothing here raises a change notification.
 */
using Common.Properties;
using System.Windows.Media;

namespace Common.MeshDB
{
    public class Partition
    {
        /// <summary>
        /// A plain field, not a property, so writes to it run no code.
        /// </summary>
        public PartitionStatus Status;
        /// <summary>
        /// Gray for None and LedNotRead, green for On, OnStay, OnSleep, OnWaitExit and LedOff,
        /// goldenrod for Off, and red for every Triggered status, LedOn and any value not tested.
        /// </summary>
        public Brush ColorStatus
        {
            get
            {
                // Tests run in order and the first match wins; a Status equal to none of the
                // listed values falls through to the final red.
                return Status == PartitionStatus.None ? Brushes.Gray :
                       Status == PartitionStatus.On ? Brushes.Green : Status == PartitionStatus.Off ? Brushes.Goldenrod :
                       Status == PartitionStatus.OnStay ? Brushes.Green :
                       Status == PartitionStatus.OnSleep ? Brushes.Green :
                       Status == PartitionStatus.OnWaitExit ? Brushes.Green :
                       Status == PartitionStatus.OnTriggered ? Brushes.Red :
                       Status == PartitionStatus.OffTriggered ? Brushes.Red :
                       Status == PartitionStatus.OnStayTriggered ? Brushes.Red :
                       Status == PartitionStatus.OnSleepTriggered ? Brushes.Red :
                       Status == PartitionStatus.LedNotRead ? Brushes.Gray :
                       Status == PartitionStatus.LedOn ? Brushes.Red :
                       Status == PartitionStatus.LedOff ? Brushes.Green : Brushes.Red;
            }
        }

        /// <summary>
        /// Each tested Status gets its own resource text, except None and LedNotRead, which share
        /// HintNotReaded.
        /// </summary>
        public string HintStatus
        {
            get
            {
                // Any Status matching no test ends on HintPartitionOnWaitExitTriggered, the only
                // case the chain does not name.
                return Status == PartitionStatus.None ? Resources.HintNotReaded :
                       Status == PartitionStatus.On ? Resources.HintPartitionOn : Status == PartitionStatus.Off ? Resources.HintPartitionOff :
                       Status == PartitionStatus.OnStay ? Resources.HintPartitionOnStay :
                       Status == PartitionStatus.OnSleep ? Resources.HintPartitionOnSleep :
                       Status == PartitionStatus.OnWaitExit ? Resources.HintPartitionOnWaitExit :
                       Status == PartitionStatus.OnTriggered ? Resources.HintPartitionOnTriggered :
                       Status == PartitionStatus.OffTriggered ? Resources.HintPartitionOffTriggered :
                       Status == PartitionStatus.OnStayTriggered ? Resources.HintPartitionOnStayTriggered :
                       Status == PartitionStatus.OnSleepTriggered ? Resources.HintPartitionOnSleepTriggered :
                       Status == PartitionStatus.LedNotRead ? Resources.HintNotReaded :
                       Status == PartitionStatus.LedOn ? Resources.HintLedOn :
                       Status == PartitionStatus.LedOff ? Resources.HintLedOff : Resources.HintPartitionOnWaitExitTriggered;
            }
        }

    }
}
