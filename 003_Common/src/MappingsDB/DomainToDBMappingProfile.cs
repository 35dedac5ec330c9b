/*
 * AutoMapper profile that defines no maps and only reports a fixed profile name.
 */
using AutoMapper;

namespace Common.MappingsDB
{
    class DomainToDBMappingProfile : Profile
    {
        public override string ProfileName
        {
            get
            {
                return "DomainToDBMappingProfile";
            }
        }
    }
}
