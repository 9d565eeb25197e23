/*
 * Registers AutoMapper maps that turn audit-history request DTOs into domain filters, and domain
 * audit-history views into response DTOs. The page-and-sort DTO feeds a chain of included base
 * maps, so both root filters inherit its sort mappings.
 */
using AutoMapper;

using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.History.IssueAuditHistory;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;

namespace Obverel.ApiV2.Site.Mappers;

public class IssueAuditHistoryDTOMappingProfile : Profile
{
 public IssueAuditHistoryDTOMappingProfile()
 {
  CreateMap<ViewAuditHistory, IssueAuditHistoryDTO>();

  CreateMap<IssueAuditHistoryFilterDTO, AdvancedAuditHistoryFilter>();

  // SortField and SortDirection are renamed here; other members map by matching names.
  CreateMap<IssueAuditHistoryPageAndSortDTO, Sort<AdvancedAuditHistorySortOptions>>()
   .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
   .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

  // Sort is built from the whole source through the map above; Sorts and ReturnAll are left unset
  // by this map.
  CreateMap<IssueAuditHistoryPageAndSortDTO, FilterBase<AdvancedAuditHistorySortOptions>>()
   .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
   .ForMember(dest => dest.Sorts, opt => opt.Ignore())
   .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

  CreateMap<IssueAuditHistoryPageAndSortDTO, AdvancedAuditHistoryRootFilter>()
   .IncludeBase<IssueAuditHistoryPageAndSortDTO, AdvancedRootFilter<AdvancedAuditHistoryFilter, AdvancedAuditHistorySortOptions>>();

  // AutoMapper allows this IncludeBase only if this DTO derives from
  // IssueAuditHistoryPageAndSortDTO.
  CreateMap<AdvancedAuditHistoryFilterDTO, AdvancedAuditHistoryRootFilter>()
   .IncludeBase<IssueAuditHistoryPageAndSortDTO, AdvancedRootFilter<AdvancedAuditHistoryFilter, AdvancedAuditHistorySortOptions>>();

  // This is the middle link: the root-filter maps include it, and it includes the FilterBase map.
  CreateMap<IssueAuditHistoryPageAndSortDTO, AdvancedRootFilter<AdvancedAuditHistoryFilter, AdvancedAuditHistorySortOptions>>()
   .IncludeBase<IssueAuditHistoryPageAndSortDTO, FilterBase<AdvancedAuditHistorySortOptions>>();
 }
}
