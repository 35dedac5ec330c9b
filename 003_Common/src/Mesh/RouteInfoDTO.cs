/*
 * A serializable pair of a route string and the time it was received.
 */
using System;

namespace Common.Mesh
{
    [Serializable]
    public class RouteInfoDTO
    {
        public RouteInfoDTO()
        {
        }

        public virtual DateTime Received
        {
            get;
            set;
        }

        public virtual string Route
        {
            get;
            set;
        }
    }
}
