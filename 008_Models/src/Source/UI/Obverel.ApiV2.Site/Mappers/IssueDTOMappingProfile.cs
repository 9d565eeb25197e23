/*
 * Registers AutoMapper maps that turn per-entity issue criteria DTOs into reference-entity
 * filters, each copying the criterion's identifier and name. The maps are recorded on the profile
 * when its constructor runs, so they apply once the profile is added to a mapper configuration.
 * CreateMap returns a fluent expression that is not needed after configuration, so each one is
 * discarded. Most criteria map to ReferenceEntityIntIdFilterDTO. Location criteria map to the
 * domain-layer ReferencedEntityStringIdFilter instead.
 */
namespace Obverel.ApiV2.Site.Mappers
{
    using AutoMapper;
    using Obverel.ApiV2.Site.Models.DTO;
    using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
    using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
    using Obverel.Domain.Models.Filters.FieldFilters;

    /// <summary>Automapper configuration for <see cref="Issue"/> entity in respect to Issue DTOs.</summary>
    /// <seealso cref="Profile" />
    public partial class IssueDTOMappingProfile : Profile
    {
        /// <summary>Initializes a new instance of the <see cref="IssueDTOMappingProfile"/> class.</summary>
        public IssueDTOMappingProfile()
        {
            // Only Name is configured explicitly here. Any other destination member, Iid included,
            // is filled only by AutoMapper's same-name matching, so it is copied only if the
            // source has a member with a matching name.
            _ = this.CreateMap<CauseEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            // The explicit MapFrom expressions bind each destination member to a specific source
            // property, so renaming Iid or Name on either side needs a matching change here.
            _ = this.CreateMap<ClassEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<ConfigItemEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<IssueTypeEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<IssueFormEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            // Location is the only map here whose destination is ReferencedEntityStringIdFilter
            // rather than ReferenceEntityIntIdFilterDTO. Callers mapping location criteria must
            // therefore ask for that destination type, or AutoMapper finds no configured map.
            _ = this.CreateMap<LocationEntityCriteriaDTO, ReferencedEntityStringIdFilter>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<OrganizationEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<PriorityEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<ProjectEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<IssueTemplateEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<ResponsibleDepartmentEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            _ = this.CreateMap<SeverityEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
            // Each source type is paired with exactly one destination, so a mapper asked for a
            // pair not registered in this profile reports a missing map.
            _ = this.CreateMap<ServiceLevelEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(opt => opt.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(opt => opt.Name, opt => opt.MapFrom(src => src.Name));
        }
    }
}
