/*
 * Empty AutoMapper profile; it declares no type maps of its own.
 */
using AutoMapper;

namespace Common.MappingsDBDTO
{
    class DTOToDBMappingProfile : Profile
    {
    }
}
