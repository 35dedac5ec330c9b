/*
 * Stores a radio's route as a semicolon-separated string together with its receive time, and
 * parses that route into a list of integers on demand.
 */
using Common.DBSupport;
using System;
using System.Collections.Generic;

namespace Common.MeshDB
{
    public class RouteInfo : GenericEntity
    {
        public RouteInfo(){}//Explicit constructor

        public virtual DateTime ReceivedDate
        {
            get { return Received.Date; }
        }  

        public virtual TimeSpan ReceivedTime
        {
            get { return new TimeSpan(Received.Hour, Received.Minute, Received.Second); }
        }      

        public virtual DateTime Received {get;set;}

        public virtual Radio Radio { get; set; }

        public virtual string Route { get; set; }

        public virtual List<int> RouteList
        {
            get {
                // A new list is built on each read; "3;7;12" gives [3, 7, 12]. A null Route, an
                // empty string or a non-numeric piece makes this getter throw.
                List<int> list = new List<int>();
                string[] nodes = Route.Split(';');
                foreach (string node in nodes){list.Add(Int32.Parse(node));} 
                return list;
            }
        }

    }
}
