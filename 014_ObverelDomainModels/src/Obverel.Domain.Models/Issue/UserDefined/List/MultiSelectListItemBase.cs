/*
 * A list item in a multi-select field for one entity, with display data and its selected state.
 */
namespace Obverel.Domain.Models.Issue.UserDefined.List;

public class MultiSelectListItemBase
{
    public int FieldId { get; set; }
    public int EntityId { get; set; }
    public string DisplayName { get; set; }
    public double? DisplayOrder { get; set; }
    public bool IsSelected { get; set; }

}
