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
            return InterMessageInterval + ";" + Flag(RSSI) + ";" + Flag(Noise) + ";" + Flag(Diagnostic) + ";" + Flag(RemoteRead) + ";" + Flag(Enabled) + ";" + ExceptionListText;
        }

        /// <summary>The periods without polling as ControllerSettings.ExceptionList writes them.</summary>
        public string ExceptionListText
        {
            get { return string.Join(",", (exceptionList ?? new List<Tuple<TimeSpan, TimeSpan>>()).Select(x => x.Item1.ToString(@"hh\:mm") + "-" + x.Item2.ToString(@"hh\:mm"))); }
        }

        /// <summary>Whether time of day lies in one of the periods without polling (a period may pass midnight).</summary>
        public bool IsExcluded(TimeSpan now)
        {
            return (exceptionList ?? new List<Tuple<TimeSpan, TimeSpan>>()).Any(x => x.Item1 <= x.Item2 ? (now >= x.Item1 && now <= x.Item2) : (now >= x.Item1 || now <= x.Item2));
        }

        public static List<Tuple<TimeSpan, TimeSpan>> ParseExceptionList(string text)
        {
            var list = new List<Tuple<TimeSpan, TimeSpan>>();
            foreach (var limits in (text ?? "").Split(',').Select(x => x.Split('-')))
            {
                TimeSpan from, to;
                if (limits.Length == 2 && TimeSpan.TryParse(limits[0], CultureInfo.InvariantCulture, out from) && TimeSpan.TryParse(limits[1], CultureInfo.InvariantCulture, out to))
                    list.Add(new Tuple<TimeSpan, TimeSpan>(from, to));
            }
            return list;
        }

        /// <summary>The setup in a server's message; null if it cannot be read.</summary>
        public static Automation FromSetupString(string setup)
        {
            var fields = setup.Split(';');
            int interval;
            if (fields.Length < 7 || !int.TryParse(fields[0], out interval))
                return null;
            return new Automation
            {
                InterMessageInterval = interval,
                RSSI = fields[1] == "1",
                Noise = fields[2] == "1",
                Diagnostic = fields[3] == "1",
                RemoteRead = fields[4] == "1",
                Enabled = fields[5] == "1",
                exceptionList = ParseExceptionList(fields[6])
            };
        }

        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }
    }
}
