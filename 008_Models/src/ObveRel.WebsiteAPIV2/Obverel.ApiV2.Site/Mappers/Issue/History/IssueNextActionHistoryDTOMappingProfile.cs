/*
 * Registers AutoMapper maps that turn next-action history read models into response DTOs, and
 * incoming filter, paging and sort DTOs into domain filter objects. The page-and-sort DTO feeds a
 * chain of maps: its SortField and SortDirection become a Sort, that Sort fills FilterBase, and
 * the root-filter maps pull in the advanced and base filter rules through IncludeBase.
 */
using Obverel.ApiV2.Site.Models.DTO.History.IssueNextActionHistory;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using AutoMapper;

namespace Obverel.ApiV2.Site.Mappers;

/// <summary>
/// All mapping configuration is built in the constructor; the profile has no fields.
/// </summary>
public class IssueNextActionHistoryDTOMappingProfile : Profile
{
    /// <summary>
    /// Sort is mapped from the whole source object, so it reuses the Sort map defined just before
    /// it. Sorts and ReturnAll are ignored and keep the destination's defaults, and configuration
    /// validation does not report them as unmapped. The root filter maps inherit these member rules
    /// through IncludeBase.
    /// </summary>
    public IssueNextActionHistoryDTOMappingProfile()
    {
        // Map Read Model to Response DTO
        CreateMap<ViewNextActionHistory, IssueNextActionHistoryDTO>();

        // Filter DTO -> Domain Model
        CreateMap<IssueNextActionHistoryFilterDTO, IssueNextActionHistoryFilter>();

        // Map IssueNextActionHistoryPageAndSortDTO -> Sort<IssueNextActionHistorySortOptions>
        CreateMap<IssueNextActionHistoryPageAndSortDTO, Sort<IssueNextActionHistorySortOptions>>()
            .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
            .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

        // Map IssueNextActionHistoryPageAndSortDTO -> FilterBase<IssueNextActionHistorySortOptions>
        CreateMap<IssueNextActionHistoryPageAndSortDTO, FilterBase<IssueNextActionHistorySortOptions>>()
            .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.Sorts, opt => opt.Ignore())
            .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

        // Map IssueNextActionHistoryPageAndSortDTO -> IssueNextActionHistoryRootFilter
        CreateMap<IssueNextActionHistoryPageAndSortDTO, IssueNextActionHistoryRootFilter>()
            .IncludeBase<IssueNextActionHistoryPageAndSortDTO, AdvancedRootFilter<IssueNextActionHistoryFilter, IssueNextActionHistorySortOptions>>();

        // Map IssueNextActionHistoryRootFilterDTO -> IssueNextActionHistoryRootFilter
        CreateMap<IssueNextActionHistoryRootFilterDTO, IssueNextActionHistoryRootFilter>()
            .IncludeBase<IssueNextActionHistoryPageAndSortDTO, AdvancedRootFilter<IssueNextActionHistoryFilter, IssueNextActionHistorySortOptions>>();

        // Map IssueNextActionHistoryPageAndSortDTO -> AdvancedRootFilter<IssueNextActionHistoryFilter, IssueNextActionHistorySortOptions>
        CreateMap<IssueNextActionHistoryPageAndSortDTO, AdvancedRootFilter<IssueNextActionHistoryFilter, IssueNextActionHistorySortOptions>>()
            .IncludeBase<IssueNextActionHistoryPageAndSortDTO, FilterBase<IssueNextActionHistorySortOptions>>();
    }
}
