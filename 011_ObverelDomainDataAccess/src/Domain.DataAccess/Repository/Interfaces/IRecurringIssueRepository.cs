/*
 * Looks up a single recurring issue by its integer id.
 */
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Models;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IRecurringIssueRepository
    {
        Task<RecurringIssue> GetById(int id);
    }
}
