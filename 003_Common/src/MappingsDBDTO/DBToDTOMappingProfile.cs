/*
 * AutoMapper profile that defines no maps and only reports a fixed profile name.
 */
using AutoMapper;

namespace Common.MappingsDBDTO
{
    class DBToDTOMappingProfile : Profile
    {
        public override string ProfileName
        {
            get
            {
                return "DBToDTOMappingProfile";
            }
        }
    }
}
