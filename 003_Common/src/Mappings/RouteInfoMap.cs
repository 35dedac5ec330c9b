/*
 * Maps RouteInfo entities to the RouteInfo table with NHibernate's by-code mapping, with hi/lo
 * ids, a version column and a link to the radio through RdId.
 */
using NHibernate.Mapping.ByCode.Conformist;
using System;
using NHibernate.Mapping.ByCode;
using Common.MeshDB;

namespace Common.Mappings
{
    public class RouteInfoMap : ClassMapping<RouteInfo>
    {
        public RouteInfoMap()
        {
            Table("RouteInfo");

            Id(x => x.Id, m =>
            {
                m.Column("Id");
                m.Generator(Generators.HighLow);
            });

            // NHibernate checks and increments Version on each update, so a write made from a
            // stale copy of the row fails instead of overwriting newer data.
            Version(x => x.Version, m =>
            {
                m.Column("Version");
            });

            ManyToOne(x => x.Radio, map =>
            {
                map.Column("RdId");
            });

            Property(x => x.Received, m =>
            {
                m.Column("Received");
            });

            Property(x => x.Route, m =>
            {
                m.Column("Route");
            });
        }
    }
}
