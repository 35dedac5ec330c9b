/*
 * Maps the MasterRadio entity onto the MasterRadio table for NHibernate's mapping-by-code,
 * covering scalar columns, its required mesh network and three child sets keyed by MasterId.
 */
using System;
using System.Linq;
using Common.MeshDB;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
namespace Common.Mappings
{
    public class MasterRadioMap : ClassMapping<MasterRadio>
    {
        public MasterRadioMap()
        {
            Table("MasterRadio");

            // NHibernate assigns ids from its hi/lo generator before the insert, rather than the
            // database generating them.
            Id(x => x.Id, m => { m.Column("Id"); m.Generator(Generators.HighLow); });
            // Optimistic concurrency: NHibernate bumps this column on each update and checks it,
            // so an update from a stale copy fails.
            Version(x => x.Version, m => m.Column("Version"));
            Property(x => x.Name, m => m.Column("Name"));
            Property(x => x.RadioID, m => m.Column("RadioID"));
            Property(x => x.SerialNumber, m => m.Column("SerialNumber"));
            Property(x => x.IP, m => m.Column("IP"));
            Property(x => x.IPPort, m => m.Column("IPPort"));
            Property(x => x.Lat, m => m.Column("Lat"));
            Property(x => x.Lon, m => m.Column("Lon"));
            // The property and column names are spelled differently, so renaming either one needs
            // the other checked.
            Property(x => x.AntennaType, m => m.Column("AntenaType"));
            Property(x => x.InterMessageInterval, m => m.Column("InterMessageInterval"));
            Property(x => x.BatchInterMessageInterval, m => m.Column("BatchInterMessageInterval"));
            Property(x => x.LastRead, m => m.Column("LastRead"));

            // Inverse means NoiseInfo owns the MasterId link. DeleteOrphans deletes a noise row
            // once it is removed from this set.
            Set(x => x.Noise, m =>
            {
                m.Key(c => { c.Column("MasterId"); c.NotNullable(false); });
                m.Cascade(Cascade.DeleteOrphans);
                m.Lazy(CollectionLazy.NoLazy);
                m.Inverse(true);
                // Eager subselect fetch loads the noise of all masters from one query with a
                // single second query.
                m.Fetch(CollectionFetchMode.Subselect);
            }, r => r.OneToMany(x => x.Class(typeof(NoiseInfo))));

            Property(x => x.VersionHW, m => m.Column("VersionHW"));
            Property(x => x.VersionFW, m => m.Column("VersionFW"));
            Property(x => x.RevisionFW, m => m.Column("RevisionFW"));
            Property(x => x.Channel, m => m.Column("Channel"));
            Property(x => x.MemoryBank, m => m.Column("MemoryBank"));
            Property(x => x.Protocol, m => m.Column("Protocol"));
            Property(x => x.CommandEvent, m => m.Column("CommandEvent"));
            Property(x => x.PeriodicTest, m => m.Column("PeriodicTest"));
            Property(x => x.KeepAliveVersion, m => m.Column("KeepAliveVersion"));
            Property(x => x.E810Enabled, m => m.Column("E810Enabled"));
            Property(x => x.E812Enabled, m => m.Column("E812Enabled"));

            // Persist cascades saves of new Radio objects through the master. The non-null key
            // means every Radio row needs a master.
            Set(x => x.Radios, m =>
            {
                m.Key(c => { c.Column("MasterId"); c.NotNullable(true); });
                m.Cascade(Cascade.Persist | Cascade.DeleteOrphans);
                m.Lazy(CollectionLazy.NoLazy);
                // Join fetch loads the radios in the same SQL statement as the master.
                m.Fetch(CollectionFetchMode.Join);
                m.Inverse(true);
            }, r => r.OneToMany(x => x.Class(typeof(Radio))));

            Set(x => x.Events, m =>
            {
                m.Key(c => { c.Column("MasterId"); c.NotNullable(false); });
                // Unlike Radios, there is no Persist cascade here, so new Event objects are not
                // saved through the master.
                m.Cascade(Cascade.DeleteOrphans);
                m.Lazy(CollectionLazy.NoLazy);
                m.Fetch(CollectionFetchMode.Join);
                m.Inverse(true);
            }, r => r.OneToMany(x => x.Class(typeof(Event))));

            // Every master must reference a mesh network through the non-null MeshId column.
            ManyToOne(x => x.MeshNet, map =>
            {
                map.Column("MeshId");
                map.NotNullable(true);
                map.Class(typeof(MeshNetwork));
            });

            Property(x => x.Picture, m => m.Column("Picture"));
            Property(x => x.StatusFlags, m => m.Column("StatusFlags"));
            Property(x => x.MasterPartition, m => m.Column("MasterPartition"));
            Property(x => x.SuspendWithLowVoltage, m => m.Column("SuspendWithLowVoltage"));
        }
    }

}
