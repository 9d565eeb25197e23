/*
 * Input for a new configuration item: Name and Type are non-nullable, Description is optional.
 */
namespace Obverel.Domain.Models.ConfigurationItems;

public class CreateConfigurationItem
{
    public string Name { get; set; }
    public string Type { get; set; }
    public string? Description { get; set; }
}
