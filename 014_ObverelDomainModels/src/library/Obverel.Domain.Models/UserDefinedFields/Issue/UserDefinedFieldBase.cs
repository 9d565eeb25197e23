/*
 * Editable members shared by the update and view models of an issue user-defined field. KeyId
 * holds the field's UdfType.
 */
using System.ComponentModel.DataAnnotations;

#nullable enable

namespace Obverel.Domain.Models.UserDefinedFields.Issue;

public class UserDefinedFieldBase
{
    public UdfType KeyId { get; set; }
    public string Name { get; set; } = null!;
    public bool IsPrivate { get; set; }

    public UdfFieldWidth TextDisplayWidth { get; set; }
    public int? ReferenceNumber { get; set; }
    public bool ShouldDisplayOnSearchForm { get; set; }

    /// <summary>
    /// Keeps an empty tooltip as an empty string instead of null when data-annotation-aware binding
    /// applies.
    /// </summary>
    [DisplayFormat(ConvertEmptyStringToNull = false)]
    public string? ToolTip { get; set; }
}
