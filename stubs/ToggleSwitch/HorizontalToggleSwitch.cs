// Stand-in for the ToggleSwitch library's HorizontalToggleSwitch: an on/off switch whose IsChecked is a
// plain bool (as in the library), built on ToggleButton (click toggles it, Checked/Unchecked are raised).
// The button shows ON or OFF.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ToggleSwitch
{
    public class HorizontalToggleSwitch : ToggleButton
    {
        public HorizontalToggleSwitch()
        {
            Content = "OFF";
        }

        public new bool IsChecked
        {
            get { return base.IsChecked == true; }
            set { base.IsChecked = value; }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            Content = "ON";
            base.OnChecked(e);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            Content = "OFF";
            base.OnUnchecked(e);
        }
    }
}
