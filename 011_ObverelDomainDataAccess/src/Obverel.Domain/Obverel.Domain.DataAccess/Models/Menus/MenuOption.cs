/*
 * Menu entry with a label, URL, active flag and a fractional DisplayOrder.
 */
namespace Obverel.Domain.DataAccess.Models.Menus;

public class MenuOption
{
    public string MenuLabel { get; set; }

    public string MenuUrl { get; set; }

    public bool Active { get; set; }

    public double DisplayOrder { get; set; }
}
