// Stand-in for Syncfusion's Syncfusion.Windows.Data.FilterPredicate (the column filters of GridDataControl)
// and Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs. The grid's filter boxes make the only
// predicates: the cell's text contains the filter value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Data")]

namespace Syncfusion.Windows.Data
{
    public enum FilterType
    {
        Contains
    }

    public enum PredicateType
    {
        And
    }

    public enum FilterBehavior
    {
        StringTyped
    }

    public class FilterPredicate
    {
        public FilterType FilterType { get; set; }
        public object FilterValue { get; set; }
        public PredicateType PredicateType { get; set; }
        public FilterBehavior FilterBehavior { get; set; }
        public bool IsCaseSensitive { get; set; }

        /// <summary>Whether a cell value's text contains FilterValue's.</summary>
        public bool Matches(object value)
        {
            StringComparison cmp = IsCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            return (Convert.ToString(value, CultureInfo.CurrentCulture) ?? "").IndexOf(Convert.ToString(FilterValue, CultureInfo.CurrentCulture) ?? "", cmp) >= 0;
        }

        /// <summary>The predicates of one column, all of them (And).</summary>
        public static bool MatchesAll(IEnumerable<FilterPredicate> predicates, object value)
        {
            return predicates.All(p => p.Matches(value));
        }
    }
}

namespace Syncfusion.Windows.ComponentModel
{
    public delegate void SyncfusionRoutedEventHandler(object sender, SyncfusionRoutedEventArgs args);

    public class SyncfusionRoutedEventArgs : RoutedEventArgs
    {
    }
}
