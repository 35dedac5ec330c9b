// Stand-in for Microsoft.Maps.MapControl.WPF (Bing Maps WPF control): Map, RoadMode, AerialMode.
using System.Windows.Media;
using Microsoft.Maps.MapControl.WPF.Core;

namespace Microsoft.Maps.MapControl.WPF
{
    /// <summary>The map control (see MapCore for what it draws).</summary>
    public class Map : MapCore
    {
    }

    public class RoadMode : MapMode
    {
        internal override Brush Background
        {
            get { return new SolidColorBrush(Color.FromRgb(0xE5, 0xE3, 0xDF)); }
        }
    }

    public class AerialMode : MapMode
    {
        private readonly bool labels;

        public AerialMode(bool labels)
        {
            this.labels = labels;
        }

        internal override Brush Background
        {
            get { return new SolidColorBrush(labels ? Color.FromRgb(0x3A, 0x46, 0x3A) : Color.FromRgb(0x2E, 0x3A, 0x2E)); }
        }
    }
}
