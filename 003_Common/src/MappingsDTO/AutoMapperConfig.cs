/*
 * Builds the one static AutoMapper configuration that converts between three parallel model sets:
 * the Common.Mesh domain types, the MeshDTO types and the MeshDB types, with maps declared in all
 * six directions. RegisterMappings must run before any static Mapper.Map call, because that is
 * where every type pair gets registered. Parents hold lists of children, and AutoMapper maps those
 * lists through the element maps declared here, so each child type needs its own pair. Each map
 * that builds a domain or MeshDB MeshNetwork or MasterRadio from a DTO or MeshDB source adds an
 * AfterMap that points the new children back at their new parent.
 */
using Common.Mesh;
using AutoMapper;

namespace Common.MappingsDTO
{
    /// <summary>
    /// Holds only the static registration entry point and keeps no state of its own; the built
    /// configuration lives in AutoMapper's static Mapper.
    /// </summary>
    public class AutoMapperConfig
    {
        /// <summary>
        /// Replaces the static Mapper configuration with the maps below, so calling it again
        /// discards any earlier registrations; it belongs in startup code that runs once before
        /// mapping begins.
        /// </summary>
        public static void RegisterMappings()
        {
            // AutoMapper builds the configuration only after this lambda returns, so the two
            // settings at its end apply to every map declared above them.
            Mapper.Initialize(cfg =>
            {
                // Domain to DTO: members are copied by matching names, and AutoMapper's flattening
                // rules apply where a destination name joins a source member path.
                cfg.CreateMap<MeshNetwork, MeshDTO.MeshNetworkDTO>();
                cfg.CreateMap<MasterRadio, MeshDTO.MasterRadioDTO>();
                cfg.CreateMap<Radio, MeshDTO.RadioDTO>();
                cfg.CreateMap<Event, MeshDTO.EventDTO>();
                cfg.CreateMap<RSSIInfo, MeshDTO.RSSIInfoDTO>();
                cfg.CreateMap<NoiseInfo, MeshDTO.NoiseInfoDTO>();
                // RouteInfoDTO is written without the MeshDTO qualifier, here and in the other
                // route maps, so it is found by ordinary name lookup from this namespace and its
                // usings.
                cfg.CreateMap<RouteInfo, RouteInfoDTO>();
                cfg.CreateMap<RadioPGM, MeshDTO.RadioPGMDTO>();
                // Every member is mapped only when the source ClientCode is not the empty string,
                // and a null ClientCode passes the test. For example, a partition with ClientCode
                // "" yields a DTO whose members all keep the values the destination already had,
                // ClientCode included; for a new DTO those are defaults.
                cfg.CreateMap<ClientCodePartition, MeshDTO.ClientCodePartitionDTO>()
                    .ForAllMembers(opt => opt.Condition(context => context.ClientCode != "")); 
                cfg.CreateMap<ClientEventCode, MeshDTO.ClientEventCodeDTO>();
                // The condition is true for every source, so each member is copied just as it
                // would be without ForAllMembers.
                cfg.CreateMap<AlarmCentral, MeshDTO.AlarmCentralDTO>()
                    .ForAllMembers(opt => 
                                opt.Condition(context => true));
                cfg.CreateMap<Zone, MeshDTO.ZoneDTO>();
                cfg.CreateMap<PGM, MeshDTO.PGMDTO>();
                cfg.CreateMap<Partition, MeshDTO.PartitionDTO>();
                cfg.CreateMap<Relays, MeshDTO.RelaysDTO>();
                cfg.CreateMap<Inputs, MeshDTO.InputsDTO>();
                cfg.CreateMap<UserAccount, MeshDTO.UserAccountDTO>();

                // MeshDTO to Mesh
                cfg.CreateMap<MeshDTO.MeshNetworkDTO, MeshNetwork>();
                // AfterMap runs once the members, including the MasterRadios list, have been
                // mapped into d. It then sets each master radio's MeshNet to d, so the new
                // children refer to this network object.
                cfg.CreateMap<MeshDTO.MeshNetworkDTO, MeshNetwork>()
                    .AfterMap((s, d) =>
                    {
                        // i.e. the current object's master radio list
                        foreach (var item in d.MasterRadios)
                        {
                            item.MeshNet = d;
                        }
                    });
                cfg.CreateMap<MeshDTO.MasterRadioDTO, MasterRadio>();
                // The same back-link step one level down: each radio in the mapped Radios list
                // gets MasterRd set to the new master radio.
                cfg.CreateMap<MeshDTO.MasterRadioDTO, MasterRadio>()
                    .AfterMap((s, d) =>
                    {
                        // i.e. the current object's radio list
                        foreach (var item in d.Radios)
                        {
                            item.MasterRd = d;
                        }
                    });
                cfg.CreateMap<MeshDTO.RadioDTO, Radio>();
                cfg.CreateMap<MeshDTO.EventDTO, Event>();
                cfg.CreateMap<MeshDTO.RSSIInfoDTO, RSSIInfo>();
                cfg.CreateMap<MeshDTO.NoiseInfoDTO, NoiseInfo>();
                cfg.CreateMap<RouteInfoDTO, RouteInfo>();
                cfg.CreateMap<MeshDTO.RadioPGMDTO, RadioPGM>();
                // This direction has no ClientCode condition, so a DTO whose ClientCode is empty
                // is still copied in full.
                cfg.CreateMap<MeshDTO.ClientCodePartitionDTO, ClientCodePartition>();
                cfg.CreateMap<MeshDTO.ClientEventCodeDTO, ClientEventCode>();
                cfg.CreateMap<MeshDTO.AlarmCentralDTO, AlarmCentral>();
                cfg.CreateMap<MeshDTO.ZoneDTO, Zone>();
                cfg.CreateMap<MeshDTO.PGMDTO, PGM>();
                cfg.CreateMap<MeshDTO.PartitionDTO, Partition>();
                cfg.CreateMap<MeshDTO.RelaysDTO, Relays>();
                cfg.CreateMap<MeshDTO.InputsDTO, Inputs>();
                cfg.CreateMap<MeshDTO.UserAccountDTO, UserAccount>();



                // now Mesh to MeshDB

                cfg.CreateMap<MeshNetwork, MeshDB.MeshNetwork>();
                // Domain to MeshDB maps carry no AfterMap, so the DB objects get no back-link step
                // here; their references come only from member-by-member copying.
                cfg.CreateMap<MasterRadio, MeshDB.MasterRadio>();
                cfg.CreateMap<Radio, MeshDB.Radio>();
                cfg.CreateMap<Event, MeshDB.Event>();
                cfg.CreateMap<RSSIInfo, MeshDB.RSSIInfo>();
                cfg.CreateMap<NoiseInfo, MeshDB.NoiseInfo>();
                cfg.CreateMap<RouteInfo, MeshDB.RouteInfo>();
                cfg.CreateMap<RadioPGM, MeshDB.RadioPGM>();
                // The same ClientCode rule as in the DTO map: an empty source ClientCode leaves
                // every DB member unset.
                cfg.CreateMap<ClientCodePartition, MeshDB.ClientCodePartition>()
                    .ForAllMembers(opt=>opt.Condition(context => context.ClientCode != ""));
                cfg.CreateMap<ClientEventCode, MeshDB.ClientEventCode>();
                cfg.CreateMap<AlarmCentral, MeshDB.AlarmCentral>()
                    .ForAllMembers(opt =>
                                opt.Condition(context => true));
                cfg.CreateMap<Zone, MeshDB.Zone>();
                cfg.CreateMap<PGM, MeshDB.PGM>();
                cfg.CreateMap<Partition, MeshDB.Partition>();
                cfg.CreateMap<Relays, MeshDB.Relays>();
                cfg.CreateMap<Inputs, MeshDB.Inputs>();
                cfg.CreateMap<UserAccount, MeshDB.UserAccount>();


                cfg.CreateMap<MeshDB.MeshNetwork, Common.Mesh.MeshNetwork>();
                // Back-link step for DB to domain: after the DB network's master radios are mapped
                // into d.MasterRadios, each one is pointed at d through MeshNet.
                cfg.CreateMap<MeshDB.MeshNetwork, Common.Mesh.MeshNetwork>()
                   .AfterMap((s, d) =>
                   {
                       // i.e. the current object's master radio list
                       foreach (var item in d.MasterRadios)
                       {
                           item.MeshNet = d;
                       }
                   });

                cfg.CreateMap<MeshDB.MasterRadio, Common.Mesh.MasterRadio>();
                // Each domain radio built from the DB master radio's list gets MasterRd set to the
                // new domain master radio.
                cfg.CreateMap<MeshDB.MasterRadio, Common.Mesh.MasterRadio>()
                    .AfterMap((s, d) =>
                    {
                        // i.e. the current object's radio list
                        foreach (var item in d.Radios)
                        {
                            item.MasterRd = d;
                        }
                    });
                cfg.CreateMap<MeshDB.Radio, Common.Mesh.Radio>();
                cfg.CreateMap<MeshDB.Event, Event>();
                cfg.CreateMap<MeshDB.RSSIInfo, RSSIInfo>();
                cfg.CreateMap<MeshDB.NoiseInfo, NoiseInfo>();
                cfg.CreateMap<MeshDB.RouteInfo, Common.Mesh.RouteInfo>();
                cfg.CreateMap<MeshDB.RadioPGM, RadioPGM>();
                // There is no ClientCode condition when reading from the DB, so rows with an empty
                // ClientCode still map in full.
                cfg.CreateMap<MeshDB.ClientCodePartition, ClientCodePartition>();
                cfg.CreateMap<MeshDB.ClientEventCode, ClientEventCode>();
                cfg.CreateMap<MeshDB.AlarmCentral, AlarmCentral>();
                cfg.CreateMap<MeshDB.Zone, Zone>();
                cfg.CreateMap<MeshDB.PGM, PGM>();
                cfg.CreateMap<MeshDB.Partition, Partition>();
                cfg.CreateMap<MeshDB.Relays, Relays>();
                cfg.CreateMap<MeshDB.Inputs, Inputs>();
                cfg.CreateMap<MeshDB.UserAccount, Common.Mesh.UserAccount>();

                // now if i want to go straight between db and dto
                cfg.CreateMap<MeshDB.MeshNetwork, MeshDTO.MeshNetworkDTO>();
                // Direct DB to DTO maps turn a MeshDB graph into DTOs without a domain step, and
                // none of them adds a back-link hook.
                cfg.CreateMap<MeshDB.MasterRadio, MeshDTO.MasterRadioDTO>();
                cfg.CreateMap<MeshDB.Radio, MeshDTO.RadioDTO>();
                cfg.CreateMap<MeshDB.Event, MeshDTO.EventDTO>();
                cfg.CreateMap<MeshDB.RSSIInfo, MeshDTO.RSSIInfoDTO>();
                cfg.CreateMap<MeshDB.NoiseInfo, MeshDTO.NoiseInfoDTO>();
                cfg.CreateMap<MeshDB.RouteInfo, RouteInfoDTO>();
                cfg.CreateMap<MeshDB.RadioPGM, MeshDTO.RadioPGMDTO>();
                // The ClientCode rule again: an empty ClientCode on the DB row leaves every DTO
                // member unset.
                cfg.CreateMap<MeshDB.ClientCodePartition, MeshDTO.ClientCodePartitionDTO>()
                    .ForAllMembers(opt => opt.Condition(context => context.ClientCode != ""));
                cfg.CreateMap<MeshDB.ClientEventCode, MeshDTO.ClientEventCodeDTO>();
                // Every member is copied only when the source LastMessageReceived has a value. For
                // a row whose LastMessageReceived is null, the DTO keeps its prior values in all
                // members, not just that one. The domain to DTO map for this type has no such
                // limit.
                cfg.CreateMap<MeshDB.AlarmCentral, MeshDTO.AlarmCentralDTO>()
                    .ForAllMembers(opt => opt.Condition(context => context.LastMessageReceived.HasValue));
                cfg.CreateMap<MeshDB.Zone, MeshDTO.ZoneDTO>();
                cfg.CreateMap<MeshDB.PGM, MeshDTO.PGMDTO>();
                cfg.CreateMap<MeshDB.Partition, MeshDTO.PartitionDTO>();
                cfg.CreateMap<MeshDB.Relays, MeshDTO.RelaysDTO>();
                cfg.CreateMap<MeshDB.Inputs, MeshDTO.InputsDTO>();
                cfg.CreateMap<MeshDB.UserAccount, MeshDTO.UserAccountDTO>();


                // MeshDTO to MeshDB
                cfg.CreateMap<MeshDTO.MeshNetworkDTO, MeshDB.MeshNetwork>();
                // DTO to DB maps repeat the back-link step, so a DB network built from a DTO has
                // each master radio's MeshNet pointing at it.
                cfg.CreateMap<MeshDTO.MeshNetworkDTO, MeshDB.MeshNetwork>()
                    .AfterMap((s, d) =>
                    {
                        // i.e. the current object's master radio list
                        foreach (var item in d.MasterRadios)
                        {
                            item.MeshNet = d;
                        }
                    });
                cfg.CreateMap<MeshDTO.MasterRadioDTO, MeshDB.MasterRadio>();
                // Likewise, each DB radio in the new master radio's Radios list gets MasterRd set
                // to that master radio.
                cfg.CreateMap<MeshDTO.MasterRadioDTO, MeshDB.MasterRadio>()
                    .AfterMap((s, d) =>
                    {
                        // i.e. the current object's radio list
                        foreach (var item in d.Radios)
                        {
                            item.MasterRd = d;
                        }
                    });
                cfg.CreateMap<MeshDTO.RadioDTO, MeshDB.Radio>();
                cfg.CreateMap<MeshDTO.EventDTO, MeshDB.Event>();
                cfg.CreateMap<MeshDTO.RSSIInfoDTO, MeshDB.RSSIInfo>();
                cfg.CreateMap<MeshDTO.NoiseInfoDTO, MeshDB.NoiseInfo>();
                cfg.CreateMap<RouteInfoDTO, MeshDB.RouteInfo>();
                cfg.CreateMap<MeshDTO.RadioPGMDTO, MeshDB.RadioPGM>();
                // There is no ClientCode condition when writing DTOs into DB objects.
                cfg.CreateMap<MeshDTO.ClientCodePartitionDTO, MeshDB.ClientCodePartition>();
                cfg.CreateMap<MeshDTO.ClientEventCodeDTO, MeshDB.ClientEventCode>();
                cfg.CreateMap<MeshDTO.AlarmCentralDTO, MeshDB.AlarmCentral>();
                cfg.CreateMap<MeshDTO.ZoneDTO, MeshDB.Zone>();
                cfg.CreateMap<MeshDTO.PGMDTO, MeshDB.PGM>();
                cfg.CreateMap<MeshDTO.PartitionDTO, MeshDB.Partition>();
                cfg.CreateMap<MeshDTO.RelaysDTO, MeshDB.Relays>();
                cfg.CreateMap<MeshDTO.InputsDTO, MeshDB.Inputs>();
                cfg.CreateMap<MeshDTO.UserAccountDTO, MeshDB.UserAccount>();



                // A null source collection maps to null instead of a new empty collection.
                cfg.AllowNullCollections = true;
                // A null source member gives a null destination member instead of a newly created
                // object for that part of the graph.
                cfg.AllowNullDestinationValues = true;
            });


        }
    }
}
