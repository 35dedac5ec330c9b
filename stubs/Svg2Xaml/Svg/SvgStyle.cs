// Stand-in for Svg2Xaml: the presentation attributes of an SVG element (fill, stroke, opacity...),
// inherited from its parents, and the number, length and transform syntax.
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
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static readonly SvgStyle Default = new SvgStyle { Fill = Colors.Black, Stroke = null, StrokeWidth = 1, FillOpacity = 1, StrokeOpacity = 1, Opacity = 1 };

        public Color? Fill;
        public Color? Stroke;
        public double StrokeWidth, FillOpacity, StrokeOpacity, Opacity;
        public bool EvenOdd;

        /// <summary>This style overridden by the element's attributes and its style="..." declarations.</summary>
        public SvgStyle Apply(XElement element)
        {
            SvgStyle s = (SvgStyle)MemberwiseClone();
            s.Opacity = 1;
            foreach (XAttribute a in element.Attributes())
            {
                s.Set(a.Name.LocalName, a.Value);
            }
            string style = (string)element.Attribute("style");
            if (style != null)
            {
                foreach (string decl in style.Split(';'))
                {
                    int colon = decl.IndexOf(':');
                    if (colon > 0)
                    {
                        s.Set(decl.Substring(0, colon).Trim(), decl.Substring(colon + 1).Trim());
                    }
                }
            }
            return s;
        }

        private void Set(string name, string value)
        {
            switch (name)
            {
                case "fill": Fill = ParseColor(value, Fill); break;
                case "stroke": Stroke = ParseColor(value, Stroke); break;
                case "stroke-width": StrokeWidth = Length(value) ?? StrokeWidth; break;
                case "fill-opacity": FillOpacity = Length(value) ?? FillOpacity; break;
                case "stroke-opacity": StrokeOpacity = Length(value) ?? StrokeOpacity; break;
                case "opacity": Opacity = Length(value) ?? Opacity; break;
                case "fill-rule": EvenOdd = value.Trim() == "evenodd"; break;
            }
        }

        public Brush FillBrush()
        {
            return Fill.HasValue ? new SolidColorBrush(Fill.Value) { Opacity = FillOpacity * Opacity } : null;
        }

        public Pen StrokePen()
        {
            return Stroke.HasValue && StrokeWidth > 0 ? new Pen(new SolidColorBrush(Stroke.Value) { Opacity = StrokeOpacity * Opacity }, StrokeWidth) : null;
        }

        /// <summary>none gives null; an unreadable value (url(#...), currentColor) keeps the inherited one.</summary>
        private static Color? ParseColor(string value, Color? inherited)
        {
            value = value.Trim();
            if (value == "none")
            {
                return null;
            }
            Match rgb = Regex.Match(value, @"^rgb\(\s*([\d.]+)(%?)\s*,\s*([\d.]+)(%?)\s*,\s*([\d.]+)(%?)\s*\)$");
            if (rgb.Success)
            {
                Func<int, byte> c = i => (byte)Math.Round(Math.Min(255, double.Parse(rgb.Groups[i].Value, Inv) * (rgb.Groups[i + 1].Value == "%" ? 2.55 : 1)));
                return Color.FromRgb(c(1), c(3), c(5));
            }
            if (Regex.IsMatch(value, "^#[0-9a-fA-F]{3}$"))
            {
                value = "#" + value[1] + value[1] + value[2] + value[2] + value[3] + value[3];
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

        public static double? Length(XAttribute attribute)
        {
            return attribute == null ? (double?)null : Length(attribute.Value);
        }

        /// <summary>A number with an optional px unit; percentages and other units are not read.</summary>
        public static double? Length(string value)
        {
            Match m = Regex.Match(value ?? "", @"^\s*([-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?)\s*(px)?\s*$");
            return m.Success ? double.Parse(m.Groups[1].Value, Inv) : (double?)null;
        }

        public static double[] Numbers(string value)
        {
            return Regex.Matches(value ?? "", @"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?").Cast<Match>().Select(m => double.Parse(m.Value, Inv)).ToArray();
        }

        /// <summary>matrix, translate, scale, rotate, skewX and skewY, applied left to right.</summary>
        public static Transform ParseTransform(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            Matrix total = Matrix.Identity;
            foreach (Match m in Regex.Matches(value, @"(\w+)\s*\(([^)]*)\)"))
            {
                double[] a = Numbers(m.Groups[2].Value);
                Matrix t = Matrix.Identity;
                switch (m.Groups[1].Value)
                {
                    case "matrix": if (a.Length == 6) t = new Matrix(a[0], a[1], a[2], a[3], a[4], a[5]); break;
                    case "translate": if (a.Length > 0) t.Translate(a[0], a.Length > 1 ? a[1] : 0); break;
                    case "scale": if (a.Length > 0) t.Scale(a[0], a.Length > 1 ? a[1] : a[0]); break;
                    case "rotate": if (a.Length == 1) t.Rotate(a[0]); else if (a.Length == 3) t.RotateAt(a[0], a[1], a[2]); break;
                    case "skewX": if (a.Length == 1) t.Skew(a[0], 0); break;
                    case "skewY": if (a.Length == 1) t.Skew(0, a[0]); break;
                }
                total = t * total;
            }
            return new MatrixTransform(total);
        }
    }
}
