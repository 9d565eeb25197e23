/*
 * A multi-select list item, with its id added to the base fields.
 */
namespace Obverel.Domain.Models.Issue.UserDefined.List;

public class MultiSelectListItem : MultiSelectListItemBase
{
    public int Id { get; set; }

}
