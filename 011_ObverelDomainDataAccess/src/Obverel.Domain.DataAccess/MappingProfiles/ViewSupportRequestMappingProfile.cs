/*
 * AutoMapper profile that maps QueriedSupportRequest to ViewSupportRequest. The flat
 * requesting-user name, id and iid columns are combined into one ReferencedEntityStringId, and
 * CreatedDate takes CreatedDateUtc.
 */
using AutoMapper;
using Obverel.Domain.Models.SupportUser;

namespace Obverel.Domain.DataAccess.MappingProfiles;

public class ViewSupportRequestMappingProfile : Profile
{
    public ViewSupportRequestMappingProfile()
    {
        // The user entity is built unconditionally here, without the null checks or name decoding
        // that ReferencedEntityHelper applies.
        CreateMap<QueriedSupportRequest, ViewSupportRequest>()
            .ForMember(dest => dest.RequestingUser, opt => opt.MapFrom(src => new global::Obverel.Domain.Models.ReferencedEntityStringId(src.RequestingUserName, src.RequestingUserId, src.RequestingUserIid)))
            .ForMember(dest => dest.CreatedDate, opt => opt.MapFrom(src => src.CreatedDateUtc))
            .ForMember(dest => dest.RequestType, opt => opt.MapFrom(src => src.RequestType))
            .ForMember(dest => dest.DurationInMinutes, opt => opt.MapFrom(src => src.DurationInMinutes));
    }
}
