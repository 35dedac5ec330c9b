// Stand-in for Syncfusion's UpDown (Syncfusion.Shared.Wpf, namespace Syncfusion.Windows.Shared): a number box
// with up/down buttons; Value (double?) is kept within MinValue..MaxValue, changed by Step with the buttons,
// the arrow keys or the mouse wheel, and read from the typed text on Enter or when the box loses focus.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Syncfusion.Windows.Shared
{
    public class UpDown : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(UpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValueCallback));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(UpDown),
            new PropertyMetadata(double.MinValue, OnRangeChanged));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(UpDown),
            new PropertyMetadata(double.MaxValue, OnRangeChanged));
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(double), typeof(UpDown),
            new PropertyMetadata(1.0));
        public static readonly DependencyProperty NumberDecimalDigitsProperty = DependencyProperty.Register("NumberDecimalDigits", typeof(int), typeof(UpDown),
            new PropertyMetadata(0, OnRangeChanged));

        private readonly TextBox textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public UpDown()
        {
            Focusable = false;
            RepeatButton up = new RepeatButton { Content = "\u25B2", FontSize = 7, Padding = new Thickness(2, 0, 2, 0), Focusable = false };
            RepeatButton down = new RepeatButton { Content = "\u25BC", FontSize = 7, Padding = new Thickness(2, 0, 2, 0), Focusable = false };
            up.Click += (s, e) => StepBy(1);
            down.Click += (s, e) => StepBy(-1);
            UniformGrid buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(textBox);
            Content = panel;
            textBox.LostKeyboardFocus += (s, e) => ReadText();
            textBox.PreviewKeyDown += TextBoxPreviewKeyDown;
            textBox.MouseWheel += (s, e) => StepBy(e.Delta > 0 ? 1 : -1);
            ShowValue();
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        public int NumberDecimalDigits
        {
            get { return (int)GetValue(NumberDecimalDigitsProperty); }
            set { SetValue(NumberDecimalDigitsProperty, value); }
        }

        private static object CoerceValueCallback(DependencyObject d, object value)
        {
            UpDown upDown = (UpDown)d;
            double? v = (double?)value;
            return v.HasValue ? Math.Max(upDown.MinValue, Math.Min(upDown.MaxValue, v.Value)) : v;
        }

        /// <summary>
        /// A change only refreshes the text box. This stub has no ValueChanged event, unlike
        /// Syncfusion's UpDown, which raises one, so callers here can only follow Value through its
        /// binding.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UpDown)d).ShowValue();
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
            ((UpDown)d).ShowValue();
        }

        private void StepBy(int direction)
        {
            SetCurrentValue(ValueProperty, (Value ?? 0) + direction * Step);
            ShowValue();
        }

        private void TextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Up: StepBy(1); e.Handled = true; break;
                case Key.Down: StepBy(-1); e.Handled = true; break;
                case Key.Enter: ReadText(); e.Handled = true; break;
            }
        }

        private void ReadText()
        {
            double v;
            if (string.IsNullOrWhiteSpace(textBox.Text))
            {
                SetCurrentValue(ValueProperty, null);
            }
            else if (double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v))
            {
                SetCurrentValue(ValueProperty, Math.Round(v, NumberDecimalDigits));
            }
            ShowValue();
        }

        private void ShowValue()
        {
            textBox.Text = Value.HasValue ? Value.Value.ToString("F" + NumberDecimalDigits, CultureInfo.CurrentCulture) : "";
        }
    }
}
