/*
 * Provides one paged search over issue audit history, driven by an advanced root filter.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;

namespace Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
public interface IIssueAuditHistoryRepository
{
    Task<Paged<ViewAuditHistory>> Search(AdvancedAuditHistoryRootFilter filter);
}
