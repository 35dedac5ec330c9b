// Stand-in for Syncfusion's GridDataControl CSV export (namespace Syncfusion.Windows.Controls.Grid.Converter).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace Syncfusion.Windows.Controls.Grid.Converter
{
    public static class GridDataControlExportExtensions
    {
        /// <summary>
        /// Writes the rows as shown (filtered and sorted), one line each, the visible columns' values joined by
        /// the separator (a value holding the separator, a quote or a line break is quoted). No header line.
        /// </summary>
        public static void ExportToCSV(this GridDataControlModel model, string fileName, string separator)
        {
            GridDataVisibleColumn[] columns = model.Grid.VisibleColumns.ToArray();
            List<string> lines = new List<string>();
            if (model.View != null)
            {
                foreach (object item in model.View)
                {
                    if (item == CollectionView.NewItemPlaceholder)
                    {
                        continue;
                    }
                    lines.Add(string.Join(separator, columns.Select(c => Escape(Convert.ToString(c.GetCellValue(item), CultureInfo.CurrentCulture) ?? "", separator))));
                }
            }
            File.WriteAllLines(fileName, lines, Encoding.UTF8);
        }

        private static string Escape(string value, string separator)
        {
            if (value.Contains(separator) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
