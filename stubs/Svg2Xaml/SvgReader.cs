// Stand-in for Svg2Xaml (SvgReader.Load): reads a simple SVG file into an unfrozen DrawingImage.
// <svg> becomes the DrawingImage's root DrawingGroup (with the viewBox transform), each <g> a nested
// DrawingGroup and each <path> a GeometryDrawing whose Brush (fill) and Pen (stroke) can be replaced, in
// document order. A GeometryDrawing with a transparent brush over the viewport is appended last to the root,
// so the image keeps the SVG's size. Other elements, transforms, opacity, style="..." and CSS are not read.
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
            AddChildren(root, svg, SvgStyle.Default.Apply(svg));

            double? width = SvgStyle.Length((string)svg.Attribute("width"));
            double? height = SvgStyle.Length((string)svg.Attribute("height"));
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
                SvgStyle own = style.Apply(element);
                if (element.Name.LocalName == "g")
                {
                    DrawingGroup inner = new DrawingGroup();
                    AddChildren(inner, element, own);
                    group.Children.Add(inner);
                }
                else if (element.Name.LocalName == "path" && !string.IsNullOrWhiteSpace((string)element.Attribute("d")))
                {
                    group.Children.Add(new GeometryDrawing(own.FillBrush(), own.StrokePen(), Geometry.Parse("F1 " + (string)element.Attribute("d"))));
                }
            }
        }
    }
}
