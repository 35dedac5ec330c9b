// Stand-in for the ToggleSwitch library's HorizontalToggleSwitch: an on/off switch whose IsChecked is a
// plain bool (as in the library), built on ToggleButton (click toggles it, Checked/Unchecked are raised).
// The button shows CheckedContent or UncheckedContent.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ToggleSwitch
{
    public class HorizontalToggleSwitch : ToggleButton
    {
        public static readonly DependencyProperty CheckedContentProperty = DependencyProperty.Register("CheckedContent", typeof(object),
            typeof(HorizontalToggleSwitch), new PropertyMetadata("ON", OnStateChanged));
        public static readonly DependencyProperty UncheckedContentProperty = DependencyProperty.Register("UncheckedContent", typeof(object),
            typeof(HorizontalToggleSwitch), new PropertyMetadata("OFF", OnStateChanged));

        static HorizontalToggleSwitch()
        {
            IsCheckedProperty.OverrideMetadata(typeof(HorizontalToggleSwitch), new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnStateChanged));
        }

        public HorizontalToggleSwitch()
        {
            UpdateContent();
        }

        public new bool IsChecked
        {
            get { return base.IsChecked == true; }
            set { base.IsChecked = value; }
        }

        public object CheckedContent
        {
            get { return GetValue(CheckedContentProperty); }
            set { SetValue(CheckedContentProperty, value); }
        }

        public object UncheckedContent
        {
            get { return GetValue(UncheckedContentProperty); }
            set { SetValue(UncheckedContentProperty, value); }
        }

        private static void OnStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((HorizontalToggleSwitch)d).UpdateContent();
        }

        private void UpdateContent()
        {
            SetCurrentValue(ContentProperty, IsChecked ? CheckedContent : UncheckedContent);
        }
    }
}
