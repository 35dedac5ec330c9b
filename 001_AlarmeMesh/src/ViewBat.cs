using System.Collections.Generic;

namespace AlarmeMesh
{
    /// <summary>Data of the battery chart (sfChartGridM1): the voltage, within its minimum and maximum.</summary>
    public class ViewBat
    {
        public ViewBat(float min, float voltage, float max)
        {
            this.min = min;
            this.max = max;
            voltbat = new List<ChartValue<float>> { new ChartValue<float>("Bateria", voltage) };
        }

        public float min { get; set; }
        public float max { get; set; }
        public List<ChartValue<float>> voltbat { get; set; }
    }
}
