/*
 * Creation shape for a list item; it adds nothing to the shared base fields.
 */
namespace Obverel.Domain.Models.Issue.UserDefined.List;

public class CreateListItem : ListItemBase
{

}
