// Stand-in for Syncfusion's SfChart (Syncfusion.SfChart.Wpf, namespace Syncfusion.UI.Xaml.Charts): a chart
// control that draws its column series (ItemsSource, XBindingPath, YBindingPath; one category per item),
// a value axis whose range covers the data, zero and the annotations, the category labels, and horizontal
// line annotations at Y1. Series and annotations take the chart's DataContext; the axes are only markers.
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
    /// <summary>A part of the chart (series, annotation): a change of any of its properties redraws the chart.</summary>
    public abstract class ChartElement : FrameworkElement
    {
        internal SfChart Chart { get; set; }

        protected static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ChartElement)d).Chart?.InvalidateVisual();
        }
    }

    /// <summary>
    /// The axis classes are empty in this stub and SfChart never reads PrimaryAxis or
    /// SecondaryAxis; the value range always comes from the data, zero and the annotations.
    /// Syncfusion's axes carry settings of their own, such as Header, that shape what the chart
    /// draws.
    /// </summary>
    public abstract class ChartAxis
    {
    }

    public class CategoryAxis : ChartAxis
    {
    }

    public class NumericalAxis : ChartAxis
    {
    }

    public class ColumnSeries : ChartElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ColumnSeries),
            new PropertyMetadata(null, OnItemsSourceChanged));
        public static readonly DependencyProperty XBindingPathProperty = DependencyProperty.Register("XBindingPath", typeof(string), typeof(ColumnSeries), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty YBindingPathProperty = DependencyProperty.Register("YBindingPath", typeof(string), typeof(ColumnSeries), new PropertyMetadata(null, Redraw));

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

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColumnSeries series = (ColumnSeries)d;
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

    /// <summary>A red line across the plot at the value Y1, labelled with Text.</summary>
    public class HorizontalLineAnnotation : ChartElement
    {
        public static readonly DependencyProperty Y1Property = DependencyProperty.Register("Y1", typeof(object), typeof(HorizontalLineAnnotation), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(object), typeof(HorizontalLineAnnotation), new PropertyMetadata(null, Redraw));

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

    [ContentProperty("Series")]
    public class SfChart : Control
    {
        /// <summary>
        /// Series colours come from this fixed list of four brushes, cycling by series index.
        /// Syncfusion's chart instead takes them from its Palette setting or a series' Interior.
        /// </summary>
        private static readonly Brush[] Palette = { Brushes.SteelBlue, Brushes.DarkOrange, Brushes.SeaGreen, Brushes.MediumPurple };

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(SfChart),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private readonly ObservableCollection<ColumnSeries> series = new ObservableCollection<ColumnSeries>();
        private readonly ObservableCollection<HorizontalLineAnnotation> annotations = new ObservableCollection<HorizontalLineAnnotation>();

        public SfChart()
        {
            Series.CollectionChanged += PartsChanged;
            Annotations.CollectionChanged += PartsChanged;
        }

        public ObservableCollection<ColumnSeries> Series
        {
            get { return series; }
        }

        public ObservableCollection<HorizontalLineAnnotation> Annotations
        {
            get { return annotations; }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ChartAxis PrimaryAxis { get; set; }

        public ChartAxis SecondaryAxis { get; set; }

        protected override IEnumerator LogicalChildren
        {
            get { return Series.Cast<object>().Concat(Annotations).GetEnumerator(); }
        }

        private void PartsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ChartElement old in e.OldItems ?? new ChartElement[0])
            {
                if (old.Chart == this)
                {
                    old.Chart = null;
                    RemoveLogicalChild(old);
                }
            }
            foreach (ChartElement added in e.NewItems ?? new ChartElement[0])
            {
                added.Chart = this;
                AddLogicalChild(added);
                if (added.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue)
                {
                    added.SetBinding(DataContextProperty, new Binding("DataContext") { Source = this });
                }
            }
            InvalidateVisual();
        }

        /// <summary>Reads a dotted property path from an item (properties through TypeDescriptor).</summary>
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
                value = pd == null ? null : pd.GetValue(value);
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
            double bottom = 6 + FontSize * 1.5;
            Rect plot = new Rect(50, top + 4, Math.Max(0, ActualWidth - 60), Math.Max(0, ActualHeight - top - 4 - bottom));
            if (plot.Width < 10 || plot.Height < 10)
            {
                return;
            }

            List<List<KeyValuePair<string, double>>> data = Series.Select(s => s.Points()).ToList();
            List<double> values = data.SelectMany(p => p.Select(v => v.Value)).Concat(Annotations.Select(a => a.Y1Value).Where(v => v.HasValue).Select(v => v.Value)).ToList();
            double min = Math.Min(0, values.Count > 0 ? values.Min() : 0), max = Math.Max(0, values.Count > 0 ? values.Max() : 1);
            if (max > min)
            {
                max += (max - min) * 0.05;
            }
            else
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
            double slot = categories == 0 ? 0 : plot.Width / categories;
            double baseline = toY(0);
            for (int c = 0; c < categories; c++)
            {
                string name = data.Where(p => p.Count > c).Select(p => p[c].Key).FirstOrDefault() ?? "";
                FormattedText label = Text(name, FontSize * 0.9, fore);
                label.MaxTextWidth = Math.Max(1, slot);
                label.MaxLineCount = 1;
                label.Trimming = TextTrimming.CharacterEllipsis;
                dc.DrawText(label, new Point(plot.Left + c * slot + Math.Max(0, (slot - label.Width) / 2), plot.Bottom + 3));
            }
            double width = Series.Count == 0 ? 0 : slot * 0.7 / Series.Count;
            for (int s = 0; s < Series.Count; s++)
            {
                for (int c = 0; c < data[s].Count; c++)
                {
                    double x = plot.Left + c * slot + slot * 0.15 + s * width;
                    double y = toY(data[s][c].Value);
                    dc.DrawRectangle(Palette[s % Palette.Length], null, new Rect(x, Math.Min(y, baseline), width, Math.Abs(baseline - y)));
                }
            }
            foreach (HorizontalLineAnnotation line in Annotations)
            {
                double? v = line.Y1Value;
                if (!v.HasValue)
                {
                    continue;
                }
                // Every annotation is drawn as a one-pixel red line with red text. Syncfusion's
                // HorizontalLineAnnotation uses its own Stroke and StrokeThickness.
                dc.DrawLine(new Pen(Brushes.Red, 1), new Point(plot.Left, toY(v.Value)), new Point(plot.Right, toY(v.Value)));
                if (line.Text != null)
                {
                    FormattedText text = Text(line.Text, FontSize * 0.9, Brushes.Red);
                    dc.DrawText(text, new Point(plot.Right - text.Width - 2, toY(v.Value) - text.Height - 1));
                }
            }
        }
    }
}
