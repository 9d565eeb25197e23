using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.Domain.DataAccess.Models;

namespace Obverel.ApiV2.Site.Mappers
{
    /// <summary>
    /// AutoMapper profile for mapping Restrictions domain models to API DTOs.
    /// </summary>
    public class RestrictionDTOMapper : Profile
    {
        /// <summary>
        /// Initializes a new instance of the RestrictionDTOMapper class.
        /// </summary>
        public RestrictionDTOMapper()
        {
            CreateMap<Restrictions, RestrictionsDTO>()
                .ForMember(dest => dest.Groups, opt => opt.MapFrom(src => src.GroupRestrictions))
                .ForMember(dest => dest.Organizations, opt => opt.MapFrom(src => src.OrganizationRestrictions));

            CreateMap<GroupSharedWith, RestrictionDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.SharedGroupNbr));

            CreateMap<OrganizationSharedWith, RestrictionDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.OrganizationId));
        }
    }
}
