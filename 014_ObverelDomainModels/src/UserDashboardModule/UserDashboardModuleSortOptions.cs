/*
 * Sort keys for a user's dashboard modules; Id is the zero default.
 */
namespace Obverel.Domain.Models.UserDashboardModule;

public enum UserDashboardModuleSortOptions
{
	Id,
	UserID,
	DashboardModuleID,
	Side,
	DisplayOrder,
	Expanded,
	ShouldDisplayDataTable,
	ShouldDisplayChart
}
