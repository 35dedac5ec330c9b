/*
 * AutoMapper profile that defines no maps and only reports a fixed profile name.
 */
using AutoMapper;

namespace Common.MappingsDTO
{
    class DomainToDTOMappingProfile : Profile
    {
        public override string ProfileName
        {
            get
            {
                return "DomainToDTOMappingProfile";
            }
        }
    }
}
