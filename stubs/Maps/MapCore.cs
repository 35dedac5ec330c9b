// Stand-in for Microsoft.Maps.MapControl.WPF (Bing Maps WPF control): MapCore and MapMode.
// No tiles are fetched: the map is a control whose children sit in a root MapLayer, a panel that places
// them by Location with a Web Mercator projection (256-pixel world at zoom 0). Like the real control, the
// children are not logical children of the map, so a routed event from a pin reaches the map's handlers
// with Source = the map. Pans with the left mouse button, zooms with the wheel.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Microsoft.Maps.MapControl.WPF.Core
{
    /// <summary>How the map is drawn (road or aerial); here it sets the map's background.</summary>
    public abstract class MapMode
    {
        internal abstract Brush Background { get; }
    }

    [ContentProperty("Children")]
    public class MapCore : Control
    {
        private readonly MapLayer rootLayer = new MapLayer();
        private Size viewSize;
        private const double TileSize = 256;
        private const double MaxLatitude = 85.05112878;
        private Point? dragStart;
        private Location dragCenter;

        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(Location), typeof(MapCore),
            new FrameworkPropertyMetadata(new Location(0, 0), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnViewChanged));
        public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register("ZoomLevel", typeof(double), typeof(MapCore),
            new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnViewChanged, CoerceZoomLevel));
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(MapMode), typeof(MapCore),
            new PropertyMetadata(null, OnModeChanged));

        public MapCore()
        {
            ClipToBounds = true;
            Focusable = true;
            Mode = new RoadMode();
            AddVisualChild(rootLayer);
        }

        /// <summary>The elements and layers shown on the map.</summary>
        public UIElementCollection Children
        {
            get { return rootLayer.Children; }
        }

        /// <summary>
        /// The root layer is reported as the map's only visual child, so a ControlTemplate set on
        /// this stub is never shown, unlike the real control, whose visuals come from its template.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return rootLayer;
        }

        public Location Center
        {
            get { return (Location)GetValue(CenterProperty); }
            set { SetValue(CenterProperty, value); }
        }

        public double ZoomLevel
        {
            get { return (double)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        public MapMode Mode
        {
            get { return (MapMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>Culture of the map labels (kept for the caller; no labels are drawn).</summary>
        public string Culture { get; set; }

        public void SetView(Location center, double zoomLevel)
        {
            Center = center;
            ZoomLevel = zoomLevel;
        }

        public Point LocationToViewportPoint(Location location)
        {
            double size = WorldSize;
            Point p = Project(location, size);
            Point c = Project(Center, size);
            return new Point(p.X - c.X + viewSize.Width / 2, p.Y - c.Y + viewSize.Height / 2);
        }

        public Location ViewportPointToLocation(Point viewportPoint)
        {
            return ToLocation(viewportPoint, Center);
        }

        private Location ToLocation(Point viewportPoint, Location center)
        {
            double size = WorldSize;
            Point c = Project(center, size);
            double x = c.X + viewportPoint.X - viewSize.Width / 2;
            double y = c.Y + viewportPoint.Y - viewSize.Height / 2;
            double lon = x / size * 360 - 180;
            double lat = Math.Atan(Math.Sinh(Math.PI - 2 * Math.PI * y / size)) * 180 / Math.PI;
            return new Location(lat, lon);
        }

        private double WorldSize
        {
            get { return TileSize * Math.Pow(2, ZoomLevel); }
        }

        private static Point Project(Location location, double size)
        {
            double lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, location.Latitude)) * Math.PI / 180;
            double sin = Math.Sin(lat);
            double x = (location.Longitude + 180) / 360 * size;
            double y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size;
            return new Point(x, y);
        }

        private static object CoerceZoomLevel(DependencyObject d, object value)
        {
            return Math.Max(1.0, Math.Min(21.0, (double)value));
        }

        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MapCore)d).RefreshView();
        }

        private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MapMode mode = e.NewValue as MapMode;
            if (mode != null)
            {
                ((MapCore)d).SetCurrentValue(BackgroundProperty, mode.Background);
                ((MapCore)d).InvalidateVisual();
            }
        }

        /// <summary>Re-places every child and redraws the shapes after a pan, zoom or resize.</summary>
        internal void RefreshView()
        {
            Refresh(rootLayer);
        }

        private static void Refresh(MapLayer layer)
        {
            layer.InvalidateArrange();
            foreach (UIElement child in layer.Children)
            {
                child.InvalidateVisual();
                if (child is MapLayer)
                {
                    Refresh((MapLayer)child);
                }
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            rootLayer.Measure(availableSize);
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            viewSize = finalSize;
            rootLayer.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            RefreshView();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Focus();
            dragStart = e.GetPosition(this);
            dragCenter = Center;
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragStart.HasValue && IsMouseCaptured)
            {
                Vector delta = e.GetPosition(this) - dragStart.Value;
                SetCurrentValue(CenterProperty, ToLocation(new Point(viewSize.Width / 2 - delta.X, viewSize.Height / 2 - delta.Y), dragCenter));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            dragStart = null;
            ReleaseMouseCapture();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Each wheel event moves exactly one zoom level about the current Center, whatever the
            // size of e.Delta (zoom 5 with a Delta of -240 becomes 4), whereas the real control
            // zooms toward the mouse pointer.
            SetCurrentValue(ZoomLevelProperty, ZoomLevel + (e.Delta > 0 ? 1 : -1));
            e.Handled = true;
        }
    }
}
