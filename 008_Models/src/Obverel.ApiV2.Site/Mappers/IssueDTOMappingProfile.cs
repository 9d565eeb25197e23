/*
 * Holds static helpers for a partial AutoMapper profile that convert values between the domain
 * issue model and the API issue DTOs. The submission-method helper maps domain to DTO, the two UDF
 * helpers turn domain UDF lists into DTO lists, and the collection-match helper maps a DTO value
 * back to its domain enum. Each enum helper uses a discard arm, so an unrecognised value gets a
 * fixed default instead of throwing.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Common;
using Obverel.ApiV2.Site.Models.DTO.Entities;
using Obverel.ApiV2.Site.Models.DTO.Entities.Item;
using Obverel.ApiV2.Site.Models.DTO.Issues;
using Obverel.ApiV2.Site.Models.DTO.Issues.Attachments;
using Obverel.ApiV2.Site.Models.DTO.Issues.Attachments.Filter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Attachments.Sorter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Filter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Filter.FilterComparison;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceSorters;
using Obverel.ApiV2.Site.Models.DTO.Issues.Relationships;
using Obverel.ApiV2.Site.Models.DTO.Issues.Relationships.Filter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Relationships.Sorter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Resolutions;
using Obverel.ApiV2.Site.Models.DTO.Issues.Resolutions.Filter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Resolutions.Sorter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Sorter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Status;
using Obverel.ApiV2.Site.Models.DTO.Issues.Status.Filter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Status.Sorter;
using Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;
using Obverel.ApiV2.Site.Models.DTO.UserGroups;
using Obverel.ApiV2.Site.Models.DTO.Users;
using Obverel.Common.Models.Community;
using Obverel.Domain.Models.Common;
using Obverel.Domain.Models.Filters.FieldFilters.Comparisons;
using Obverel.Domain.Models.Filters.FieldFilters.ReferencedCollectionFilters;
using Obverel.Domain.Models.GroupBy;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Attachments.Filter;
using Obverel.Domain.Models.Issue.Relationship;
using Obverel.Domain.Models.Issue.Relationship.Filter;
using Obverel.Domain.Models.Issue.Relationship.Sorter;
using Obverel.Domain.Models.Issue.Resolution.Filter;
using Obverel.Domain.Models.Issue.Status.Filter;
using Obverel.Domain.Models.ItemCategory;
using Obverel.Domain.Models.Module;
using Obverel.Entity.SystemSetup;
using System.Linq.Expressions;
using SubmissionMethod = Obverel.ApiV2.Site.Models.DTO.Issues.SubmissionMethod;

namespace Obverel.ApiV2.Site.Mappers;

public partial class IssueDTOMappingProfile : Profile
{
    /// <summary>
    /// Pairs each domain submission method with the DTO member of the same name, so a value such as
    /// IncomingEmail comes out as IncomingEmail.
    /// </summary>
    private static SubmissionMethod MapIssueSubmissionMethod(Obverel.Domain.Models.Issue.SubmissionMethod value)
    {
        // The discard arm catches any value without its own arm, such as an integer cast to the
        // enum. It returns SubmitIssueScreen, so the switch never throws
        // SwitchExpressionException.
        return value switch
        {
            Obverel.Domain.Models.Issue.SubmissionMethod.SubmitIssueScreen => SubmissionMethod.SubmitIssueScreen,
            Obverel.Domain.Models.Issue.SubmissionMethod.Copied => SubmissionMethod.Copied,
            Obverel.Domain.Models.Issue.SubmissionMethod.SubmitIssueScreenWithIssueTemplate => SubmissionMethod.SubmitIssueScreenWithIssueTemplate,
            Obverel.Domain.Models.Issue.SubmissionMethod.ScheduledIssue => SubmissionMethod.ScheduledIssue,
            Obverel.Domain.Models.Issue.SubmissionMethod.IncomingEmail => SubmissionMethod.IncomingEmail,
            Obverel.Domain.Models.Issue.SubmissionMethod.IncomingEmailWithIssueTemplate => SubmissionMethod.IncomingEmailWithIssueTemplate,
            Obverel.Domain.Models.Issue.SubmissionMethod.GlobalIssueBulkSubmit => SubmissionMethod.GlobalIssueBulkSubmit,
            Obverel.Domain.Models.Issue.SubmissionMethod.API => SubmissionMethod.API,
            _ => SubmissionMethod.SubmitIssueScreen
        };
    }

    /// <summary>
    /// Copies each double-valued domain UDF into a DecimalUdfDTO, keeping its ids and name.
    /// GetValueOrDefault turns an unset value into 0, so an unset UDF and one holding 0 look the
    /// same in the DTO.
    /// </summary>
    private static IEnumerable<DecimalUdfDTO> MapDecimalUdfs(IEnumerable<Domain.Models.Issue.BasicUdf<double>> src)
    {
        List<DecimalUdfDTO> destination = new List<DecimalUdfDTO>();
        // Select is lazy, and AddRange runs it once, so the source is read a single time. An empty
        // source gives an empty list, and a null source makes Select throw ArgumentNullException.
        destination.AddRange(src.Select(udf =>
        {
            return new DecimalUdfDTO
            {
                UdfId = udf.UdfId,
                UdfIid = udf.UdfIid,
                Value = udf.Value.GetValueOrDefault(),
                Name = udf.Name,
            };
        }));
        // Returns a list that is already filled, so callers that enumerate it more than once don't
        // run the projection again.
        return destination;
    }

    /// <summary>
    /// Does the same for int-valued UDFs, building NumberUdfDTO items; an unset value again becomes
    /// 0.
    /// </summary>
    private static IEnumerable<NumberUdfDTO> MapNumberUdf(IEnumerable<Domain.Models.Issue.BasicUdf<int>> src)
    {
        List<NumberUdfDTO> destination = new List<NumberUdfDTO>();
        destination.AddRange(src.Select(udf =>
        {
            return new NumberUdfDTO
            {
                UdfId = udf.UdfId,
                UdfIid = udf.UdfIid,
                Value = udf.Value.GetValueOrDefault(),
                Name = udf.Name,
            };
        }));
        // Hands back the filled list under its IEnumerable type.
        return destination;
    }

    /// <summary>
    /// Maps in the other direction from the decimal and number helpers, turning a DTO match type
    /// into the domain enum.
    /// </summary>
    private static CollectionMatchType MapCollectionMatchType(CollectionMatchTypeDTO value)
    {
        // An unrecognised DTO value falls back to CollectionContainsAtLeastOneMatchingEntity, the
        // same result as that value's own arm.
        return value switch
        {
            CollectionMatchTypeDTO.CollectionContainsAllMatchingEntities => CollectionMatchType.CollectionContainsAllMatchingEntities,
            CollectionMatchTypeDTO.CollectionContainsAtLeastOneMatchingEntity => CollectionMatchType.CollectionContainsAtLeastOneMatchingEntity,
            CollectionMatchTypeDTO.CollectionContainsOnlyMatchingEntities => CollectionMatchType.CollectionContainsOnlyMatchingEntities,
            _ => CollectionMatchType.CollectionContainsAtLeastOneMatchingEntity
        };
    }
}
