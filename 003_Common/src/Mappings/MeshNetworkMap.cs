/*
 * Maps MeshNetwork onto the MeshNetwork table using NHibernate by-code mapping. It uses hi/lo ids,
 * a version column for optimistic concurrency and three plain columns, and loads the set of
 * MasterRadio rows keyed by MeshId eagerly through a join.
 */
using System;
using Common;
using Common.MeshDB;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Common.Mappings
{
    public class MeshNetworkMap : ClassMapping<MeshNetwork>
    {
        public MeshNetworkMap ()
        {
            Table ( "MeshNetwork" );
            Id ( x => x.Id, m => { m.Column ( "Id" ); m.Generator ( Generators.HighLow ); } );
            Version ( x => x.Version, m => m.Column ( "Version" ) );
            Property ( x => x.Name, m => m.Column ( "Name" ) );
            Property ( x => x.MeshNetworkID, m => m.Column ( "MeshNetworkID" ) );
            Property ( x => x.LastUpdate, m => m.Column ( "LastUpdate" ) );
            Set ( x => x.MasterRadios, m => {
                // MeshId must hold a value, so each MasterRadio row needs a network.
                m.Key ( c => { c.Column ( "MeshId" ); c.NotNullable ( true ); } );
                m.Cascade ( Cascade.Persist | Cascade.DeleteOrphans );
                m.Lazy ( CollectionLazy.NoLazy );
                m.Fetch ( CollectionFetchMode.Join );
                // Inverse means the radio side writes MeshId; adding to this set alone does not
                // set it.
                m.Inverse ( true );
            }, 
                r => r.OneToMany ( x => x.Class ( typeof ( MasterRadio ) ) ) );
        }
    }
}
