/*
 * Pairs a numeric combo ID with its string value.
 */
namespace Obverel.Domain.Models.ComboOptionValueContainers;

public class ComboOptionValueContainer
{
    public int ComboID { get; set; }
    public string ComboValue { get; set; }
}
