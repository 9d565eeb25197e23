/*
 * Sort keys for reports; ReportId is value 0, the default.
 */
namespace Obverel.Domain.Models.ReportWriter;

public enum ReportSortOption
{
	ReportId,
	QueryId,
	Name,
	Title,
	Description,
	IsShared,
	ShouldSuppressDetails,
	CreatedBy,
	CreatedDate,
	ModifiedBy,
	ModifiedDate
}
