/*
 * Converts cause DTOs from the API layer into domain types, and back, through AutoMapper. Domain
 * ViewCause becomes CauseDTO for responses. Paging, sorting, filter, create and update request
 * DTOs become domain filter and command objects. Sort values pass through the enum converters and
 * the shared MapCauseSortOptions switch. Both filter maps get their paging and sort members from
 * the FilterBase map through IncludeBase.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Causes;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.Domain.Models.Causes;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.ApiV2.Site.Mappers
{
    public class CauseDTOMappingProfile:Profile
    {
        public CauseDTOMappingProfile()
        {
            CreateMap<ViewCause, CauseDTO>();

            // Builds one sort entry from the flat request. Field goes through the switch below.
            // Direction is converted by the SortDirectionDTO map further down.
            CreateMap<CausePageAndSortDTO, Sort<CauseSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => MapCauseSortOptions(src.SortField)))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));
            
            // Sort maps from the whole source object, so it reuses the Sort map above. Sorts and
            // ReturnAll are ignored and keep the destination's default values.
            CreateMap<CausePageAndSortDTO, FilterBase<CauseSortOptions>>()
                .ForMember(dest => dest.Sorts,opt=>opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize))
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());
            
            // Only Asc becomes Ascending. Every other value becomes Descending, including an
            // undefined cast such as (SortDirectionDTO)7.
            CreateMap<SortDirectionDTO, SortDirection>()
                .ConvertUsing(value => value == SortDirectionDTO.Asc ? SortDirection.Ascending : SortDirection.Descending);
            
            CreateMap<CauseSortOptionsDTO, CauseSortOptions>()
                .ConvertUsing(value => MapCauseSortOptions(value));

            // Covers paging-only requests. Each criteria and audit member is ignored, so no field
            // filter is set. Paging and sort come from the included base map.
            CreateMap<CausePageAndSortDTO, CauseFilter>()
                .IncludeBase<CausePageAndSortDTO, FilterBase<CauseSortOptions>>()
                .ForMember(src => src.Id, opt => opt.Ignore())
                .ForMember(src => src.Iid, opt => opt.Ignore())
                .ForMember(src => src.Name, opt => opt.Ignore())
                .ForMember(src => src.DisplayOrder, opt => opt.Ignore())
                .ForMember(src => src.CreatedBy, opt => opt.Ignore())
                .ForMember(src => src.CreatedByUserIid, opt => opt.Ignore())
                .ForMember(src => src.CreatedDate, opt => opt.Ignore())
                .ForMember(src => src.ModifiedBy, opt => opt.Ignore())
                .ForMember(src => src.ModifiedByUserIid, opt => opt.Ignore())
                .ForMember(src => src.ModifiedDate, opt => opt.Ignore());

            // Only the Iid criteria from the request is copied, and it goes into the filter's Id
            // member.
            CreateMap<CauseFilterDTO, CauseFilter>()
                .IncludeBase<CausePageAndSortDTO, FilterBase<CauseSortOptions>>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom<IntCriteriaDTO>(src => src.Iid));
            
            // Name and DisplayOrder are mapped explicitly. Any other CreateCause members follow
            // AutoMapper's name-matching rules.
            CreateMap<CreateCauseDTO, CreateCause>()
                .ForMember(dst=>dst.Name,opt=>opt.MapFrom(src=>src.Name))
                .ForMember(dst=>dst.DisplayOrder,opt=>opt.MapFrom(src=>src.DisplayOrder));
            
            // Id and Iid are ignored, so neither is read from the request body.
            CreateMap<UpdateCauseDTO, UpdateCause>()
                .ForMember(dst=>dst.Id, opt=>opt.Ignore())
                .ForMember(dst=>dst.Iid, opt=>opt.Ignore())
                .ForMember(dst=>dst.Name,opt=>opt.MapFrom(src=>src.Name))
                .ForMember(dst=>dst.DisplayOrder,opt=>opt.MapFrom(src=>src.DisplayOrder));
        }
        
        /// <summary>
        /// Values that match no case fall back to Iid. For example, (CauseSortOptionsDTO)99 sorts
        /// by Iid rather than throwing.
        /// </summary>
        private static CauseSortOptions MapCauseSortOptions(CauseSortOptionsDTO value) => value switch
        {
            CauseSortOptionsDTO.Iid => CauseSortOptions.Iid,
            CauseSortOptionsDTO.Name => CauseSortOptions.Name,
            CauseSortOptionsDTO.DisplayOrder => CauseSortOptions.DisplayOrder,
            CauseSortOptionsDTO.CreatedByUserIid => CauseSortOptions.CreatedByUserIid,
            CauseSortOptionsDTO.CreatedBy => CauseSortOptions.CreatedBy,
            CauseSortOptionsDTO.CreatedDate => CauseSortOptions.CreatedDate,
            CauseSortOptionsDTO.ModifiedBy => CauseSortOptions.ModifiedBy,
            CauseSortOptionsDTO.ModifiedByUserIid => CauseSortOptions.ModifiedByUserIid,
            CauseSortOptionsDTO.ModifiedDate => CauseSortOptions.ModifiedDate,
            _ => CauseSortOptions.Iid,
        };
    }
}
