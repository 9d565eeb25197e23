/*
 * Registers AutoMapper conversions that map referenced-entity domain models to DTOs, incoming
 * filter DTOs to domain filters, and string-keyed referenced entities to ReferencedUser.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.User;

namespace Obverel.ApiV2.Site.Mappers
{
    public class ReferencedEntityMappingProfile : Profile
    {
        public ReferencedEntityMappingProfile()
        {
            CreateMap<ReferencedEntityIntId, ReferencedEntityIntIdDTO>();
            CreateMap<ReferencedEntityStringId, ReferencedEntityStringIdDTO>();

            // Filter maps run the other way, from request DTO to domain filter, and copy each
            // listed member through an explicit source expression.
            CreateMap<ReferenceEntityIntIdFilterDTO, ReferencedEntityIntIdFilter>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name));

            CreateMap<ReferencedEntityStringIdFilterDTO, ReferencedEntityStringIdFilter>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id));

            // Built with the ReferencedUser constructor instead of member matching, so a null Iid
            // becomes 0 as the third argument.
            CreateMap<ReferencedEntityStringId, ReferencedUser>()
            .ConstructUsing(src => new ReferencedUser(src.Name, src.Id, src.Iid ?? 0));
        }
    }
}
