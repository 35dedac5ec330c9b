/*
 * Maps the Inputs entity to the Inputs table with NHibernate mapping-by-code, giving each column
 * the same name as its property.
 */
using System;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using Common.MeshDB;

namespace Common.Mappings
{
    public class InputsMap : ClassMapping<Inputs>
    {
        public InputsMap()
        {
            this.Table("Inputs");

            this.Id(x => x.Id, m =>
            {
                m.Column("Id");
                // Hi/lo generation lets NHibernate assign ids from blocks it reserves, so an id is
                // known before the row is inserted.
                m.Generator(NHibernate.Mapping.ByCode.Generators.HighLow);
            });

            this.Version(x => x.Version, m => m.Column("Version"));

            this.Property(x => x.DeviceName, m => m.Column("DeviceName"));
            this.Property(x => x.Event, m => m.Column("Event"));
            this.Property(x => x.Zone, m => m.Column("Zone"));
            this.Property(x => x.isTriggered, m => m.Column("isTriggered"));
        }
    }
}
