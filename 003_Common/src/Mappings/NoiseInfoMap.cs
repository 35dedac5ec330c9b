/*
 * Maps NoiseInfo onto the NoiseInfo table with hi/lo ids, a version column, and the min, max,
 * average and Received columns. It also holds two many-to-one links: to a radio through RdId and
 * to a master radio through MasterId.
 */
using System;
using Common;
using Common.MeshDB;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Common.Mappings
{
    public class NoiseInfoMap : ClassMapping<NoiseInfo>
    {
        public NoiseInfoMap ()
        {
            Table ( "NoiseInfo" );
            Id ( x => x.Id, m => { m.Column ( "Id" ); m.Generator ( Generators.HighLow ); } );
            // NHibernate raises Version on each update and rejects a stale one.
            Version ( x => x.Version, m => m.Column ( "Version" ) );

            ManyToOne ( x => x.Radio, map => { map.Column ( "RdId" ); } );
            ManyToOne ( x => x.MasterRadio, map => { map.Column ( "MasterId" ); } );

            Property ( x => x.NoiseMin, m => m.Column ( "NoiseMin" ) );
            Property ( x => x.NoiseMax, m => m.Column ( "NoiseMax" ) );
            Property ( x => x.NoiseAvg, m => m.Column ( "NoiseAvg" ) );
            Property ( x => x.Received, m => m.Column ( "Received" ) );
        }
    }
}
