// Stand-in for Syncfusion's Syncfusion.Windows.Data.FilterPredicate (the column filters of GridDataControl)
// and Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Data")]

namespace Syncfusion.Windows.Data
{
    public enum FilterType
    {
        Equals,
        NotEquals,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        StartsWith,
        EndsWith,
        Contains,
        NotContains
    }

    /// <summary>How a predicate joins the result of the predicates before it in the same column.</summary>
    public enum PredicateType
    {
        And,
        Or,
        AndAlso,
        OrElse
    }

    /// <summary>StronglyTyped compares values of the column's type, StringTyped their text.</summary>
    public enum FilterBehavior
    {
        StronglyTyped,
        StringTyped
    }

    public class FilterPredicate
    {
        public FilterType FilterType { get; set; }
        public object FilterValue { get; set; }
        public PredicateType PredicateType { get; set; }
        public FilterBehavior FilterBehavior { get; set; }
        public bool IsCaseSensitive { get; set; }

        /// <summary>Whether a cell value passes this predicate.</summary>
        public bool Matches(object value)
        {
            bool textOp = FilterType == FilterType.StartsWith || FilterType == FilterType.EndsWith || FilterType == FilterType.Contains || FilterType == FilterType.NotContains;
            if (FilterBehavior == FilterBehavior.StringTyped || textOp || value is string || !(value is IComparable) || FilterValue == null)
            {
                return MatchesText(Convert.ToString(value, CultureInfo.CurrentCulture) ?? "", Convert.ToString(FilterValue, CultureInfo.CurrentCulture) ?? "");
            }
            object filter;
            try
            {
                filter = value.GetType().IsInstanceOfType(FilterValue) ? FilterValue : Convert.ChangeType(FilterValue, value.GetType(), CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return MatchesText(Convert.ToString(value, CultureInfo.CurrentCulture), Convert.ToString(FilterValue, CultureInfo.CurrentCulture));
            }
            return Compare(((IComparable)value).CompareTo(filter));
        }

        private bool MatchesText(string value, string filter)
        {
            StringComparison cmp = IsCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            switch (FilterType)
            {
                case FilterType.StartsWith: return value.StartsWith(filter, cmp);
                case FilterType.EndsWith: return value.EndsWith(filter, cmp);
                case FilterType.Contains: return value.IndexOf(filter, cmp) >= 0;
                case FilterType.NotContains: return value.IndexOf(filter, cmp) < 0;
            }
            return Compare(string.Compare(value, filter, cmp));
        }

        private bool Compare(int order)
        {
            switch (FilterType)
            {
                case FilterType.NotEquals: return order != 0;
                case FilterType.LessThan: return order < 0;
                case FilterType.LessThanOrEqual: return order <= 0;
                case FilterType.GreaterThan: return order > 0;
                case FilterType.GreaterThanOrEqual: return order >= 0;
                default: return order == 0;
            }
        }

        /// <summary>The predicates of one column applied in order, each joined to the result so far by its PredicateType.</summary>
        public static bool MatchesAll(IEnumerable<FilterPredicate> predicates, object value)
        {
            bool? result = null;
            foreach (FilterPredicate p in predicates)
            {
                bool ok = p.Matches(value);
                bool or = p.PredicateType == PredicateType.Or || p.PredicateType == PredicateType.OrElse;
                result = result == null ? ok : (or ? result.Value || ok : result.Value && ok);
            }
            return result ?? true;
        }
    }
}

namespace Syncfusion.Windows.ComponentModel
{
    public delegate void SyncfusionRoutedEventHandler(object sender, SyncfusionRoutedEventArgs args);

    public class SyncfusionRoutedEventArgs : RoutedEventArgs
    {
        public SyncfusionRoutedEventArgs() { }

        public SyncfusionRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
    }
}
