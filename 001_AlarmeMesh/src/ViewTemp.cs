/*
 * Wraps one temperature reading as a one-point list labelled "Temperatura", the series the
 * temperature chart binds to.
 */
using System.Collections.Generic;

namespace AlarmeMesh
{
    /// <summary>Data of the temperature chart (sfChartGridM3).</summary>
    public class ViewTemp
    {
        public ViewTemp(int temperature)
        {
            tempbat = new List<ChartValue<int>> { new ChartValue<int>("Temperatura", temperature) };
        }

        public List<ChartValue<int>> tempbat { get; set; }
    }
}
