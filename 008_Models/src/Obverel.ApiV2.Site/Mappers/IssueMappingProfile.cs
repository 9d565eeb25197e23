/*
 * AutoMapper profile that converts API-layer DTOs into domain commands, filters and search
 * results, and several criteria DTOs into a common reference filter DTO. All maps are registered
 * once in the constructor, and the profile holds no state of its own. Any member not configured
 * here is matched by AutoMapper's name convention, so renaming a property on either side silently
 * changes what gets copied unless an explicit rule covers it.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.DTO.Issues.Properties.Lists.Create;
using Obverel.ApiV2.Site.Models.DTO.Issues.Properties.Lists.Edit;
using Obverel.ApiV2.Site.Models.DTO.Issues.Properties.Lists.Extended.Create;
using Obverel.ApiV2.Site.Models.DTO.Issues.Properties.Lists.Extended.Edit;
using Obverel.ApiV2.Site.Models.DTO.Issues.Reference;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.Search;
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Obverel.Domain.Business.Issues.Close.Models;
using Obverel.Domain.Business.Issues.Search.Models;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Customers;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.Create.Results;
using Obverel.Domain.Models.Issue.Status.Results;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Issue.Update.Results;
using Obverel.Domain.Models.Issues;
using Obverel.Domain.Models.Issues.Search;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.Users;
using System.Linq;
using AddModels = Obverel.Domain.Models.Issues.Add;
using SearchModels = Obverel.Domain.Models.Issues.Search;

namespace Obverel.ApiV2.Site.Mappers
{
    public class IssueDTOMappingProfile : Profile
    {
        public IssueDTOMappingProfile()
        {

            // AddProperties is filled from the whole source DTO rather than from one of its
            // members. AutoMapper therefore needs a separate map from AddIssueWorkHistoryNoteDTO
            // to the AddProperties type; without one, mapping this note fails.
            CreateMap<AddIssueWorkHistoryNoteDTO, Obverel.Domain.Models.Issues.Add.AddIssueWorkHistoryNote>()
                .ForMember(dest => dest.AddProperties, opt => opt.MapFrom(src => src));



            // The item and result maps rely only on matching member names, with no per-member
            // rules.
            CreateMap<IssueSearchResultItemDTO, IssueSearchResultItem>();
            CreateMap<IssueSearchResultDTO, IssueSearchResult>();
            // ForPath writes into the nested CommandRequestedByUser.UserAcceptLanguage objects,
            // creating them on the destination as needed. The languages are copied with ToArray,
            // so a source list such as "en-US","fr" becomes a new two-element array on the domain
            // command.
            CreateMap<SearchIssuesDTO, SearchIssues>()
                .ForPath(dest => dest.CommandRequestedByUser.UserAcceptLanguage.PreferredLanguages, opt => opt.MapFrom(src => src.CommandRequestedByUser.UserAcceptLanguage.PreferredLanguages.ToArray()))
                ;


            #region Reference Filters

            // Each criteria DTO in this region maps onto the same ReferenceEntityIntIdFilterDTO
            // shape, carrying only Iid and Name by explicit rule.
            CreateMap<SubStatusEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>();
            CreateMap<SubStatusEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                ;

            CreateMap<SubType1EntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>();
            CreateMap<SubType1EntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                ;


            CreateMap<SubType2EntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>();
            CreateMap<SubType2EntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                ;

            CreateMap<SubType3EntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>();
            CreateMap<SubType3EntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                ;

            CreateMap<SubType4EntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>();
            CreateMap<SubType4EntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                ;


            CreateMap<IssueEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>();
            CreateMap<IssueEntityCriteriaDTO, ReferenceEntityIntIdFilterDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
                ;

            #endregion Reference Filters

            #region UDFs

            // SortBy is ignored, so it is left at the destination's default. Sort is built from
            // the whole filter DTO through the Sort map below, so that map must stay registered
            // for this one to work.
            CreateMap<AdvancedIssueUdfDefinitionFilterDTO, AdvancedUdfDefinitionFilter>()
                .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src.Filter))
                .ForMember(dest => dest.SortBy, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                ;

            // Only SortField and SortDirection feed the sort. For example, a DTO with SortField
            // set and SortDirection set yields a Sort<UdfDefinitionsSortOptions> whose Field and
            // Direction hold those two values.
            CreateMap<AdvancedIssueUdfDefinitionFilterDTO, Obverel.Domain.Models.Filters.Sort<UdfDefinitionsSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // This map relies entirely on name matching.
            CreateMap<IssueUdfDefinitionFilterDTO, UdfDefinitionsFilter>();

            #endregion

            #region Close Duplicate Issues

            // CommandRequestedByUser is ignored, so the mapped command has no requesting user.
            // Code that needs that value has to set it after mapping.
            CreateMap<CloseDuplicateIssuesDTO, CloseDuplicateIssues>()
                .ForMember(dest => dest.CommandRequestedByUser, opt => opt.Ignore())
            ;

            #endregion

            #region Issue Patch

            // Path is mapped explicitly, and the other PatchRequest members are matched by name.
            CreateMap<PatchIssueDTO, PatchRequest>()
                .ForMember(dest => dest.Path, opt => opt.MapFrom(src => src.Path))
                ;

            #endregion

        }
    }




}
