// Stand-in for Microsoft.Maps.MapControl.WPF (Bing Maps WPF control): MapPolyline (and Polyline), drawn through the map's projection.
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using Microsoft.Maps.MapControl.WPF.Core;

namespace Microsoft.Maps.MapControl.WPF
{
    /// <summary>A line through Locations, redrawn whenever the map view changes.</summary>
    public class MapPolyline : FrameworkElement
    {
        public static readonly DependencyProperty LocationsProperty = DependencyProperty.Register("Locations", typeof(LocationCollection), typeof(MapPolyline),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnLocationsChanged));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(MapPolyline),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(MapPolyline),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public LocationCollection Locations
        {
            get { return (LocationCollection)GetValue(LocationsProperty); }
            set { SetValue(LocationsProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        private static void OnLocationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapPolyline shape = (MapPolyline)d;
            if (e.OldValue != null)
            {
                ((LocationCollection)e.OldValue).CollectionChanged -= shape.LocationsCollectionChanged;
            }
            if (e.NewValue != null)
            {
                ((LocationCollection)e.NewValue).CollectionChanged += shape.LocationsCollectionChanged;
            }
        }

        private void LocationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            MapCore map = MapLayer.FindMap(this);
            LocationCollection locations = Locations;
            if (map == null || locations == null || locations.Count < 2)
            {
                return;
            }
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(map.LocationToViewportPoint(locations[0]), false, false);
                for (int i = 1; i < locations.Count; i++)
                {
                    ctx.LineTo(map.LocationToViewportPoint(locations[i]), true, true);
                }
            }
            geometry.Freeze();
            Pen pen = Stroke == null ? null : new Pen(Stroke, StrokeThickness);
            drawingContext.DrawGeometry(null, pen, geometry);
        }
    }

    /// <summary>The name the client imports (using Polyline = Microsoft.Maps.MapControl.WPF.Polyline).</summary>
    public class Polyline : MapPolyline
    {
    }
}
