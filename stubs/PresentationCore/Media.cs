// Stand-in for WPF's PresentationCore under Mono, at run time only: System.Windows.Media Color, Brush, SolidColorBrush and the
// Brushes that Common's model classes show (Mono has no PresentationCore; Common compiles against the real one).
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public static class Brushes
    {
        public static SolidColorBrush Black { get; } = Solid(0x000000);
        public static SolidColorBrush Blue { get; } = Solid(0x0000FF);
        public static SolidColorBrush DarkOrange { get; } = Solid(0xFF8C00);
        public static SolidColorBrush Goldenrod { get; } = Solid(0xDAA520);
        public static SolidColorBrush Gray { get; } = Solid(0x808080);
        public static SolidColorBrush Green { get; } = Solid(0x008000);
        public static SolidColorBrush Red { get; } = Solid(0xFF0000);

        static SolidColorBrush Solid(int rgb)
        {
            return new SolidColorBrush(Color.FromArgb(0xFF, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb));
        }
    }
}
