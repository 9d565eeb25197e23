/*
 * Registers AutoMapper maps for issue substatus history. It turns view rows into result DTOs, and
 * it turns the API's filter, paging and sort DTOs into domain filter objects. The root filter maps
 * reuse member settings through a chain of IncludeBase calls: root filter, then
 * AdvancedRootFilter, then FilterBase.
 */
using System;
using System.Linq;

using AutoMapper;

using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.History.IssueSubstatusHistory;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;

namespace Obverel.ApiV2.Site.Mappers
{
    /// <summary>
    /// Defines the mapping profiles from Issue History API DTO models to ObveRel Core Business's equivalents.
    /// </summary>
    public class IssueSubstatusHistoryDTOMappingProfile : Profile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IssueSubstatusHistoryDTOMappingProfile"/> class.
        /// </summary>
        public IssueSubstatusHistoryDTOMappingProfile()
        {
            // Issue Substatus
            CreateMap<ViewSubstatusHistory, IssueSubstatusHistoryDTO>();
            // Members are matched by name only, with no custom rules.
            CreateMap<IssueSubstatusHistoryFilterDTO, IssueSubstatusHistoryFilter>();
            // The DTO's SortField and SortDirection names differ from Field and Direction, so they
            // are mapped explicitly.
            CreateMap<IssueSubstatusHistoryPageAndSortDTO, Sort<IssueSubstatusHistorySortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));
            // Sort is built by passing the whole page-and-sort DTO through the Sort map above.
            // Sorts and ReturnAll are ignored, so mapping leaves them unset.
            CreateMap<IssueSubstatusHistoryPageAndSortDTO, FilterBase<IssueSubstatusHistorySortOptions>>()
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());
            // IncludeBase reuses the AdvancedRootFilter member settings, which in turn carry the
            // FilterBase settings.
            CreateMap<IssueSubstatusHistoryPageAndSortDTO, IssueSubstatusHistoryRootFilter>()
                .IncludeBase<IssueSubstatusHistoryPageAndSortDTO, AdvancedRootFilter<IssueSubstatusHistoryFilter, IssueSubstatusHistorySortOptions>>();
            CreateMap<IssueSubstatusHistoryRootFilterDTO, IssueSubstatusHistoryRootFilter>()
                .IncludeBase<IssueSubstatusHistoryPageAndSortDTO, AdvancedRootFilter<IssueSubstatusHistoryFilter, IssueSubstatusHistorySortOptions>>();
            // AutoMapper resolves included maps when the configuration is built, so declaring this
            // map after its users is fine.
            CreateMap<IssueSubstatusHistoryPageAndSortDTO, AdvancedRootFilter<IssueSubstatusHistoryFilter, IssueSubstatusHistorySortOptions>>()
                .IncludeBase<IssueSubstatusHistoryPageAndSortDTO, FilterBase<IssueSubstatusHistorySortOptions>>();
        }
    }
}
