// Stand-in for Syncfusion's SfChart (Syncfusion.SfChart.Wpf, namespace Syncfusion.UI.Xaml.Charts): a chart
// control that draws its column and line series (ItemsSource, XBindingPath, YBindingPath; one category per item),
// a value axis with its range (SecondaryAxis Minimum/Maximum, else from the data and the annotations), the
// category labels, and horizontal line annotations at Y1. Series, axes and annotations take the chart's DataContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.UI.Xaml.Charts")]

namespace Syncfusion.UI.Xaml.Charts
{
    /// <summary>A part of the chart (series, axis, annotation): a change of any of its properties redraws the chart.</summary>
    public abstract class ChartElement : FrameworkElement
    {
        internal SfChart Chart { get; set; }

        protected static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartElement)d).Chart?.InvalidateVisual();
        }
    }

    public abstract class ChartAxis : ChartElement
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ChartAxis), new PropertyMetadata(null, Redraw));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null, Redraw));

        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
    }

    public abstract class ChartSeries : ChartElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ChartSeries),
            new PropertyMetadata(null, OnItemsSourceChanged));
        public static readonly DependencyProperty XBindingPathProperty = DependencyProperty.Register("XBindingPath", typeof(string), typeof(ChartSeries), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty YBindingPathProperty = DependencyProperty.Register("YBindingPath", typeof(string), typeof(ChartSeries), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty InteriorProperty = DependencyProperty.Register("Interior", typeof(Brush), typeof(ChartSeries), new PropertyMetadata(null, Redraw));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string XBindingPath
        {
            get { return (string)GetValue(XBindingPathProperty); }
            set { SetValue(XBindingPathProperty, value); }
        }

        public string YBindingPath
        {
            get { return (string)GetValue(YBindingPathProperty); }
            set { SetValue(YBindingPathProperty, value); }
        }

        public Brush Interior
        {
            get { return (Brush)GetValue(InteriorProperty); }
            set { SetValue(InteriorProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartSeries series = (ChartSeries)d;
            if (e.OldValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= series.ItemsChanged;
            }
            if (e.NewValue is INotifyCollectionChanged)
            {
                ((INotifyCollectionChanged)e.NewValue).CollectionChanged += series.ItemsChanged;
            }
            Redraw(d, e);
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Chart?.InvalidateVisual();
        }

        /// <summary>The (x label, y) points; an item whose y is not a number is skipped.</summary>
        internal List<KeyValuePair<string, double>> Points()
        {
            List<KeyValuePair<string, double>> points = new List<KeyValuePair<string, double>>();
            if (ItemsSource == null)
            {
                return points;
            }
            foreach (object item in ItemsSource)
            {
                object y = SfChart.ReadPath(item, YBindingPath);
                double v;
                if (y != null && double.TryParse(Convert.ToString(y, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                {
                    points.Add(new KeyValuePair<string, double>(Convert.ToString(SfChart.ReadPath(item, XBindingPath), CultureInfo.CurrentCulture) ?? "", v));
                }
            }
            return points;
        }
    }

    public class ColumnSeries : ChartSeries
    {
    }

    public class LineSeries : ChartSeries
    {
    }

    public abstract class Annotation : ChartElement
    {
        public static readonly DependencyProperty Y1Property = DependencyProperty.Register("Y1", typeof(object), typeof(Annotation), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(object), typeof(Annotation), new PropertyMetadata(null, Redraw));

        public object Y1
        {
            get { return GetValue(Y1Property); }
            set { SetValue(Y1Property, value); }
        }

        public object Text
        {
            get { return GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        internal double? Y1Value
        {
            get
            {
                double v;
                return Y1 != null && double.TryParse(Convert.ToString(Y1, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : (double?)null;
            }
        }
    }

    /// <summary>A line across the plot at the value Y1.</summary>
    public class HorizontalLineAnnotation : Annotation
    {
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(HorizontalLineAnnotation), new PropertyMetadata(Brushes.Red, Redraw));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(HorizontalLineAnnotation), new PropertyMetadata(1.0, Redraw));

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
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class AnnotationCollection : ObservableCollection<Annotation>
    {
    }

    [ContentProperty("Series")]
    public class SfChart : Control
    {
        private static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.DarkOrange, Brushes.SeaGreen, Brushes.MediumPurple };

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(SfChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty PrimaryAxisProperty = DependencyProperty.Register("PrimaryAxis", typeof(ChartAxis), typeof(SfChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnAxisChanged));
        public static readonly DependencyProperty SecondaryAxisProperty = DependencyProperty.Register("SecondaryAxis", typeof(ChartAxis), typeof(SfChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnAxisChanged));

        private readonly ChartSeriesCollection series = new ChartSeriesCollection();
        private readonly AnnotationCollection annotations = new AnnotationCollection();

        public SfChart()
        {
            Series.CollectionChanged += PartsChanged;
            Annotations.CollectionChanged += PartsChanged;
        }

        public ChartSeriesCollection Series
        {
            get { return series; }
        }

        public AnnotationCollection Annotations
        {
            get { return annotations; }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ChartAxis PrimaryAxis
        {
            get { return (ChartAxis)GetValue(PrimaryAxisProperty); }
            set { SetValue(PrimaryAxisProperty, value); }
        }

        public ChartAxis SecondaryAxis
        {
            get { return (ChartAxis)GetValue(SecondaryAxisProperty); }
            set { SetValue(SecondaryAxisProperty, value); }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return Series.Cast<object>().Concat(Annotations).Concat(new object[] { PrimaryAxis, SecondaryAxis }.Where(a => a != null)).GetEnumerator(); }
        }

        private static void OnAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SfChart chart = (SfChart)d;
            chart.Release(e.OldValue as ChartElement);
            chart.Adopt(e.NewValue as ChartElement);
        }

        private void PartsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ChartElement old in e.OldItems ?? new ChartElement[0])
            {
                Release(old);
            }
            foreach (ChartElement added in e.NewItems ?? new ChartElement[0])
            {
                Adopt(added);
            }
            InvalidateVisual();
        }

        private void Adopt(ChartElement element)
        {
            if (element == null)
            {
                return;
            }
            element.Chart = this;
            AddLogicalChild(element);
            if (element.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue)
            {
                element.SetBinding(DataContextProperty, new Binding("DataContext") { Source = this });
            }
        }

        private void Release(ChartElement element)
        {
            if (element != null && element.Chart == this)
            {
                element.Chart = null;
                RemoveLogicalChild(element);
            }
        }

        /// <summary>Reads a dotted property path from an item (properties through TypeDescriptor, else public fields).</summary>
        internal static object ReadPath(object item, string path)
        {
            object value = item;
            foreach (string name in (path ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null)
                {
                    return null;
                }
                PropertyDescriptor pd = TypeDescriptor.GetProperties(value)[name];
                System.Reflection.FieldInfo field = pd == null ? value.GetType().GetField(name) : null;
                value = pd != null ? pd.GetValue(value) : field != null ? field.GetValue(value) : null;
            }
            return value;
        }

        private FormattedText Text(object content, double size, Brush brush)
        {
            return new FormattedText(Convert.ToString(content, CultureInfo.CurrentCulture) ?? "", CultureInfo.CurrentCulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), size, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Background ?? Brushes.Transparent, null, new Rect(RenderSize));
            Brush fore = Foreground ?? Brushes.Black;
            Pen axisPen = new Pen(fore, 1);
            double top = 4;
            if (Header != null)
            {
                FormattedText header = Text(Header, FontSize + 2, fore);
                dc.DrawText(header, new Point(Math.Max(0, (ActualWidth - header.Width) / 2), top));
                top += header.Height + 4;
            }
            if (SecondaryAxis != null && SecondaryAxis.Header != null)
            {
                FormattedText axisHeader = Text(SecondaryAxis.Header, FontSize, fore);
                dc.DrawText(axisHeader, new Point(4, top));
                top += axisHeader.Height + 2;
            }
            double bottom = 6 + FontSize * 1.5 + (PrimaryAxis != null && PrimaryAxis.Header != null ? FontSize * 1.5 : 0);
            Rect plot = new Rect(50, top + 4, Math.Max(0, ActualWidth - 60), Math.Max(0, ActualHeight - top - 4 - bottom));
            if (plot.Width < 10 || plot.Height < 10)
            {
                return;
            }

            List<List<KeyValuePair<string, double>>> data = Series.Select(s => s.Points()).ToList();
            List<double> values = data.SelectMany(p => p.Select(v => v.Value)).Concat(Annotations.Select(a => a.Y1Value).Where(v => v.HasValue).Select(v => v.Value)).ToList();
            NumericalAxis valueAxis = SecondaryAxis as NumericalAxis;
            double min = values.Count > 0 ? values.Min() : 0, max = values.Count > 0 ? values.Max() : 1;
            if (Series.OfType<ColumnSeries>().Any())
            {
                min = Math.Min(min, 0);
                max = Math.Max(max, 0);
            }
            if (max > min)
            {
                max += (max - min) * 0.05;
            }
            min = valueAxis?.Minimum ?? min;
            max = valueAxis?.Maximum ?? max;
            if (max <= min)
            {
                max = min + 1;
            }
            Func<double, double> toY = v => plot.Bottom - (Math.Max(min, Math.Min(max, v)) - min) / (max - min) * plot.Height;

            for (int t = 0; t <= 4; t++)
            {
                double v = min + (max - min) * t / 4;
                FormattedText label = Text(v.ToString("0.##", CultureInfo.CurrentCulture), FontSize * 0.9, fore);
                dc.DrawText(label, new Point(plot.Left - label.Width - 4, toY(v) - label.Height / 2));
                dc.DrawLine(axisPen, new Point(plot.Left - 3, toY(v)), new Point(plot.Left, toY(v)));
            }
            dc.DrawLine(axisPen, plot.TopLeft, plot.BottomLeft);
            dc.DrawLine(axisPen, plot.BottomLeft, plot.BottomRight);

            int categories = data.Count == 0 ? 0 : data.Max(p => p.Count);
            int columnSeries = Series.OfType<ColumnSeries>().Count();
            double slot = categories == 0 ? 0 : plot.Width / categories;
            double baseline = toY(Math.Max(min, Math.Min(max, 0)));
            for (int c = 0; c < categories; c++)
            {
                string name = data.Where(p => p.Count > c).Select(p => p[c].Key).FirstOrDefault() ?? "";
                FormattedText label = Text(name, FontSize * 0.9, fore);
                label.MaxTextWidth = Math.Max(1, slot);
                label.MaxLineCount = 1;
                label.Trimming = TextTrimming.CharacterEllipsis;
                dc.DrawText(label, new Point(plot.Left + c * slot + Math.Max(0, (slot - label.Width) / 2), plot.Bottom + 3));
            }
            int columnIndex = 0;
            for (int s = 0; s < Series.Count; s++)
            {
                Brush brush = Series[s].Interior ?? Palette[s % Palette.Length];
                List<KeyValuePair<string, double>> points = data[s];
                if (Series[s] is ColumnSeries)
                {
                    double width = slot * 0.7 / columnSeries;
                    for (int c = 0; c < points.Count; c++)
                    {
                        double x = plot.Left + c * slot + slot * 0.15 + columnIndex * width;
                        double y = toY(points[c].Value);
                        dc.DrawRectangle(brush, null, new Rect(x, Math.Min(y, baseline), width, Math.Abs(baseline - y)));
                    }
                    columnIndex++;
                }
                else
                {
                    Pen pen = new Pen(brush, 2);
                    for (int c = 0; c < points.Count; c++)
                    {
                        Point p = new Point(plot.Left + (c + 0.5) * slot, toY(points[c].Value));
                        if (c > 0)
                        {
                            dc.DrawLine(pen, new Point(plot.Left + (c - 0.5) * slot, toY(points[c - 1].Value)), p);
                        }
                        dc.DrawEllipse(brush, null, p, 2.5, 2.5);
                    }
                }
            }
            foreach (HorizontalLineAnnotation line in Annotations.OfType<HorizontalLineAnnotation>())
            {
                double? v = line.Y1Value;
                if (!v.HasValue || v < min || v > max)
                {
                    continue;
                }
                dc.DrawLine(new Pen(line.Stroke ?? Brushes.Red, line.StrokeThickness), new Point(plot.Left, toY(v.Value)), new Point(plot.Right, toY(v.Value)));
                if (line.Text != null)
                {
                    FormattedText text = Text(line.Text, FontSize * 0.9, line.Stroke ?? Brushes.Red);
                    dc.DrawText(text, new Point(plot.Right - text.Width - 2, toY(v.Value) - text.Height - 1));
                }
            }
            if (PrimaryAxis != null && PrimaryAxis.Header != null)
            {
                FormattedText axisHeader = Text(PrimaryAxis.Header, FontSize, fore);
                dc.DrawText(axisHeader, new Point(plot.Left + Math.Max(0, (plot.Width - axisHeader.Width) / 2), ActualHeight - axisHeader.Height - 2));
            }
        }
    }
}
