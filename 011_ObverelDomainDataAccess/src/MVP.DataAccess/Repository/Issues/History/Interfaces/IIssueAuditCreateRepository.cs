/*
 * Provides audit writes: resolving display values for the audited fields of a request, bulk
 * inserting audits, and a synchronous lookup completeness check.
 */
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;

namespace Obverel.Domain.DataAccess.Repository.Issues.History.Interfaces;
public interface IIssueAuditCreateRepository
{
    Task<ViewAuditableFields> GetDisplayValuesForAuditableFields(AuditIssueRequest request, IEnumerable<AuditField> fields);
    Task BulkInsertIssueAudits(IEnumerable<GenericIssueAudit> issueAudits);
    bool ValidateLookupCompleteness();
}
