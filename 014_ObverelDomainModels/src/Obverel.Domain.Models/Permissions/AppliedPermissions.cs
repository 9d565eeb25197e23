/*
 * Records one permission source, by id, type and agent flag, with the Permission flags it
 * contributed.
 */
namespace Obverel.Domain.Models.Permissions;

public class AppliedPermissions
{
    public string SourceId { get; set; }
    public string SourceType { get; set; }
    public bool IsSourceAgent { get; set; }
    public Permission Permissions { get; set; }
}
