/*
 * Multi-select UDF filter criteria: a collection match type plus int criteria on Iid, the same
 * shape as the associated-issue criteria.
 */
using System.Diagnostics.CodeAnalysis;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class MultiSelectCriteriaDTO
{
    public CollectionMatchTypeDTO Type { get; set; }
    public IntCriteriaDTO Iid { get; set; }
}
