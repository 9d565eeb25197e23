/*
 * Changes one user dashboard module, identified by Id. Both display flags start as true unless a
 * value is assigned.
 */
namespace Obverel.Domain.Models.UserDashboardModules;

public class UpdateUserDashboardModule
{
    public int Id { get; set; }

    public bool? Expanded { get; set; }
    public bool ShouldDisplayDataTable { get; set; } = true;
    public bool ShouldDisplayChart { get; set; } = true;
}
