using System.Collections.Generic;

namespace AlarmeMesh
{
    /// <summary>Data of the line (mains) voltage chart.</summary>
    public class ViewLine
    {
        public ViewLine(int voltage)
        {
            voltbat = new List<ChartValue<int>> { new ChartValue<int>("Rede", voltage) };
        }

        public List<ChartValue<int>> voltbat { get; set; }
    }
}
