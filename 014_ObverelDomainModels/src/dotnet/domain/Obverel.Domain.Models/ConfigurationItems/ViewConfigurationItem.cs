/*
 * Shows a configuration item with its name, type, active flag, description and last modifier.
 */
namespace Obverel.Domain.Models.ConfigurationItems;

public class ViewConfigurationItem
{
    /// <summary>
    /// Iid only returns Id, so both names give the same value.
    /// </summary>
    public int Iid => Id;
    public int Id { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }
    public bool IsActive { get; set; }
    public string? Description { get; set; }
    public string? ModifiedByUserId { get; set; }
    public int? ModifiedByUserIid { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
