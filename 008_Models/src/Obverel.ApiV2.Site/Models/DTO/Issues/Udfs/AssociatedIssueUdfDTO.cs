/*
 * Associated-issue UDF filtering pairs a collection match type with int criteria on Iid; the value
 * DTO carries a collection of referenced entity ids.
 */
using System.Diagnostics.CodeAnalysis;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class AssociatedIssueCriteriaDTO
{
    public CollectionMatchTypeDTO Type { get; set; }
    public IntCriteriaDTO Iid { get; set; }
}

public class AssociatedIssueUdfDTO : BaseUdfDTO<IEnumerable<ReferencedEntityIntIdDTO>> { }
