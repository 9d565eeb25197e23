/*
 * Registers AutoMapper maps that carry issue data across the API boundary. Read-side maps turn
 * ViewIssue and its user-defined field values into response DTOs. Request-side maps turn incoming
 * filter, sort, patch and close-duplicate DTOs into domain query and command models. AutoMapper
 * runs the constructor once, when the profile is added to a configuration. Nested members such as
 * NestedFilters, UDF collections and criteria are then converted through the other maps declared
 * here, looked up by source and destination type.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Extensions;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters; // Added for FieldFilter DTOs
using Obverel.ApiV2.Site.Models.DTO.Issues; // Added for IssueFilterDTO
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Obverel.Domain.Common.Exceptions;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters; // Added for FieldFilter Domain Models
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedSetFilters;
using Obverel.Domain.Models.Issue; // Added for AdvancedIssueFilter
using Obverel.Domain.Models.UserDefinedFields;
using NuGet.Packaging;
using System;

namespace Obverel.ApiV2.Site.Mappers
{
    /// <summary>
    /// Defines the AutoMapper configuration profile for mapping between Issue-related Domain Models and DTOs.
    /// Contains specific mapping rules for handling differences in data structure and representation
    /// between the domain layer and the API layer.
    /// </summary>
    public partial class IssueDTOMappingProfile : Profile
    {
        /// <summary>
        /// Every map is declared here. In the ViewIssue map, target and required-by dates become
        /// DateOnly values that stay null when the source is null, and FirstResponseTime becomes a
        /// UTC DateTimeOffset through the site's extension methods.
        /// </summary>
        public IssueDTOMappingProfile()
        {
            // Profile is defined in subsections below.

            #region ViewIssue Mappings

            CreateMap<Obverel.Domain.Models.Issue.ViewIssue, Obverel.ApiV2.Site.Models.DTO.Issues.IssueDTO>()
                .ForMember(dest => dest.TargetDate, opt => opt.MapFrom(src => src.TargetDate.ToNullableDateOnly()))
                .ForMember(dest => dest.RequiredByDate, opt => opt.MapFrom(src => src.RequiredByDate.ToNullableDateOnly()))
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))

                .ForMember(dest => dest.FirstResponseTime, opt => opt.MapFrom(src => src.FirstResponseTime.ToUtcDateTimeOffset()));

            // The time of day is dropped, so a morning and an evening value on the same day give
            // the same DateOnly. A null Value becomes DateTime.MinValue and so maps to
            // DateOnly.MinValue rather than null.
            CreateMap<Domain.Models.Issue.BasicUdf<DateTime>, Obverel.ApiV2.Site.Models.DTO.Issues.Udfs.DateUdfDTO>()
                    .ForMember(key => key.Value, opt => opt.MapFrom(src => DateOnly.FromDateTime(src.Value ?? DateTime.MinValue)));

            // The domain type holds its data in Values while the DTO exposes Value, so the member
            // has to be named explicitly. AutoMapper then copies the collection element by
            // element.
            CreateMap<Obverel.Domain.Models.Issue.AssociatedIssueUdf, Obverel.ApiV2.Site.Models.DTO.Issues.Udfs.AssociatedIssueUdfDTO>()
                    .ForMember(key => key.Value, opt => opt.MapFrom(u => u.Values));

            // Same Values-to-Value renaming as the associated-issue map above.
            CreateMap<Obverel.Domain.Models.Issue.MultiSelectUdf, Obverel.ApiV2.Site.Models.DTO.Issues.Udfs.ListMultiSelectUdfDTO>()
                    .ForMember(key => key.Value, opt => opt.MapFrom(u => u.Values));

            // Matches members by name, and each UDF collection inside it is mapped through the
            // per-type maps below.
            CreateMap<IssueUdfs, IssueUdfsDTO>();
            CreateMap<TextUdf, TextUdfDTO>();
            // One TextUdf source serves two DTOs. Which one is produced depends only on the
            // destination type the caller asks for.
            CreateMap<TextUdf, LargeTextUdfDTO>();
            CreateMap<ListUdf, ListUdfDTO>();
            // Floating-point domain values feed the decimal DTO, so member conversion is left to
            // AutoMapper's built-in type converters.
            CreateMap<BasicUdf<double>, DecimalUdfDTO>();
            CreateMap<BasicUdf<int>, NumberUdfDTO>();
            CreateMap<BasicUdf<bool>, YesNoUdfDTO>();
            CreateMap<HyperlinkUdf, HyperlinkUdfDTO>();
            #endregion ViewIssue Mappings

            #region IssueFilterDTO -> AdvancedIssueFilter Mapping

            // Every member is named explicitly even though the names match. NestedFilters uses
            // this same map for each child filter, so a filter tree of any depth is converted one
            // level at a time.
            CreateMap<IssueFilterDTO, AdvancedIssueFilter>()
                .ForMember(dest => dest.QueryOperator, opt => opt.MapFrom(src => src.QueryOperator))
                .ForMember(dest => dest.NegateAll, opt => opt.MapFrom(src => src.NegateAll))
                .ForMember(dest => dest.NestedFilters, opt => opt.MapFrom(src => src.NestedFilters))
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Iid))
                .ForMember(dest => dest.IssueNumber, opt => opt.MapFrom(src => src.IssueNumber))
                .ForMember(dest => dest.IsOpen, opt => opt.MapFrom(src => src.IsOpen))
                .ForMember(dest => dest.Subject, opt => opt.MapFrom(src => src.Subject))
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(dest => dest.LaborHours, opt => opt.MapFrom(src => src.LaborHours))
                .ForMember(dest => dest.AutoAssignType, opt => opt.MapFrom(src => src.AutoAssignType))
                .ForMember(dest => dest.ShouldSuppressEmailNotifications, opt => opt.MapFrom(src => src.ShouldSuppressEmailNotifications))
                .ForMember(dest => dest.IsGlobalIssue, opt => opt.MapFrom(src => src.IsGlobalIssue))
                .ForMember(dest => dest.IsChildIssue, opt => opt.MapFrom(src => src.IsChildIssue))
                .ForMember(dest => dest.SubmittedDate, opt => opt.MapFrom(src => src.SubmittedDate))
                .ForMember(dest => dest.EnteredDate, opt => opt.MapFrom(src => src.EnteredDate))
                .ForMember(dest => dest.ClosedDate, opt => opt.MapFrom(src => src.ClosedDate))
                .ForMember(dest => dest.AssignedDate, opt => opt.MapFrom(src => src.AssignedDate))
                .ForMember(dest => dest.ReopenedDate, opt => opt.MapFrom(src => src.ReopenedDate))
                .ForMember(dest => dest.TargetDate, opt => opt.MapFrom(src => src.TargetDate))
                .ForMember(dest => dest.RequiredByDate, opt => opt.MapFrom(src => src.RequiredByDate))
                .ForMember(dest => dest.NextActionByDate, opt => opt.MapFrom(src => src.NextActionByDate))
                .ForMember(dest => dest.LastActivityDate, opt => opt.MapFrom(src => src.LastActivityDate))
                .ForMember(dest => dest.EscalateDate, opt => opt.MapFrom(src => src.EscalateDate));

            // Links the API and domain SubmissionMethod enums, which are separate types in
            // different namespaces.
            CreateMap<EnumCriteriaDTO<Obverel.ApiV2.Site.Models.DTO.Issues.SubmissionMethod>, EnumFilter<Obverel.Domain.Models.Issue.SubmissionMethod>>();
            CreateMap<IssueUdfFilterDTO, IssueUdfFilter>();
            CreateMap<UserDefinedFilterDTO<StringCriteriaDTO>, UserDefinedFilter<StringFilter>>();
            CreateMap<UserDefinedFilterDTO<IntCriteriaDTO>, UserDefinedFilter<IntFilter>>();
            CreateMap<UserDefinedFilterDTO<DateTimeCriteriaDTO>, UserDefinedFilter<DateFilter>>();
            CreateMap<UserDefinedFilterDTO<FloatCriteriaDTO>, UserDefinedFilter<FloatFilter>>();
            CreateMap<UserDefinedFilterDTO<BooleanCriteriaDTO>, UserDefinedFilter<BooleanFilter>>();
            // Associated-issue criteria are expressed as a filter over a collection of integer
            // entity IDs.
            CreateMap<UserDefinedFilterDTO<AssociatedIssueCriteriaDTO>, UserDefinedFilter<ReferencedEntityIntIdCollectionFilter>>();
            // Multi-select criteria target the same integer-ID collection filter as associated
            // issues, so both UDF kinds are filtered the same way in the domain.
            CreateMap<UserDefinedFilterDTO<MultiSelectCriteriaDTO>, UserDefinedFilter<ReferencedEntityIntIdCollectionFilter>>();
            CreateMap<AssociatedIssueCriteriaDTO, ReferencedEntityIntIdCollectionFilter>();
            CreateMap<MultiSelectCriteriaDTO, ReferencedEntityIntIdCollectionFilter>();
            // Asset references get their own domain filter type rather than the integer-ID
            // collection filter.
            CreateMap<Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters.AssetEntityCriteriaDTO, ReferencedAssetCollectionFilter>();

            #endregion IssueFilterDTO -> AdvancedIssueFilter Mapping

            // SortField and SortDirection are renamed to Field and Direction. Any member not named
            // here is matched by name.
            CreateMap<IssuePageAndSortDTO, Obverel.Domain.Models.Filters.Sort<AdvancedIssueSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            // Sort is built from the whole request object, not from one member, so it reads the
            // request's own sort field and direction. Sorts is ignored, so it keeps whatever the
            // domain object is constructed with.
            CreateMap<AdvancedIssueFilterDTO, AdvancedIssueRootFilter>()
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore());

            // RequestingUser is not part of the request body. The caller has to set it after
            // mapping, or it stays at its default.
            CreateMap<CloseDuplicateIssuesDTO, Obverel.Domain.Business.Issues.Close.Models.CloseDuplicateIssues>()
                .ForMember(dest => dest.RequestingUser, opt => opt.Ignore());

            // Relies entirely on matching member names between the patch DTO and the domain
            // request.
            CreateMap<PatchIssueDTO, PatchRequest>();

            #region UDFs

            // Follows the same pattern as the advanced issue filter. The nested Filter goes
            // through the definitions-filter map, and Sort is read from the request itself through
            // the map declared next.
            CreateMap<AdvancedIssueUdfDefinitionFilterDTO, AdvancedUdfDefinitionFilter>()
                .ForMember(dest => dest.Filter, opt => opt.MapFrom(src => src.Filter))
                .ForMember(dest => dest.Sorts, opt => opt.Ignore())
                .ForMember(dest => dest.Sort, opt => opt.MapFrom(src => src));

            // Supplies the Sort map used just above.
            CreateMap<AdvancedIssueUdfDefinitionFilterDTO, Obverel.Domain.Models.Filters.Sort<UdfDefinitionsSortOptions>>()
                .ForMember(dest => dest.Field, opt => opt.MapFrom(src => src.SortField))
                .ForMember(dest => dest.Direction, opt => opt.MapFrom(src => src.SortDirection));

            CreateMap<IssueUdfDefinitionFilterDTO, UdfDefinitionsFilter>();
            // Reuses the generic enum-criteria shape for filtering by UDF type.
            CreateMap<EnumCriteriaDTO<UdfType>, EnumFilter<UdfType>>();

            // Splits one flat list of definitions into per-type buckets by Type. For example, two
            // Text definitions and one List definition give TextFields a count of 2, ListFields a
            // count of 1, and empty buckets elsewhere. List and MultiSelect also require the
            // IssueListUdfDefinition subtype, so a definition with the right Type but a different
            // class is left out. Definitions whose Type matches no bucket appear nowhere.
            CreateMap<IEnumerable<IssueUdfBasicDefinition>, IssueUdfDefinitionsDTO>()
                .ForMember(dest => dest.ListFields, opt => opt.MapFrom(src => src.OfType<IssueListUdfDefinition>().Where(s => s.Type == UdfType.List)))
                .ForMember(dest => dest.TextFields, opt => opt.MapFrom(src => src.Where(s => s.Type == UdfType.Text)))
                .ForMember(dest => dest.DateFields, opt => opt.MapFrom(src => src.Where(s => s.Type == UdfType.Date)))
                .ForMember(dest => dest.LargeTextFields, opt => opt.MapFrom(src => src.Where(s => s.Type == UdfType.LargeText)))
                .ForMember(dest => dest.DecimalFields, opt => opt.MapFrom(src => src.Where(s => s.Type == UdfType.Decimal)))
                .ForMember(dest => dest.NumberFields, opt => opt.MapFrom(src => src.Where(s => s.Type == UdfType.Number)))
                .ForMember(dest => dest.YesNoFields, opt => opt.MapFrom(src => src.Where(s => s.Type == UdfType.YesNo)))
                .ForMember(dest => dest.HyperlinkFields, opt => opt.MapFrom(src => src.Where(s => s.Type == UdfType.Hyperlink)))
                .ForMember(dest => dest.AssociatedIssueFields, opt => opt.MapFrom(src => src.Where(s => s.Type == UdfType.AssociatedIssue)))
                .ForMember(dest => dest.MultiSelectFields, opt => opt.MapFrom(src => src.OfType<IssueListUdfDefinition>().Where(s => s.Type == UdfType.MultiSelect)));

            #endregion
        }
    }
}
