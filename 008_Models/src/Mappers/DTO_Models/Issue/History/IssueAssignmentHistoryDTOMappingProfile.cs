/*
 * Registers AutoMapper maps that turn assignment-history view models into DTOs and incoming
 * filter, paging and sort DTOs into domain filter objects. The filter maps chain through
 * IncludeBase, so root filters reuse the Sort rule defined once on the FilterBase map.
 */
using AutoMapper;
using Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;
using Obverel.ApiV2.Site.Models.DTO.History.IssueAssignmentHistory;
using Obverel.Domain.Models.Filters;

namespace Obverel.ApiV2.Site.Mappers
{
    public class IssueAssignmentHistoryDTOMappingProfile : Profile
    {
        public IssueAssignmentHistoryDTOMappingProfile()
        {
            // Members are matched by name, with no custom rules.
            CreateMap<ViewAssignmentHistory, IssueAssignmentHistoryDTO>();
            CreateMap<IssueAssignmentHistoryFilterDTO, IssueAssignmentHistoryFilter>();
            // The source names differ from Field and Direction, so both are set explicitly.
            CreateMap<IssueAssignmentHistoryPageAndSortDTO, Sort<IssueAssignmentHistorySortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // Sort is built from the whole source using the map above, while Sorts and ReturnAll
            // are not mapped.
            CreateMap<IssueAssignmentHistoryPageAndSortDTO, FilterBase<IssueAssignmentHistorySortOptions>>()
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());
            
            // Inherits the AdvancedRootFilter map and, through it, the FilterBase Sort rule.
            CreateMap<IssueAssignmentHistoryPageAndSortDTO, IssueAssignmentHistoryRootFilter>()
                .IncludeBase<IssueAssignmentHistoryPageAndSortDTO, AdvancedRootFilter<IssueAssignmentHistoryFilter, IssueAssignmentHistorySortOptions>>();

            CreateMap<IssueAssignmentHistoryRootFilterDTO, IssueAssignmentHistoryRootFilter>()
                .IncludeBase<IssueAssignmentHistoryPageAndSortDTO, AdvancedRootFilter<IssueAssignmentHistoryFilter, IssueAssignmentHistorySortOptions>>();

            CreateMap<IssueAssignmentHistoryPageAndSortDTO, AdvancedRootFilter<IssueAssignmentHistoryFilter, IssueAssignmentHistorySortOptions>>()
                .IncludeBase<IssueAssignmentHistoryPageAndSortDTO, FilterBase<IssueAssignmentHistorySortOptions>>();
        }
    }
}
