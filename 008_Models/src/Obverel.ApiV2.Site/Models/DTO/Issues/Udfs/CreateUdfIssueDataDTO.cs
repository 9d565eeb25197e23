/*
 * Groups the UDF values supplied when creating an issue, with one collection per field kind. Each
 * element names a UdfId and its value. Unlike the filter DTO, none of these collections has an
 * initializer, so a kind left out of the request stays null and must be checked before it is
 * enumerated.
 */
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Udfs;

public class CreateUdfIssueDataDTO
{
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateTextUdfIssueDataDTO> Text { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateLargeTextUdfIssueDataDTO> LargeText { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateHyperlinkUdfIssueDataDTO> Hyperlink { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateListUdfIssueDataDTO> List { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateDateUdfIssueDataDTO> Date { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateDecimalUdfIssueDataDTO> Decimal { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateNumberUdfIssueDataDTO> Number { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateYesNoUdfIssueDataDTO> YesNo { get; set; }
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateAssociatedIssueDataDTO> AssociatedIssue { get; set; }
    /// <summary>
    /// Named MultiSelectList here but MultiSelect in the filter DTO, so the two requests use
    /// different keys for the same field kind.
    /// </summary>
    [SwaggerSchema(Nullable = true)]
    public IEnumerable<CreateMultiSelectIssueDataDTO> MultiSelectList { get; set; }
}

/// <summary>
/// Text UDF value, with the same shape as the hyperlink one: a required UdfId and a nullable
/// string.
/// </summary>
public class CreateTextUdfIssueDataDTO
{
    [SwaggerSchema(Nullable = false)]
    public int UdfId { get; set; }
    [SwaggerSchema(Nullable = true)]
    public string Value { get; set; }
}
