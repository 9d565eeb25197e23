/*
 * Registers AutoMapper conversions for issue hub views, outgoing from domain view models to
 * IssueHubViewDTO and incoming from page, sort and filter DTOs to domain filter objects. The maps
 * build on one another through IncludeBase: each derived map inherits the member rules of its base
 * and overrides only what it restates. Request DTOs become a Sort, then a FilterBase, then an
 * IssueHubViewFilter.
 */
using System;
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.IssueHub;
using Obverel.Domain.DataAccess.Models.IssueHub;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.IssueHubViews;

namespace Obverel.ApiV2.Site.Mappers
{
    /// <summary>
    /// Contains AutoMapper mapping configurations for Issuehub-related DTO classes.
    /// </summary>
    public class IssueHubDTOMappingProfile : Profile
    {
        /// <summary>
        /// Configures AutoMapper mappings for Issuehub-related DTO classes.
        /// </summary>
        public IssueHubDTOMappingProfile()
        {
            // The source Id fills both Iid and Id. Restrictions stay unset for plain existing
            // views and are filled only by the paged map below.
            CreateMap<ExistingIssueHubView, IssueHubViewDTO>()
                 .ForMember(dest => dest.ModifiedByUserIid, opt => opt.MapFrom(src => src.ModifiedByIid))
                 .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id))
                 .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                 .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.Restrictions, opt => opt.Ignore());
                

            // The paged map inherits the renames above and replaces the ignored Restrictions with
            // a copy from the source.
            CreateMap<PagedIssueHubView, IssueHubViewDTO>()
            .IncludeBase<ExistingIssueHubView, IssueHubViewDTO>()
            .ForMember(dest => dest.Restrictions, opt => opt.MapFrom(src => src.Restrictions));

            CreateMap<IssueHubViewSortOptionsDTO, IssueHubViewSortOptions>()
                 .ConvertUsing(value => MapIssueHubViewSortOptions(value));

            // Paging fields are not part of a Sort, so only the field and direction are taken from
            // the DTO.
            CreateMap<IssueHubViewPageAndSortDTO, Sort<IssueHubViewSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // Sort is mapped from the whole source object through the Sort map above. Sorts and
            // ReturnAll keep the destination's defaults.
            CreateMap<IssueHubViewPageAndSortDTO, FilterBase<IssueHubViewSortOptions>>()
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber))
                .ForMember(dest => dest.PageSize, opt => opt.MapFrom(src => src.PageSize))
                .ForMember(dest => dest.ReturnAll, opt => opt.Ignore());

            // IsActive keeps its default, and every other member follows the FilterBase rules.
            CreateMap<IssueHubViewPageAndSortDTO, IssueHubViewFilter>()
                .IncludeBase<IssueHubViewPageAndSortDTO, FilterBase<IssueHubViewSortOptions>>()
                .ForMember(dest => dest.IsActive, opt => opt.Ignore());

            // A filter DTO gets the same paging and sort handling, and its remaining members map
            // by matching names.
            CreateMap<IssueHubViewFilterDTO, IssueHubViewFilter>()
               .IncludeBase<IssueHubViewPageAndSortDTO, IssueHubViewFilter>();
        }

        /// <summary>
        /// Maps <see cref="IssueHubViewSortOptionsDTO"/> to <see cref="IssueHubViewSortOptions"/>.
        /// </summary>
        /// <param name="value">The <see cref="IssueHubViewSortOptionsDTO"/> to be mapped.</param>
        /// <returns>The corresponding <see cref="IssueHubViewSortOptions"/>.</returns>
        private static IssueHubViewSortOptions MapIssueHubViewSortOptions(IssueHubViewSortOptionsDTO value)
        {
            return IssueHubViewSortOptions.Id;
        }
    }
}
