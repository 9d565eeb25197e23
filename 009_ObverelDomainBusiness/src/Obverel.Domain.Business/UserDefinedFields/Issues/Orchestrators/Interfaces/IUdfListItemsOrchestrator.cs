/*
 * Orchestrator contract for deleting one list item, given its iid and the caller's string id.
 */
using System.Threading.Tasks;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators.Interfaces
{
    public interface IUdfListItemsOrchestrator
    {
        Task Delete(int iid, string initiatingUserId);
    }
}
