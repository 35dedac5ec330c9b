// Stand-in for Syncfusion's MaskedTextBox (Syncfusion.Shared.Wpf, namespace Syncfusion.Windows.Shared):
// a TextBox whose Value is its text; an optional Mask (System.ComponentModel.MaskedTextProvider syntax:
// 0 digit, 9 optional digit, A/a letter or digit, L/? letter, &/C any character, \ escape) refuses typed
// text that does not fit. WatermarkText and WatermarkTextIsVisible are kept, not drawn (the callers give no
// watermark text). ValueChanging (cancelable) is raised before typed text becomes the Value, ValueChanged after.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]

namespace Syncfusion.Windows.Shared
{
    public delegate void ValueChangingEventHandler(object sender, ValueChangingEventArgs e);

    public class ValueChangingEventArgs : CancelEventArgs
    {
    }

    public class MaskedTextBox : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(MaskedTextBox),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(MaskedTextBox));

        private bool syncing;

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

        public string WatermarkText { get; set; }

        public bool WatermarkTextIsVisible { get; set; }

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
                ValueChangingEventArgs args = new ValueChangingEventArgs();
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
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!string.IsNullOrEmpty(Mask))
            {
                // Only text typed into the box is checked against Mask, and the text shows no
                // prompt characters in the positions not yet filled, unlike Syncfusion's
                // MaskedTextBox, which shows its PromptChar there.
                string candidate = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
                if (!new MaskedTextProvider(Mask, CultureInfo.CurrentCulture).VerifyString(candidate))
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
