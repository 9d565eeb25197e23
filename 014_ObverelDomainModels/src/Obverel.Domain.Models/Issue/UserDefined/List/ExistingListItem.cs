/*
 * A stored list item: the base fields plus its id and its created and modified audit values, where
 * the modified ones may be empty.
 */
namespace Obverel.Domain.Models.Issue.UserDefined.List;

public class ExistingListItem : ListItemBase
{
    public int Id { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public string? ModifiedBy { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
