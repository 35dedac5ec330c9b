/*
 * Holds one signal-strength sample for a Radio: the RSSI measured each way, the gateway it came
 * through, the response time and when it was received. Read-only views split and format those
 * values for display.
 */
using System;

namespace Common.Mesh
{
    public class RSSIInfo
    {
        public virtual long Id { get; set; }
        public virtual int Version { get; set; }

        public RSSIInfo(Radio rd)
        {
            Radio = rd;
        }

        public RSSIInfo()
        {
        }

        public virtual int RSSIGo { get; set; }
        public virtual int RSSIBack { get; set; }

        public virtual DateTime ReceivedDate
        {
            get
            {
                return Received.Date;
            }
        }

        public virtual TimeSpan ReceivedTime
        {
            get
            {
                // Drops milliseconds, so a Received of 14:05:09.750 gives 14:05:09.
                return new TimeSpan(Received.Hour, Received.Minute, Received.Second);
            }
        }

        public virtual DateTime Received { get; set; }

        public virtual TimeSpan ResponseTime { get; set; }

        public virtual double ResponseTimeDouble
        {
            get
            {
                // Response time as a double in milliseconds, with fractions kept: 1.5 s gives
                // 1500.
                return ResponseTime.TotalMilliseconds;
            }
        }

        public virtual uint GatewayID { get; set; }

        public virtual Radio Radio { get; set; }

        public override string ToString()
        {
            // The '/' in the format is the culture's date separator; RSSIGo -60, RSSIBack -72 and
            // GatewayID 17 end the text as '- -60 / -72(17) db'.
            return Received.ToString("dd/MM/yy HH:mm:ss") + " - " + RSSIGo + " / " + RSSIBack + "(" + GatewayID + ") db";
        }
    }
}
