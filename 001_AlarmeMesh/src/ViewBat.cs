using System.Collections.Generic;

namespace AlarmeMesh
{
    /// <summary>Data of the battery chart (sfChartGridM1): the voltage (its limits are the chart's annotations).</summary>
    public class ViewBat
    {
        public ViewBat(float min, float voltage, float max)
        {
            voltbat = new List<ChartValue<float>> { new ChartValue<float>("Bateria", voltage) };
        }

        public List<ChartValue<float>> voltbat { get; set; }
    }
}
