/*
 * Records a mesh route reported for a Radio at a given time. The route is stored as a
 * ';'-separated string of hop IDs and parsed on demand into integers.
 */
using System;
using System.Collections.Generic;

namespace Common.Mesh
{
    public class RouteInfo
    {
        public virtual long Id { get; set; }
        public virtual int Version { get; set; }

        public RouteInfo() { }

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
                return new TimeSpan(Received.Hour, Received.Minute, Received.Second);
            }
        }

        public virtual DateTime Received { get; set; }

        public virtual Radio Radio { get; set; }

        public virtual string Route { get; set; }

        public virtual List<int> RouteList
        {
            get
            {
                List<int> list = new List<int>();
                // Parses on each read, so '3;7;12' gives [3, 7, 12]. A null Route throws
                // NullReferenceException, and an empty string or an empty segment such as '3;;7'
                // makes int.Parse throw FormatException.
                foreach (string item in this.Route.Split(';'))
                {
                    list.Add(int.Parse(item));
                }

                return list;
            }
        }
    }
}
