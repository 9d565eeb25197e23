/*
 * Registers an AutoMapper map from a queried active support request to its view form, folding the
 * requesting user's name, id and iid into one ReferencedEntityStringId and copying Id across.
 */
using AutoMapper;
using Obverel.Domain.Models.SupportUser;

namespace Obverel.Domain.DataAccess.MappingProfiles
{
    public class ViewActiveSupportRequestMappingProfile : Profile
    {
        public ViewActiveSupportRequestMappingProfile()
        {
            CreateMap<QueriedActiveSupportRequest, ViewActiveSupportRequest>()
                .ForMember(dest => dest.RequestingUser, opt => opt.MapFrom(src =>
                    new Domain.Models.ReferencedEntityStringId(src.RequestingUserName, src.RequestingUserId, src.RequestingUserIid)))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.ExpirationDate, opt => opt.MapFrom(src => src.ExpirationDateUtc));
        }
    }
}
