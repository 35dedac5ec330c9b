// Stand-in for Svg2Xaml: the fill, stroke and stroke-width of an SVG element, inherited from its parents,
// and the number and length syntax.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml.Linq;

namespace Svg2Xaml.Svg
{
    internal sealed class SvgStyle
    {
        internal static readonly SvgStyle Default = new SvgStyle { Fill = Colors.Black, StrokeWidth = 1 };

        public Color? Fill;
        public Color? Stroke;
        public double StrokeWidth;

        /// <summary>This style overridden by the element's fill, stroke and stroke-width attributes.</summary>
        public SvgStyle Apply(XElement element)
        {
            SvgStyle s = (SvgStyle)MemberwiseClone();
            string fill = (string)element.Attribute("fill"), stroke = (string)element.Attribute("stroke");
            if (fill != null)
            {
                s.Fill = ParseColor(fill, Fill);
            }
            if (stroke != null)
            {
                s.Stroke = ParseColor(stroke, Stroke);
            }
            s.StrokeWidth = Length((string)element.Attribute("stroke-width")) ?? StrokeWidth;
            return s;
        }

        public Brush FillBrush()
        {
            return Fill.HasValue ? new SolidColorBrush(Fill.Value) : null;
        }

        public Pen StrokePen()
        {
            return Stroke.HasValue && StrokeWidth > 0 ? new Pen(new SolidColorBrush(Stroke.Value), StrokeWidth) : null;
        }

        /// <summary>none gives null; an unreadable value (url(#...), currentColor) keeps the inherited one.</summary>
        private static Color? ParseColor(string value, Color? inherited)
        {
            value = value.Trim();
            if (value == "none")
            {
                return null;
            }
            try
            {
                return (Color)ColorConverter.ConvertFromString(value);
            }
            catch (FormatException)
            {
                return inherited;
            }
        }

        /// <summary>A number with an optional px unit; percentages and other units are not read.</summary>
        public static double? Length(string value)
        {
            Match m = Regex.Match(value ?? "", @"^\s*([-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)\s*(px)?\s*$");
            return m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : (double?)null;
        }

        public static double[] Numbers(string value)
        {
            return Regex.Matches(value ?? "", @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?").Cast<Match>()
                .Select(m => double.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
