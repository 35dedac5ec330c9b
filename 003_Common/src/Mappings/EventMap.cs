/*
 * Maps the Common.MeshDB.Event entity onto the Event table with NHibernate mapping-by-code,
 * binding its identifier, version, parent reference and scalar fields to named columns.
 */
using System;
using Common.MeshDB;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Common.Mappings
{
public class EventMap : ClassMapping<Common.MeshDB.Event>
{
    public EventMap()
    {
        Table("Event");
        Id(x => x.Id, m =>
        {
            m.Column("Id");
            // Hi/lo lets NHibernate assign ids from reserved blocks, so an insert needs no
            // database round trip to learn its key.
            m.Generator(Generators.HighLow);
        });
        // Optimistic concurrency: updates check this column and fail if another session changed
        // the row.
        Version(x => x.Version, m => m.Column("Version"));
        ManyToOne(x => x.MasterRd, map =>
        {
            // The related object is stored as a foreign key in MasterId.
            map.Column("MasterId");
        });
        Property(x => x.Account, m => m.Column("Account"));
        // Column name differs from the property name here.
        Property(x => x.EventCode, m => m.Column("EventType"));
        Property(x => x.Partition, m => m.Column("Partition"));
        Property(x => x.Zone, m => m.Column("Zone"));
        Property(x => x.ExtraNumber, m => m.Column("ExtraNumber"));
        Property(x => x.Source, m => m.Column("Source"));
        Property(x => x.Received, m => m.Column("Received"));
        Property(x => x.IDRadio, m => m.Column("IDRadio"));
        Property(x => x.UniqueID, m => m.Column("UniqueID"));
        Property(x => x.IDPacket, m => m.Column("IDPacket"));
        Property(x => x.SeqPacket, m => m.Column("SeqPacket"));
    }
}
}
