// Stand-in for Syncfusion's MaskedTextBox (Syncfusion.Shared.Wpf, namespace Syncfusion.Windows.Shared):
// a TextBox whose Value is its text; an optional Mask (System.ComponentModel.MaskedTextProvider syntax:
// 0 digit, 9 optional digit, A/a letter or digit, L/? letter, &/C any character, \ escape) refuses typed
// text that does not fit; WatermarkText is drawn while the box is empty and WatermarkTextIsVisible is set.
// ValueChanging (cancelable) is raised before typed text becomes the Value, ValueChanged after.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]

namespace Syncfusion.Windows.Shared
{
    public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);

    public class ValueChangingEventArgs : CancelEventArgs
    {
        public ValueChangingEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(MaskedTextBox),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(MaskedTextBox));
        public static readonly DependencyProperty WatermarkTextProperty = DependencyProperty.Register("WatermarkText", typeof(string), typeof(MaskedTextBox),
            new PropertyMetadata(null, OnWatermarkChanged));
        public static readonly DependencyProperty WatermarkTextIsVisibleProperty = DependencyProperty.Register("WatermarkTextIsVisible", typeof(bool), typeof(MaskedTextBox),
            new PropertyMetadata(false, OnWatermarkChanged));

        private bool syncing;
        private WatermarkAdorner watermark;

        public MaskedTextBox()
        {
            Loaded += (s, e) => UpdateWatermark();
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public string WatermarkText
        {
            get { return (string)GetValue(WatermarkTextProperty); }
            set { SetValue(WatermarkTextProperty, value); }
        }

        public bool WatermarkTextIsVisible
        {
            get { return (bool)GetValue(WatermarkTextIsVisibleProperty); }
            set { SetValue(WatermarkTextIsVisibleProperty, value); }
        }

        public event ValueChangingEventHandler ValueChanging;

        public event PropertyChangedCallback ValueChanged;

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MaskedTextBox box = (MaskedTextBox)d;
            if (!box.syncing && box.Text != (string)e.NewValue)
            {
                box.syncing = true;
                box.Text = (string)e.NewValue ?? "";
                box.syncing = false;
            }
            box.ValueChanged?.Invoke(d, e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!syncing && Text != Value)
            {
                ValueChangingEventArgs args = new ValueChangingEventArgs(Value, Text);
                ValueChanging?.Invoke(this, args);
                syncing = true;
                if (args.Cancel)
                {
                    Text = Value ?? "";
                }
                else
                {
                    Value = Text;
                }
                syncing = false;
            }
            UpdateWatermark();
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(Mask))
            {
                string candidate = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
                if (!new MaskedTextProvider(Mask, CultureInfo.CurrentCulture).VerifyString(candidate))
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewTextInput(e);
        }

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MaskedTextBox)d).UpdateWatermark();
        }

        private void UpdateWatermark()
        {
            bool show = WatermarkTextIsVisible && !string.IsNullOrEmpty(WatermarkText) && string.IsNullOrEmpty(Text);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (show && watermark == null && layer != null)
            {
                watermark = new WatermarkAdorner(this);
                layer.Add(watermark);
            }
            else if (!show && watermark != null)
            {
                AdornerLayer.GetAdornerLayer(this)?.Remove(watermark);
                watermark = null;
            }
            watermark?.InvalidateVisual();
        }

        /// <summary>Draws the watermark text inside the empty box.</summary>
        private sealed class WatermarkAdorner : Adorner
        {
            public WatermarkAdorner(MaskedTextBox box) : base(box)
            {
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                MaskedTextBox box = (MaskedTextBox)AdornedElement;
                FormattedText text = new FormattedText(box.WatermarkText ?? "", CultureInfo.CurrentUICulture, box.FlowDirection,
                    new Typeface(box.FontFamily, FontStyles.Italic, box.FontWeight, box.FontStretch), box.FontSize, Brushes.Gray,
                    VisualTreeHelper.GetDpi(box).PixelsPerDip);
                double y = Math.Max(0, (box.ActualHeight - text.Height) / 2);
                drawingContext.DrawText(text, new Point(box.Padding.Left + box.BorderThickness.Left + 3, y));
            }
        }
    }
}
