/*
 * One restriction entry read back: an item and with whom it applies, each given by kind, id and
 * display name.
 */
namespace Obverel.Domain.Models.Restrictions;

public class Restriction
{
    public string Item { get; set; }
    public string ItemId { get; set; }
    public string ItemName { get; set; }
    public string WithWhom { get; set; }
    public string WithWhomId { get; set; }
    public string WithWhomName { get; set; }
}
