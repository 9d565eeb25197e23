/*
 * Turns task query DTOs into domain search criteria for AutoMapper. Sort fields become a Sort of
 * IssueTaskSortOptions, paging fields copy across, and filter bodies map into IssueTaskFilter.
 * Plain page-and-sort and advanced request shapes feed the same root filter types, and each takes
 * its Sort from MapIssueTaskSort while SortOnColumn is ignored.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Mappers.Interfaces;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;
using Obverel.ApiV2.Site.Models.DTO.Shared;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Filters.ItemProperties;
using Obverel.Domain.Models.Issue.Tasks;

namespace Obverel.ApiV2.Site.Mappers;

public partial class IssueTaskDTOMappingProfile : Profile
{
    /// <summary>
    /// Registers every map once, when AutoMapper builds its configuration; member options given
    /// here override AutoMapper's default matching by name.
    /// </summary>
    public IssueTaskDTOMappingProfile()
    {
        // ---- From DTO to Search Criteria (Filters) ---- 
        // ---- Specialized: SubStatus reference criteria ----

        CreateMap<IssueTasksFilterDTO, IssueTaskFilter>()
            .ForMember(f => f.SubStatusOnNo,
                opt => opt.MapFrom(src => src.SubStatusOnNo))
            .ForMember(f => f.SubStatusOnNA,
                opt => opt.MapFrom(src => src.SubStatusOnNA));
        // ---- Specialized: page and sort ----

        CreateMap<IssueTaskPageAndSortDTO, Sort<IssueTaskSortOptions>>()
            .ForMember(s => s.Column,
                opt => opt.MapFrom(src => src.SortField))
            .ForMember(s => s.Direction,
                opt => opt.MapFrom(src => src.SortDirection));

        // Include marks the IssueTaskRootFilter map below as derived, so mapping to FilterBase
        // uses it when that destination type is asked for; Ignore keeps configuration validation
        // from demanding sources for the two ignored members.
        CreateMap<IssueTaskPageAndSortDTO, FilterBase<IssueTaskSortOptions>>()
            .Include<IssueTaskPageAndSortDTO, IssueTaskRootFilter>()
            .ForMember(f => f.SortOnColumn, opt => opt.Ignore())
            .ForMember(f => f.Sort,
                opt => opt.MapFrom(src => MapIssueTaskSort(src)))
            .ForMember(f => f.PageNumber,
                opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(f => f.PageSize,
                opt => opt.MapFrom(src => src.PageSize))
            .ForMember(f => f.IncludeTotalCountOnDbCount,
                opt => opt.Ignore());
        // Restates the base settings and also copies Filter, so a page-and-sort request yields a
        // full root filter whose Sort is built by MapIssueTaskSort from the whole DTO.
        CreateMap<IssueTaskPageAndSortDTO, IssueTaskRootFilter>()
            .ForMember(f => f.PageNumber,
                opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(f => f.PageSize,
                opt => opt.MapFrom(src => src.PageSize))
            .ForMember(f => f.IncludeTotalCountOnDbCount,
                opt => opt.Ignore())
            .ForMember(f => f.SortOnColumn,
                opt => opt.Ignore())
            .ForMember(f => f.Sort,
                opt => opt.MapFrom(src => MapIssueTaskSort(src)))
            .ForMember(f => f.Filter,
                opt => opt.MapFrom(src => src.Filter));


        // Advanced requests reach the same root filter type; Filter, paging and Sort map as they
        // do for page-and-sort DTOs.
        CreateMap<AdvancedIssueTaskFilterDTO, IssueTaskRootFilter>()
            .ForMember(f => f.Filter,
                opt => opt.MapFrom(src => src.Filter))
            .ForMember(f => f.SortOnColumn,
                opt => opt.Ignore())
            .ForMember(f => f.Sort,
                opt => opt.MapFrom(src => MapIssueTaskSort(src)))
            .ForMember(f => f.PageNumber,
                opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(f => f.PageSize,
                opt => opt.MapFrom(src => src.PageSize));

        // Targets the generic advanced root filter closed over IssueTaskFilter, for callers that
        // ask for that type instead of IssueTaskRootFilter.
        CreateMap<IssueTaskPageAndSortDTO, AdvancedRootFilter<IssueTaskFilter, IssueTaskSortOptions>>()
            .ForMember(f => f.Filter,
                opt => opt.MapFrom(src => src.Filter))
            .ForMember(f => f.SortOnColumn,
                opt => opt.Ignore())
            .ForMember(f => f.Sort,
                opt => opt.MapFrom(src => MapIssueTaskSort(src)))
            .ForMember(f => f.PageNumber,
                opt => opt.MapFrom(src => src.PageNumber))
            .ForMember(f => f.PageSize,
                opt => opt.MapFrom(src => src.PageSize))
            .ForMember(f => f.IncludeTotalCountOnDbCount,
                opt => opt.Ignore());

        // The type arguments fix the source member types as IntCriteriaDTO and StringCriteriaDTO,
        // so Iid and Name go through the maps from those criteria types.
        CreateMap<TaskGroupEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
            .ForMember(d => d.Iid, opt => opt.MapFrom<IntCriteriaDTO>(src => src.Iid))
            .ForMember(d => d.Name, opt => opt.MapFrom<StringCriteriaDTO>(src => src.Name));
    }
}
