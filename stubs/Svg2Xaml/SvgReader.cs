// Stand-in for Svg2Xaml (SvgReader.Load): reads a simple SVG file into an unfrozen DrawingImage.
// Each element becomes one drawing, in document order: <svg> the DrawingImage's root DrawingGroup (with the
// viewBox transform), <g> a nested DrawingGroup, and path/rect/circle/ellipse/line/polyline/polygon a
// GeometryDrawing whose Brush (fill) and Pen (stroke) can be replaced. A GeometryDrawing with a transparent
// brush over the viewport is appended last to the root, so the image keeps the SVG's size.
// Gradients, <use>, <defs>, text and CSS classes are not read.
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Svg2Xaml.Svg;

namespace Svg2Xaml
{
    public static class SvgReader
    {
        private static readonly XNamespace SvgNs = "http://www.w3.org/2000/svg";

        /// <summary>Reads the SVG document in the stream (the stream is read to its end, not closed).</summary>
        public static DrawingImage Load(Stream stream)
        {
            XDocument doc;
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, CloseInput = false }))
            {
                doc = XDocument.Load(reader);
            }
            XElement svg = doc.Root;
            if (svg == null || svg.Name.LocalName != "svg")
            {
                throw new InvalidDataException("Not an SVG document.");
            }
            DrawingGroup root = new DrawingGroup();
            SvgStyle style = SvgStyle.Default.Apply(svg);
            AddChildren(root, svg, style);

            double? width = SvgStyle.Length(svg.Attribute("width"));
            double? height = SvgStyle.Length(svg.Attribute("height"));
            double[] viewBox = SvgStyle.Numbers((string)svg.Attribute("viewBox"));
            Rect viewport = Rect.Empty;
            if (viewBox.Length == 4 && viewBox[2] > 0 && viewBox[3] > 0)
            {
                viewport = new Rect(viewBox[0], viewBox[1], viewBox[2], viewBox[3]);
                double w = width ?? viewport.Width, h = height ?? viewport.Height;
                double scale = Math.Min(w / viewport.Width, h / viewport.Height);
                Matrix m = Matrix.Identity;
                m.Translate(-viewport.X, -viewport.Y);
                m.Scale(scale, scale);
                m.Translate((w - viewport.Width * scale) / 2, (h - viewport.Height * scale) / 2);
                root.Transform = new MatrixTransform(m);
            }
            else if (width.HasValue && height.HasValue)
            {
                viewport = new Rect(0, 0, width.Value, height.Value);
            }
            if (!viewport.IsEmpty)
            {
                root.ClipGeometry = new RectangleGeometry(viewport);
                root.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(viewport)));
            }
            return new DrawingImage(root);
        }

        private static void AddChildren(DrawingGroup group, XElement parent, SvgStyle style)
        {
            foreach (XElement element in parent.Elements().Where(e => e.Name.Namespace == SvgNs || e.Name.Namespace == XNamespace.None))
            {
                Drawing drawing = Read(element, style.Apply(element));
                if (drawing != null)
                {
                    group.Children.Add(drawing);
                }
            }
        }

        private static Drawing Read(XElement element, SvgStyle style)
        {
            if (element.Name.LocalName == "g" || element.Name.LocalName == "svg")
            {
                DrawingGroup group = new DrawingGroup();
                Transform transform = SvgStyle.ParseTransform((string)element.Attribute("transform"));
                if (transform != null)
                {
                    group.Transform = transform;
                }
                group.Opacity = style.Opacity;
                AddChildren(group, element, style);
                return group;
            }
            Geometry geometry = ReadGeometry(element, style);
            if (geometry == null)
            {
                return null;
            }
            Transform shapeTransform = SvgStyle.ParseTransform((string)element.Attribute("transform"));
            if (shapeTransform != null)
            {
                geometry = geometry.CloneCurrentValue();
                geometry.Transform = shapeTransform;
            }
            return new GeometryDrawing(style.FillBrush(), style.StrokePen(), geometry);
        }

        private static Geometry ReadGeometry(XElement e, SvgStyle style)
        {
            Func<string, double> num = name => SvgStyle.Length(e.Attribute(name)) ?? 0;
            switch (e.Name.LocalName)
            {
                case "path":
                    string d = (string)e.Attribute("d");
                    return string.IsNullOrWhiteSpace(d) ? null : Geometry.Parse((style.EvenOdd ? "F0 " : "F1 ") + d);
                case "rect":
                    double rx = num("rx"), ry = num("ry");
                    rx = rx > 0 ? rx : ry;
                    ry = ry > 0 ? ry : rx;
                    return new RectangleGeometry(new Rect(num("x"), num("y"), num("width"), num("height")), rx, ry);
                case "circle":
                    return new EllipseGeometry(new Point(num("cx"), num("cy")), num("r"), num("r"));
                case "ellipse":
                    return new EllipseGeometry(new Point(num("cx"), num("cy")), num("rx"), num("ry"));
                case "line":
                    return new LineGeometry(new Point(num("x1"), num("y1")), new Point(num("x2"), num("y2")));
                case "polyline":
                case "polygon":
                    double[] p = SvgStyle.Numbers((string)e.Attribute("points"));
                    if (p.Length < 4)
                    {
                        return null;
                    }
                    StreamGeometry g = new StreamGeometry { FillRule = style.EvenOdd ? FillRule.EvenOdd : FillRule.Nonzero };
                    using (StreamGeometryContext ctx = g.Open())
                    {
                        ctx.BeginFigure(new Point(p[0], p[1]), true, e.Name.LocalName == "polygon");
                        for (int i = 2; i + 1 < p.Length; i += 2)
                        {
                            ctx.LineTo(new Point(p[i], p[i + 1]), true, true);
                        }
                    }
                    return g;
            }
            return null;
        }
    }
}
