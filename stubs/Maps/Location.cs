// Stand-in for Microsoft.Maps.MapControl.WPF (Bing Maps WPF control): Location (with its XAML converter) and LocationCollection.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace Microsoft.Maps.MapControl.WPF
{
    /// <summary>A geographic position in degrees (WGS 84).</summary>
    [TypeConverter(typeof(LocationConverter))]
    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.#########},{1:0.#########}", Latitude, Longitude);
        }

        internal static Location Parse(string text)
        {
            string[] parts = text.Split(',');
            if (parts.Length != 2)
            {
                throw new FormatException("Location must be \"latitude,longitude\": " + text);
            }
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Reads "lat,lon" (XAML attribute form).</summary>
    public class LocationConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            return s != null ? Location.Parse(s.Trim()) : base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>An ordered list of locations (polyline vertices).</summary>
    public class LocationCollection : ObservableCollection<Location>
    {
    }
}
