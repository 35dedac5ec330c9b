// Stand-in for Microsoft.Maps.MapControl.WPF (Bing Maps WPF control): MapLayer and PositionOrigin.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Maps.MapControl.WPF.Core;

namespace Microsoft.Maps.MapControl.WPF
{
    /// <summary>
    /// A panel over the whole map: a child with MapLayer.Position is placed at that location (its
    /// PositionOrigin point on it); a child without one, a layer or a map shape, fills the map.
    /// </summary>
    public class MapLayer : Panel
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.RegisterAttached("Position", typeof(Location), typeof(MapLayer),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        public static readonly DependencyProperty PositionOriginProperty = DependencyProperty.RegisterAttached("PositionOrigin", typeof(PositionOrigin), typeof(MapLayer),
            new FrameworkPropertyMetadata(PositionOrigin.TopLeft, FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static Location GetPosition(DependencyObject element)
        {
            return (Location)element.GetValue(PositionProperty);
        }

        public static void SetPosition(DependencyObject element, Location value)
        {
            element.SetValue(PositionProperty, value);
        }

        public static PositionOrigin GetPositionOrigin(DependencyObject element)
        {
            return (PositionOrigin)element.GetValue(PositionOriginProperty);
        }

        public static void SetPositionOrigin(DependencyObject element, PositionOrigin value)
        {
            element.SetValue(PositionOriginProperty, value);
        }

        /// <summary>Adds an element whose origin point is placed at a location.</summary>
        public void AddChild(UIElement element, Location location, PositionOrigin origin)
        {
            SetPositionOrigin(element, origin);
            SetPosition(element, location);
            Children.Add(element);
        }

        internal static MapCore FindMap(DependencyObject element)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is MapCore))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return (MapCore)parent;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size infinite = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(GetPosition(child) != null ? infinite : availableSize);
            }
            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            MapCore map = FindMap(this);
            foreach (UIElement child in InternalChildren)
            {
                Location location = GetPosition(child);
                if (location == null || map == null)
                {
                    child.Arrange(new Rect(finalSize));
                    continue;
                }
                Point p = map.LocationToViewportPoint(location);
                PositionOrigin origin = GetPositionOrigin(child);
                Size size = child.DesiredSize;
                child.Arrange(new Rect(p.X - origin.X * size.Width, p.Y - origin.Y * size.Height, size.Width, size.Height));
            }
            return finalSize;
        }
    }

    /// <summary>The point of an element (fractions of its width and height) that sits on its Location.</summary>
    public struct PositionOrigin
    {
        public PositionOrigin(double horizontalOrigin, double verticalOrigin)
        {
            X = horizontalOrigin;
            Y = verticalOrigin;
        }

        public double X { get; }
        public double Y { get; }

        /// <summary>
        /// This stub offers only TopLeft and Center as named origins, while the Bing Maps control's
        /// PositionOrigin also offers the others, such as TopRight, CenterLeft and BottomCenter.
        /// </summary>
        public static PositionOrigin TopLeft { get { return new PositionOrigin(0, 0); } }
        public static PositionOrigin Center { get { return new PositionOrigin(0.5, 0.5); } }
    }
}
