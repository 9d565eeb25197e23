/*
 * Identifies a template by numeric Iid and by string Id, along with its primary organization key
 * and display name.
 */
namespace Obverel.Domain.Models.Template;

public class Template
{
    public int Iid { get; set; }
    public string? Id { get; set; }
    public int PrimaryOrganizationId { get; set; }
    public string? DisplayName { get; set; }
}
