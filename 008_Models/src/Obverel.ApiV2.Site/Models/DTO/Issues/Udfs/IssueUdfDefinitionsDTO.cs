/*
 * Declares the request shapes for querying issue UDF definitions and the response that lists those
 * definitions by kind. The filter class holds criteria on Iid, name, UDF type and privacy. The
 * page-and-sort class combines that filter with sort options, and the advanced filter class reuses
 * it unchanged under its own Swagger tag. IssueUdfDefinitionsDTO returns one list per field kind.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.UserDefinedFields.Definitions;
using Obverel.Domain.Models.UserDefinedFields;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

[SwaggerSchema("__AdvancedFilter")]
public class IssueUdfDefinitionFilterDTO : AdvancedFilterDTO<IssueUdfDefinitionFilterDTO>
{
    public IntCriteriaDTO Iid { get; set; }
    public StringCriteriaDTO Name { get; set; }
    public EnumCriteriaDTO<UdfType> Type { get; set; }
    public BooleanCriteriaDTO IsPrivate { get; set; }
}

/// <summary>
/// Pairs the filter above with the issue UDF definition sort options.
/// </summary>
[SwaggerSchema("__AdvancedFilter_PageAndSort")]
public class IssueUdfDefinitionPageAndSortDTO : AdvancedFilterSortDTO<IssueUdfDefinitionFilterDTO, IssueUdfDefinitionSortOptionsDTO>;

[SwaggerSchema("__AdvancedFilter")]
public class AdvancedIssueUdfDefinitionFilterDTO : IssueUdfDefinitionPageAndSortDTO;

/// <summary>
/// All ten lists are published as required and non-null, but none has an initializer, so whatever
/// builds this response has to assign every list, even an empty one, to match the schema.
/// </summary>
[SwaggerSchema("__Udf_Definition", Required = new[]
{
    "ListFields", "TextFields", "DateFields",
    "LargeTextFields", "DecimalFields", "NumberFields",
    "YesNoFields", "HyperlinkFields", "AssociatedIssueFields", "MultiSelectFields"
})]
public class IssueUdfDefinitionsDTO
{
    [SwaggerSchema(Nullable = false)]
    public List<IssueListUdfDefinitionDTO> ListFields { get; set; }
    [SwaggerSchema(Nullable = false)]
    public List<IssueTextUdfDefinitionDTO> TextFields { get; set; }
    [SwaggerSchema(Nullable = false)]
    public List<IssueDateUdfDefinitionDTO> DateFields { get; set; } 
    [SwaggerSchema(Nullable = false)]
    public List<IssueLargeTextUdfDefinitionDTO> LargeTextFields { get; set; } 
    [SwaggerSchema(Nullable = false)]
    public List<IssueDecimalUdfDefinitionDTO> DecimalFields { get; set; } 
    [SwaggerSchema(Nullable = false)]
    public List<IssueNumberUdfDefinitionDTO> NumberFields { get; set; } 
    [SwaggerSchema(Nullable = false)]
    public List<IssueYesNoUdfDefinitionDTO> YesNoFields { get; set; } 
    [SwaggerSchema(Nullable = false)]
    public List<IssueHyperlinkUdfDefinitionDTO> HyperlinkFields { get; set; } 
    [SwaggerSchema(Nullable = false)]
    public List<IssueAssociatedIssueUdfDefinitionDTO> AssociatedIssueFields { get; set; } 
    [SwaggerSchema(Nullable = false)]
    public List<IssueMultiSelectUdfDefinitionDTO> MultiSelectFields { get; set; } 
}
