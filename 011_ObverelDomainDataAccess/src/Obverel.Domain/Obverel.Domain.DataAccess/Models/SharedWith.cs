/*
 * Names an item and who it is shared with, each by a label and an id.
 */
namespace Obverel.Domain.DataAccess.Models;

public class SharedWith
{
    public string Item { get; set; }

    public string ItemID { get; set; }

    public string WithWhom { get; set; }

    public string WithWhomID { get; set; }
}
