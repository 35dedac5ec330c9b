// Stand-in for Microsoft.Maps.MapControl.WPF (Bing Maps WPF control): Location and LocationCollection.
using System.Collections.ObjectModel;

namespace Microsoft.Maps.MapControl.WPF
{
    /// <summary>A geographic position in degrees (WGS 84).</summary>
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>An ordered list of locations (polyline vertices).</summary>
    public class LocationCollection : ObservableCollection<Location>
    {
    }
}
