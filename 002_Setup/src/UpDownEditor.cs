using System.Reflection;
using System.Windows.Data;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;

namespace Setup
{
    /// <summary>
    /// Property grid editor for numbers (registered for double in Window_Loaded): an UpDown box bound to the
    /// property's value.
    /// </summary>
    public class UpDownEditor : ITypeEditor
    {
        public object Create(PropertyInfo propertyInfo)
        {
            // decimals shown as typed (latitude, longitude, zoom)
            return new UpDown { NumberDecimalDigits = 6 };
        }

        public void Attach(PropertyViewItem property, PropertyItem info)
        {
            var binding = new Binding("Value")
            {
                Source = info,
                Mode = info.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                ValidatesOnExceptions = true
            };
            BindingOperations.SetBinding((UpDown)property.Content, UpDown.ValueProperty, binding);
        }

        public void Detach(PropertyViewItem property)
        {
            if (property.Content is UpDown upDown)
                BindingOperations.ClearAllBindings(upDown);
        }
    }
}
