/*
 * Lists the reports open to a caller, given admin flags, an organization and an optional user.
 */
using Obverel.Domain.Models.ScheduledReport;

namespace Obverel.Domain.DataAccess.Repository.ScheduledReport.Interfaces;

public interface IAvailableReportsRepository
{
    Task<IEnumerable<ViewAvailableReports>> GetAvailableReports(bool isAdmin, bool canViewAdmin, bool internalOrg, int orgId, string? userId = null);
}
