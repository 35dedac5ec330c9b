using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Common.CommunicationEng
{
    /// <summary>
    /// The server's automatic polling setup: which reads it sends to the radios, the time between
    /// messages (ms) and the periods of the day without polling. It travels in TypeSetupAutomation
    /// as "interval;RSSI;noise;diagnostic;remoteRead;enabled;exceptionList" (flags "1"/"0", the list
    /// as in ControllerSettings.ExceptionList: "06:00-12:00,12:01-23:59").
    /// </summary>
    public class Automation
    {
        public int InterMessageInterval { get; set; }
        public List<Tuple<TimeSpan, TimeSpan>> exceptionList { get; set; }
        public bool RSSI { get; set; }
        public bool Noise { get; set; }
        public bool Diagnostic { get; set; }
        public bool RemoteRead { get; set; }
        public bool Enabled { get; set; }

        public string ToSetupString()
        {
            var list = (exceptionList ?? new List<Tuple<TimeSpan, TimeSpan>>()).Select(x => x.Item1.ToString(@"hh\:mm") + "-" + x.Item2.ToString(@"hh\:mm"));
            return InterMessageInterval + ";" + Flag(RSSI) + ";" + Flag(Noise) + ";" + Flag(Diagnostic) + ";" + Flag(RemoteRead) + ";" + Flag(Enabled) + ";" + string.Join(",", list);
        }

        /// <summary>The setup in a server's message; null if it cannot be read.</summary>
        public static Automation FromSetupString(string setup)
        {
            var fields = setup.Split(';');
            int interval;
            if (fields.Length < 7 || !int.TryParse(fields[0], out interval))
                return null;
            var list = new List<Tuple<TimeSpan, TimeSpan>>();
            foreach (var limits in fields[6].Split(',').Select(x => x.Split('-')))
            {
                TimeSpan from, to;
                if (limits.Length == 2 && TimeSpan.TryParse(limits[0], CultureInfo.InvariantCulture, out from) && TimeSpan.TryParse(limits[1], CultureInfo.InvariantCulture, out to))
                    list.Add(new Tuple<TimeSpan, TimeSpan>(from, to));
            }
            return new Automation
            {
                InterMessageInterval = interval,
                RSSI = fields[1] == "1",
                Noise = fields[2] == "1",
                Diagnostic = fields[3] == "1",
                RemoteRead = fields[4] == "1",
                Enabled = fields[5] == "1",
                exceptionList = list
            };
        }

        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }
    }
}
