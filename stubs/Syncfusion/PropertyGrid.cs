// Stand-in for Syncfusion's WPF PropertyGrid (Syncfusion.PropertyGrid.Wpf, namespace Syncfusion.Windows.PropertyGrid):
// PropertyGrid, CustomEditor, ITypeEditor, CustomEditorCollection and the hidden-properties list, only the members
// Setup calls. A plain working grid: one row per browsable property of SelectedObject (name + editor), nested objects
// in expanders, custom editors chosen by property type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.PropertyGrid")]

namespace Syncfusion.Windows.PropertyGrid
{
    /// <summary>
    /// A custom value editor. For each property it serves, the grid calls Create, puts the returned control in the
    /// row's PropertyViewItem (its Content), then Attach; Detach when the grid is rebuilt.
    /// </summary>
    public interface ITypeEditor
    {
        void Attach(PropertyViewItem property, PropertyItem info);
        object Create(PropertyInfo propertyInfo);
        void Detach(PropertyViewItem property);
    }

    public class CustomEditor
    {
        public bool HasPropertyType { get; set; }
        public Type PropertyType { get; set; }
        public ITypeEditor Editor { get; set; }
    }

    public class CustomEditorCollection : ObservableCollection<CustomEditor> { }

    /// <summary>One property of an object shown in the grid; Value reads and writes it.</summary>
    public class PropertyItem : INotifyPropertyChanged
    {
        public PropertyItem(object selectedObject, PropertyDescriptor descriptor)
        {
            SelectedObject = selectedObject;
            PropertyDescriptor = descriptor;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public object SelectedObject { get; }
        public PropertyDescriptor PropertyDescriptor { get; }
        public string Name => PropertyDescriptor.Name;
        public Type PropertyType => PropertyDescriptor.PropertyType;
        public bool IsReadOnly => PropertyDescriptor.IsReadOnly;

        public object Value
        {
            get { return PropertyDescriptor.GetValue(SelectedObject); }
            set
            {
                if (value is string s && PropertyType != typeof(string) && PropertyType != typeof(object))
                    value = PropertyDescriptor.Converter.ConvertFromString(null, CultureInfo.CurrentCulture, s);
                PropertyDescriptor.SetValue(SelectedObject, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ValueText)));
            }
        }

        /// <summary>Value as text through the property's TypeConverter (the text box editor).</summary>
        public string ValueText
        {
            get { return PropertyDescriptor.Converter.ConvertToString(null, CultureInfo.CurrentCulture, Value); }
            set { Value = value; }
        }
    }

    /// <summary>Hosts the editor control of one row.</summary>
    public class PropertyViewItem : ContentControl
    {
    }

    public class PropertyGrid : UserControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid),
            new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).RefreshPropertygrid()));

        private readonly StackPanel rows = new StackPanel();
        private readonly List<KeyValuePair<ITypeEditor, PropertyViewItem>> attached = new List<KeyValuePair<ITypeEditor, PropertyViewItem>>();

        public PropertyGrid()
        {
            Content = new ScrollViewer { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public CustomEditorCollection CustomEditorCollection { get; } = new CustomEditorCollection();

        /// <summary>Names of properties not shown, at any level.</summary>
        public ObservableCollection<string> HidePropertiesCollection { get; } = new ObservableCollection<string>();

        /// <summary>Rebuilds the rows from SelectedObject, the hidden names and the custom editors.</summary>
        public void RefreshPropertygrid()
        {
            foreach (var a in attached)
                a.Key.Detach(a.Value);
            attached.Clear();
            rows.Children.Clear();
            if (SelectedObject != null)
                AddRows(rows, SelectedObject);
        }

        private void AddRows(Panel panel, object component)
        {
            // Rows come in the order TypeDescriptor gives, with no category groups and no sorting,
            // unlike Syncfusion's PropertyGrid, which can group properties by category and sort
            // them.
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(component, new Attribute[] { BrowsableAttribute.Yes }))
            {
                if (HidePropertiesCollection.Contains(pd.Name))
                    continue;
                var item = new PropertyItem(component, pd);
                object value;
                try { value = item.Value; }
                catch (Exception ex) { value = ex.Message; }

                if (IsNested(pd, value))
                {
                    var expander = new Expander { Header = pd.DisplayName, ToolTip = pd.Description, Margin = new Thickness(0, 2, 0, 2) };
                    var inner = new StackPanel { Margin = new Thickness(16, 0, 0, 0) };
                    expander.Content = inner;
                    // filled when first opened: nested objects may refer back to their parents
                    expander.Expanded += (s, e) => { if (e.OriginalSource == expander && inner.Children.Count == 0) AddRows(inner, value); };
                    panel.Children.Add(expander);
                    continue;
                }

                var row = new Grid { Margin = new Thickness(0, 1, 0, 1) };
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                var label = new TextBlock { Text = pd.DisplayName, ToolTip = pd.Description, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) };
                var editor = CreateEditor(item, value);
                Grid.SetColumn(editor, 1);
                row.Children.Add(label);
                row.Children.Add(editor);
                panel.Children.Add(row);
            }
        }

        private static bool IsNested(PropertyDescriptor pd, object value)
        {
            if (value == null || value is string || value is IEnumerable || pd.PropertyType.IsValueType)
                return false;
            return !pd.Converter.CanConvertFrom(typeof(string)) || pd.Converter is ExpandableObjectConverter;
        }

        private FrameworkElement CreateEditor(PropertyItem item, object value)
        {
            // A custom editor is picked only by an exact match of the property type, because this
            // CustomEditor has no list of property names; Syncfusion's CustomEditor also lets an
            // editor be picked for named properties.
            var custom = CustomEditorCollection.FirstOrDefault(c => c.HasPropertyType && c.PropertyType == item.PropertyType && c.Editor != null);
            if (custom != null)
            {
                var view = new PropertyViewItem();
                view.Content = custom.Editor.Create(item.SelectedObject.GetType().GetProperty(item.Name));
                view.IsEnabled = !item.IsReadOnly;
                custom.Editor.Attach(view, item);
                attached.Add(new KeyValuePair<ITypeEditor, PropertyViewItem>(custom.Editor, view));
                return view;
            }

            var mode = item.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay;
            if (item.PropertyType == typeof(bool))
            {
                var check = new CheckBox { IsEnabled = !item.IsReadOnly, VerticalAlignment = VerticalAlignment.Center };
                check.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(PropertyItem.Value)) { Source = item, Mode = mode, ValidatesOnExceptions = true });
                return check;
            }
            if (item.PropertyType.IsEnum)
            {
                var combo = new ComboBox { ItemsSource = Enum.GetValues(item.PropertyType), IsEnabled = !item.IsReadOnly };
                combo.SetBinding(ComboBox.SelectedItemProperty, new Binding(nameof(PropertyItem.Value)) { Source = item, Mode = mode, ValidatesOnExceptions = true });
                return combo;
            }
            if (item.PropertyType == typeof(string) || item.PropertyDescriptor.Converter.CanConvertFrom(typeof(string)))
            {
                var text = new TextBox { IsReadOnly = item.IsReadOnly };
                text.SetBinding(TextBox.TextProperty, new Binding(nameof(PropertyItem.ValueText)) { Source = item, Mode = mode, ValidatesOnExceptions = true });
                return text;
            }
            return new TextBlock { Text = value?.ToString() ?? "", VerticalAlignment = VerticalAlignment.Center };
        }
    }
}
