/*
 * Maps the Relays entity to the Relays table the same way the Inputs mapping does, but with
 * isTimer and releNA in place of isTriggered.
 */
using System;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using Common.MeshDB;

namespace Common.Mappings
{
    public class RelaysMap : ClassMapping<Relays>
    {
        public RelaysMap()
        {
            this.Table("Relays");

            this.Id(x => x.Id, m =>
            {
                m.Column("Id");
                m.Generator(Generators.HighLow);
            });

            // The version column gives optimistic locking: an update whose version no longer
            // matches the stored row fails instead of overwriting it.
            this.Version(x => x.Version, m => m.Column("Version"));

            this.Property(x => x.DeviceName, m => m.Column("DeviceName"));
            this.Property(x => x.Event, m => m.Column("Event"));
            this.Property(x => x.Zone, m => m.Column("Zone"));
            this.Property(x => x.isTimer, m => m.Column("isTimer"));
            this.Property(x => x.releNA, m => m.Column("releNA"));
        }
    }
}
