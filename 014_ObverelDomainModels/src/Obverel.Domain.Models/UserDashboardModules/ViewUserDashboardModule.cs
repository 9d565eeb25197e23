/*
 * Presents one module on a user's dashboard. It holds the owner, module key, side, display order
 * and expanded state, all nullable, plus two display flags.
 */
namespace Obverel.Domain.Models.UserDashboardModules;

public class ViewUserDashboardModule
{
    public int Id { get; set; }
    public string? UserID { get; set; }
    public int? DashboardModuleID { get; set; }
    public int? Side { get; set; }
    public int? DisplayOrder { get; set; }
    public bool? Expanded { get; set; }
    /// <summary>
    /// Both flags are initialized to true, so they read true unless a value is assigned.
    /// </summary>
    public bool ShouldDisplayDataTable { get; set; } = true;
    public bool ShouldDisplayChart { get; set; } = true;
}
