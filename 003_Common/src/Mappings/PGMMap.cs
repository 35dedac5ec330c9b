/*
 * Maps RadioPGM onto the PGM table with hi/lo ids, a version column and hardware and firmware
 * version columns. It also maps two one-to-many lists, Relays and Inputs, which are both loaded
 * eagerly by join whenever a PGM loads.
 */
using System;
using Common;
using Common.MeshDB;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Common.Mappings
{
    public class PGMMap : ClassMapping<RadioPGM>
    {
        public PGMMap ()
        {
            Table ( "PGM" );
            Id ( x => x.Id, m => { m.Column ( "Id" ); m.Generator ( Generators.HighLow ); } );
            Version ( x => x.Version, m => m.Column ( "Version" ) );
            Property ( x => x.PGMVersionHW, m => m.Column ( "PGMVersionHW" ) );
            Property ( x => x.PGMVersionFW, m => m.Column ( "PGMVersionFW" ) );


            List ( x => x.Relays, m => {
                // No key column name is given, so NHibernate picks its default; NotNullable(false)
                // lets Relays rows exist with no PGM.
                m.Key ( c => { c.NotNullable ( false ); m.Inverse ( true ); } );
                // Saving the PGM persists new relays; removing one from the list deletes its row.
                m.Cascade ( Cascade.Persist | Cascade.DeleteOrphans );
                m.Lazy ( CollectionLazy.NoLazy );
                m.Fetch ( CollectionFetchMode.Join );
                m.Inverse ( true );
            },
                r => r.OneToMany ( x => x.Class ( typeof ( Relays ) ) ) );
            
            
            List ( x => x.Inputs, m => {
                m.Key ( c => { c.NotNullable ( false ); } );
                m.Cascade ( Cascade.Persist | Cascade.DeleteOrphans );
                m.Lazy ( CollectionLazy.NoLazy );
                m.Fetch ( CollectionFetchMode.Join );
                m.Inverse ( true );
            },
            r => r.OneToMany ( x => x.Class ( typeof ( Inputs ) ) ) );
        }
    }
}
