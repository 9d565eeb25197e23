/*
 * One restriction entry to write: item kind and id, and the kind and id of with whom it applies.
 */
namespace Obverel.Domain.Models.Restrictions;

public class UpdateRestriction
{
    public string Item { get; set; }
    public string ItemId { get; set; }
    public string WithWhom { get; set; }
    public string WithWhomId { get; set; }
}
