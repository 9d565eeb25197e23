/*
 * Declares recording an asset audit for the initiating user and reading the audit summary.
 */
using Obverel.Domain.Models.AssetManagement;

namespace Obverel.Domain.DataAccess.Repository.AssetManagement.interfaces;

public interface IAssetAuditRepository
{
    Task CreateAssetAudit(AssetAudit audit, string initiatingUserId);
    Task<AuditSummary> GetAuditSummary();
}
