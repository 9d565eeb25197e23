/*
 * Declares the asynchronous lookups behind admin auditing: filtered searches for field and area
 * presentation names, the full list of change types, and a paged search of audit records.
 */
using Obverel.Domain.Models.AdminAuditing;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Repository.AdminAuditing.Interfaces
{
    public interface IAdminAuditingRepository
    {
        Task<IEnumerable<FieldPresentationName>> SearchFieldPresentationNames(FieldPresentationFilter filter);

        Task<IEnumerable<AreaPresentationName>> SearchAreaPresentationNames(AreaPresentationFilter filter);

        Task<IEnumerable<ChangeType>> GetChangeTypes();

        Task<Paged<AuditRecord>> SearchAudits(AuditFilter filter);
    }
}
