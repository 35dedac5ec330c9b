// Stand-in for Microsoft.Maps.MapControl.WPF (Bing Maps WPF control): Map, RoadMode, AerialMode, CredentialsProvider.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Microsoft.Maps.MapControl.WPF.Core;

namespace Microsoft.Maps.MapControl.WPF
{
    /// <summary>The map control (see MapCore for what it draws).</summary>
    public class Map : MapCore
    {
        public static readonly DependencyProperty CredentialsProviderProperty = DependencyProperty.Register("CredentialsProvider",
            typeof(CredentialsProvider), typeof(Map), new PropertyMetadata(null));

        /// <summary>The Bing Maps key; kept, since no imagery service is called.</summary>
        public CredentialsProvider CredentialsProvider
        {
            get { return (CredentialsProvider)GetValue(CredentialsProviderProperty); }
            set { SetValue(CredentialsProviderProperty, value); }
        }
    }

    public class RoadMode : MapMode
    {
        internal override Brush Background
        {
            get { return new SolidColorBrush(Color.FromRgb(0xE5, 0xE3, 0xDF)); }
        }
    }

    public class AerialMode : MapMode
    {
        public AerialMode() { }

        public AerialMode(bool labels)
        {
            Labels = labels;
        }

        public bool Labels { get; set; }

        internal override Brush Background
        {
            get { return new SolidColorBrush(Labels ? Color.FromRgb(0x3A, 0x46, 0x3A) : Color.FromRgb(0x2E, 0x3A, 0x2E)); }
        }
    }

    [TypeConverter(typeof(CredentialsProviderConverter))]
    public abstract class CredentialsProvider
    {
    }

    public class ApplicationIdCredentialsProvider : CredentialsProvider
    {
        public ApplicationIdCredentialsProvider() { }

        public ApplicationIdCredentialsProvider(string applicationId)
        {
            ApplicationId = applicationId;
        }

        public string ApplicationId { get; set; }
    }

    /// <summary>Reads the key given as a XAML attribute.</summary>
    public class CredentialsProviderConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            return s != null ? new ApplicationIdCredentialsProvider(s) : base.ConvertFrom(context, culture, value);
        }
    }
}
