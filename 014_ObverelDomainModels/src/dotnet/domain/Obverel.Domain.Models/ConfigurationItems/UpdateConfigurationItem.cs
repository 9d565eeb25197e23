/*
 * Adds the id and a nullable active flag to the creation fields.
 */
namespace Obverel.Domain.Models.ConfigurationItems;

public class UpdateConfigurationItem : CreateConfigurationItem
{
    public int Id { get; set; }
    public bool? IsActive { get; set; }
}
