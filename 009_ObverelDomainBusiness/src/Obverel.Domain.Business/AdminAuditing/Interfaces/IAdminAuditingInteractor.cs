/*
 * Serves admin auditing: the search page model, filtered and paged audit records, and an export
 * returned as bytes. The filtered calls take the initiating user's IDs.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.AdminAuditing;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.AdminAuditing.Interfaces
{
    public interface IAdminAuditingInteractor
    {
        Task<ServiceLayerResponse<byte[]>> GetAdminAuditExportDataAsync(AuditFilter filter, IUserIds initiatingUser);
        Task<AdminAuditingSearchPage> GetSearchPageModelAsync();
        Task<PagedServiceLayerResponse<AuditRecord>> GetSearchPageTableModelAsync(AuditFilter filter, IUserIds initiatingUser);
    }
}
