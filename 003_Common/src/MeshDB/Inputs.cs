/*
 * Describes one device input by name, event number and zone, and turns its three-state trigger
 * flag into a brush and an icon for display binding.
 */
using Common.DBSupport;
using FontAwesome.WPF;
using System.Windows.Media;

namespace Common.MeshDB
{
    public class Inputs : GenericEntity
    {
        public Inputs(){} //Explicit constructor

        public Inputs(string deviceName, uint eventNumber, uint zoneNumber)
          {
              DeviceName = deviceName;
              Event = eventNumber;
              Zone = zoneNumber;
          }

        public virtual string DeviceName { get; set; }

        public virtual uint Event { get; set; }

        public virtual uint Zone { get; set; }

        /// <summary>
        /// Null means no trigger state is known; both derived properties below treat it the same as
        /// false.
        /// </summary>
        public virtual bool? isTriggered { get; set; }

        public virtual SolidColorBrush isTriggeredColor
        {
            get { return isTriggered == true ? Brushes.Red : Brushes.Black; }
        }

        public virtual FontAwesomeIcon isTriggeredIcon
        {
            get { return isTriggered == true ? FontAwesomeIcon.VolumeUp : FontAwesomeIcon.VolumeOff; }
        }
    }
}
