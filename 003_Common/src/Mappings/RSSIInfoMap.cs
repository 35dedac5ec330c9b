/*
 * Maps RSSIInfo entities to the RSSIInfo table with NHibernate's by-code mapping, binding each
 * property to a same-named column and linking each row to its radio.
 */
using NHibernate.Mapping.ByCode.Conformist;
using System;
using NHibernate.Mapping.ByCode;
using Common.MeshDB;

namespace Common.Mappings
{
    public class RSSIInfoMap : ClassMapping<RSSIInfo>
    {
        public RSSIInfoMap()
        {
            Table("RSSIInfo");

            Id(x => x.Id, m =>
            {
                m.Column("Id");
                // With the hi/lo generator NHibernate assigns ids itself from reserved blocks, so
                // an entity gets its id when saved, without a database identity column.
                m.Generator(Generators.HighLow);
            });

            Version(x => x.Version, m =>
            {
                m.Column("Version");
            });

            ManyToOne(x => x.Radio, map =>
            {
                // RdId holds the foreign key of the referenced Radio.
                map.Column("RdId");
            });

            Property(x => x.RSSIGo, m =>
            {
                m.Column("RSSIGo");
            });

            Property(x => x.RSSIBack, m =>
            {
                m.Column("RSSIBack");
            });

            Property(x => x.Received, m =>
            {
                m.Column("Received");
            });

            Property(x => x.ResponseTime, m =>
            {
                m.Column("ResponseTime");
            });

            Property(x => x.GatewayID, m =>
            {
                m.Column("GatewayID");
            });
        }
    }
}
