/*
 * Maps the Radio entity to the "Radio" table for NHibernate by-code mapping, and this class must
 * be registered with the ModelMapper for the mapping to take effect. Each scalar property goes to
 * a column of the same name. The mapping also sets up a version column, two child sets loaded with
 * the radio, a required master reference and a one-to-one PGM record.
 */
using System;
using NHibernate.Mapping.ByCode.Conformist;
using Common.MeshDB;
using NHibernate.Mapping.ByCode;

namespace Common.Mappings
{
  public class RadioMap : ClassMapping<Radio>
  {
    public RadioMap()
    {
      Table("Radio");
      // HighLow takes a block of ids from the hi/lo table and hands them out in memory, so most
      // inserts need no extra query to get their Id.
      Id(x => x.Id, m => { m.Column("Id"); m.Generator(Generators.HighLow); });
      // NHibernate raises this version on each update and puts the old value in the UPDATE's WHERE
      // clause. A concurrent change then makes the update match no row, and the save fails as
      // stale instead of overwriting the other change.
      Version(x => x.Version, m => m.Column("Version"));
      Property(x => x.RadioID, m => m.Column("RadioID"));
      Property(x => x.SerialNumber, m => m.Column("SerialNumber"));
      Property(x => x.Name, m => m.Column("Name"));
      Property(x => x.Account, m => m.Column("Account"));
      Property(x => x.AntennaType, m => m.Column("AntennaType"));
      // The RSSIInfo rows point back to the radio through their RdId column. The key is nullable,
      // so a child row may exist without a radio.
      Set(x => x.RSSI, 
          m => {
            m.Key(c =>
            {
              c.NotNullable(false);
              c.Column("RdId");
            });
            // Removing an RSSIInfo from the set deletes its row, and deleting the radio deletes
            // all its RSSIInfo rows.
            m.Cascade(Cascade.DeleteOrphans);
            m.Lazy(CollectionLazy.NoLazy);
            // Inverse means the child side owns RdId. Adding to this set does not write the key,
            // so each RSSIInfo must reference its radio itself.
            m.Inverse(true);
            // With NoLazy, the set loads together with the radio. Subselect loads the sets of all
            // radios from one query in a single extra query, keyed by re-running the first query
            // as a subselect, so NHibernate avoids one query per radio.
            m.Fetch(CollectionFetchMode.Subselect); },
          r => r.OneToMany(x => x.Class(typeof(RSSIInfo))));
      // Noise follows the same rules as RSSI and uses the same RdId key column name on its own
      // child table.
      Set(x => x.Noise,
          m => {
            m.Key(c =>
            {
              c.NotNullable(false);
              c.Column("RdId");
            });
            m.Cascade(Cascade.DeleteOrphans);
            m.Lazy(CollectionLazy.NoLazy);
            m.Inverse(true);
            m.Fetch(CollectionFetchMode.Subselect); },
          r => r.OneToMany(x => x.Class(typeof(NoiseInfo))));
      Property(x => x.Lat, m => m.Column("Lat"));
      Property(x => x.Lon, m => m.Column("Lon"));
      Property(x => x.SerialNumber, m => m.Column("SerialNumber"));

      Property(x => x.VersionHW, m => m.Column("VersionHW"));
      Property(x => x.VersionFW, m => m.Column("VersionFW"));
      Property(x => x.RevisionFW, m => m.Column("RevisionFW"));
      Property(x => x.Channel, m => m.Column("Channel"));
      Property(x => x.MemoryBank, m => m.Column("MemoryBank"));
      Property(x => x.Communication, m => m.Column("Communication"));
      Property(x => x.E810Enabled, m => m.Column("E810Enabled"));
      Property(x => x.E812Enabled, m => m.Column("E812Enabled"));
      Property(x => x.Uptime, m => m.Column("Uptime"));
      Property(x => x.ResetTime, m => m.Column("ResetTime"));
      Property(x => x.ResetCount, m => m.Column("ResetCount"));
      Property(x => x.StatusFlags, m => m.Column("StatusFlags"));

      Property(x => x.OKEvents, m => m.Column("OKEvents"));
      Property(x => x.CIDLQ, m => m.Column("CIDLQ"));
      Property(x => x.L1Level, m => m.Column("L1Level"));
      Property(x => x.L1Max, m => m.Column("L1Max"));
      Property(x => x.L2Level, m => m.Column("L2Level"));
      Property(x => x.L2Max, m => m.Column("L2Max"));
      Property(x => x.Temperature, m => m.Column("Temperature"));
      Property(x => x.TemperatureMax, m => m.Column("TemperatureMax"));
      Property(x => x.TemperatureMin, m => m.Column("TemperatureMin"));
      Property(x => x.VoltageBat, m => m.Column("VoltageBat"));
      Property(x => x.VoltageBatMax, m => m.Column("VoltageBatMax"));
      Property(x => x.VoltageBatMin, m => m.Column("VoltageBatMin"));
      Property(x => x.VoltageLine, m => m.Column("VoltageLine"));
      Property(x => x.DiagnosticReceived, m => m.Column("DiagnosticReceived"));

      //PARTITIONS
      Property(x => x.ClientCodePartition0, m => m.Column("ClientCodePartition0"));
      Property(x => x.ClientCodePartition1, m => m.Column("ClientCodePartition1"));
      Property(x => x.ClientCodePartition2, m => m.Column("ClientCodePartition2"));
      Property(x => x.ClientCodePartition3, m => m.Column("ClientCodePartition3"));
      Property(x => x.ClientCodePartition4, m => m.Column("ClientCodePartition4"));
      Property(x => x.ClientCodePartition5, m => m.Column("ClientCodePartition5"));
      Property(x => x.ClientCodePartition6, m => m.Column("ClientCodePartition6"));
      Property(x => x.ClientCodePartition7, m => m.Column("ClientCodePartition7"));
      Property(x => x.ClientCodePartition8, m => m.Column("ClientCodePartition8"));
      Property(x => x.RadioPartition, m => m.Column("RadioPartition"));
      Property(x => x.LastPartitionUpdateReceived, m => m.Column("LastPartitionUpdateReceived"));

      //CLIENT CODE
      Property(x => x.ClientCodePartEvent1, m => m.Column("ClientCodePartEvent1"));
      Property(x => x.ClientCodePartEvent2, m => m.Column("ClientCodePartEvent2"));
      Property(x => x.ClientCodePartEvent1Inverted, m => m.Column("ClientCodePartEvent1Inverted"));
      Property(x => x.ClientCodePartEvent2Inverted, m => m.Column("ClientCodePartEvent2Inverted"));
      Property(x => x.ClientCodeLastMessageType, m => m.Column("ClientCodeLastMessageType"));

      //ManyToOne>>>>>>>
      ManyToOne(x => x.MasterRd,
        map =>
        {
          map.Column("MasterId");
          // A radio must have a MasterRd set before it is saved, since MasterId is mapped as not
          // null.
          map.NotNullable(true);
        });
      //<<<<<<<<<<<<<ManyToOne
      //One2One >>>>>>>>
      OneToOne(x => x.PGM, m =>
      {
        m.Class(typeof(RadioPGM));
        m.Lazy(LazyRelation.NoLazy);
        // Saving a new radio also persists its PGM record, so that record needs no separate save.
        m.Cascade(Cascade.Persist);
        // Without constrained or a property-ref, the one-to-one joins on the primary key. The
        // RadioPGM row is matched by having the same Id as the radio.
        m.Constrained(false);
      });
      //<<<<<<<<<< One2One

      Property(x => x.Picture, m => m.Column("Picture"));

      Property(x => x.StatusFlags, m => m.Column("StatusFlags"));
      Property(x => x.SuspendWithLowVoltage, m => m.Column("SuspendWithLowVoltage"));
    }
  }
}
