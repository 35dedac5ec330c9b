// Stand-in for Syncfusion's GridDataControl (Syncfusion.Grid.Wpf, namespace Syncfusion.Windows.Controls.Grid):
// a read-only DataGrid whose columns come from VisibleColumns (MappingName, HeaderText), with per-column
// filters (FilterPredicate; with ShowFilters a "contains" box under each header sets them), the Model.FilterChanged
// and ItemsSourceChanged events, and a Model whose View is the grid's collection view.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Data;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls.Grid")]

namespace Syncfusion.Windows.Controls.Grid
{
    public delegate void GridFilterEventHandler(object sender, GridFilterEventArgs e);

    public class GridFilterEventArgs : EventArgs
    {
    }

    /// <summary>One column: the item property it shows (MappingName, a dotted path) and its header.</summary>
    public class GridDataVisibleColumn : Freezable
    {
        public static readonly DependencyProperty MappingNameProperty = DependencyProperty.Register("MappingName", typeof(string), typeof(GridDataVisibleColumn));
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof(string), typeof(GridDataVisibleColumn));

        public GridDataVisibleColumn()
        {
            Filters = new ObservableCollection<FilterPredicate>();
        }

        public string MappingName
        {
            get { return (string)GetValue(MappingNameProperty); }
            set { SetValue(MappingNameProperty, value); }
        }

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty) ?? MappingName; }
            set { SetValue(HeaderTextProperty, value); }
        }

        /// <summary>The filters on this column; the grid shows the rows that pass them.</summary>
        public ObservableCollection<FilterPredicate> Filters { get; private set; }

        /// <summary>The value this column shows for an item (properties read through TypeDescriptor).</summary>
        public object GetCellValue(object item)
        {
            object value = item;
            foreach (string name in (MappingName ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null)
                {
                    return null;
                }
                PropertyDescriptor pd = TypeDescriptor.GetProperties(value)[name];
                value = pd == null ? null : pd.GetValue(value);
            }
            return value;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridDataVisibleColumn();
        }
    }

    public class GridDataVisibleColumns : FreezableCollection<GridDataVisibleColumn>
    {
        /// <summary>The column with this MappingName, or null.</summary>
        public GridDataVisibleColumn this[string mappingName]
        {
            get { return this.FirstOrDefault(c => c.MappingName == mappingName); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new GridDataVisibleColumns();
        }
    }

    public class GridDataControlModel
    {
        internal GridDataControlModel(GridDataControl grid)
        {
            Grid = grid;
        }

        public GridDataControl Grid { get; private set; }

        /// <summary>Raised after the filters of a column change.</summary>
        public event GridFilterEventHandler FilterChanged;

        internal void RaiseFilterChanged()
        {
            FilterChanged?.Invoke(Grid, new GridFilterEventArgs());
        }

        /// <summary>The rows as shown (filtered and sorted), or null while the grid has no ItemsSource.</summary>
        public ICollectionView View
        {
            get { return Grid.ItemsSource == null ? null : Grid.Items; }
        }
    }

    public class GridDataControl : DataGrid
    {
        public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register("VisibleColumns", typeof(GridDataVisibleColumns), typeof(GridDataControl));
        public static readonly DependencyProperty ShowFiltersProperty = DependencyProperty.Register("ShowFilters", typeof(bool), typeof(GridDataControl),
            new PropertyMetadata(false, (d, e) => ((GridDataControl)d).BuildColumns()));

        private bool updatingFilterBoxes;

        public GridDataControl()
        {
            Model = new GridDataControlModel(this);
            IsReadOnly = true;
            GridDataVisibleColumns columns = new GridDataVisibleColumns();
            SetValue(VisibleColumnsProperty, columns);
            ((INotifyCollectionChanged)columns).CollectionChanged += VisibleColumnsCollectionChanged;
            columns.Changed += (s, e) => BuildColumns();
        }

        public GridDataControlModel Model { get; private set; }

        public GridDataVisibleColumns VisibleColumns
        {
            get { return (GridDataVisibleColumns)GetValue(VisibleColumnsProperty); }
        }

        /// <summary>Shows a "contains" filter box under each column header.</summary>
        public bool ShowFilters
        {
            get { return (bool)GetValue(ShowFiltersProperty); }
            set { SetValue(ShowFiltersProperty, value); }
        }

        /// <summary>Raised after ItemsSource changes (the rows are rebuilt, the filters stay).</summary>
        public event SyncfusionRoutedEventHandler ItemsSourceChanged;

        private void VisibleColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (GridDataVisibleColumn column in e.OldItems)
                {
                    column.Filters.CollectionChanged -= FiltersChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (GridDataVisibleColumn column in e.NewItems)
                {
                    column.Filters.CollectionChanged += FiltersChanged;
                }
            }
            ApplyFilters();
        }

        private void FiltersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ApplyFilters();
            UpdateFilterBoxes();
            Model.RaiseFilterChanged();
        }

        private void ApplyFilters()
        {
            GridDataVisibleColumn[] filtered = VisibleColumns.Where(c => c.Filters.Count > 0).ToArray();
            if (ItemsSource == null || !Items.CanFilter)
            {
                return;
            }
            if (filtered.Length == 0)
            {
                Items.Filter = null;
            }
            else
            {
                Items.Filter = item => filtered.All(c => FilterPredicate.MatchesAll(c.Filters, c.GetCellValue(item)));
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            ApplyFilters();
            ItemsSourceChanged?.Invoke(this, new SyncfusionRoutedEventArgs());
        }

        /// <summary>One read-only text column per visible column; without visible columns the DataGrid generates them.</summary>
        private void BuildColumns()
        {
            if (VisibleColumns.Count == 0)
            {
                return;
            }
            AutoGenerateColumns = false;
            Columns.Clear();
            foreach (GridDataVisibleColumn column in VisibleColumns)
            {
                object header = column.HeaderText;
                if (ShowFilters)
                {
                    TextBox box = new TextBox { Tag = column, MinWidth = 40 };
                    box.TextChanged += FilterBoxTextChanged;
                    StackPanel panel = new StackPanel();
                    panel.Children.Add(new TextBlock { Text = column.HeaderText });
                    panel.Children.Add(box);
                    header = panel;
                }
                Columns.Add(new DataGridTextColumn
                {
                    Header = header,
                    Binding = new Binding(column.MappingName) { Mode = BindingMode.OneWay },
                    SortMemberPath = column.MappingName,
                    IsReadOnly = true
                });
            }
            UpdateFilterBoxes();
        }

        private void FilterBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (updatingFilterBoxes)
            {
                return;
            }
            TextBox box = (TextBox)sender;
            GridDataVisibleColumn column = (GridDataVisibleColumn)box.Tag;
            updatingFilterBoxes = true;
            try
            {
                column.Filters.Clear();
                if (box.Text.Length > 0)
                {
                    column.Filters.Add(new FilterPredicate { FilterValue = box.Text });
                }
            }
            finally
            {
                updatingFilterBoxes = false;
            }
        }

        /// <summary>Shows each column's first filter value in its filter box (filters set from code).</summary>
        private void UpdateFilterBoxes()
        {
            if (updatingFilterBoxes)
            {
                return;
            }
            updatingFilterBoxes = true;
            try
            {
                foreach (DataGridColumn gridColumn in Columns)
                {
                    StackPanel panel = gridColumn.Header as StackPanel;
                    TextBox box = panel == null ? null : panel.Children.OfType<TextBox>().FirstOrDefault();
                    if (box != null)
                    {
                        FilterPredicate first = ((GridDataVisibleColumn)box.Tag).Filters.FirstOrDefault();
                        box.Text = first == null ? "" : Convert.ToString(first.FilterValue);
                    }
                }
            }
            finally
            {
                updatingFilterBoxes = false;
            }
        }
    }
}
