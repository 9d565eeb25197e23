using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.IssueTypes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository.Interfaces
{
    public interface IIssueTypeRepository : IActivatable
    {
        /// <summary>
        /// Returns a count as int for a single issue type id.
        /// </summary>
        Task<int> GetIssueCount(int issueTypeId);
        Task<Paged<ViewIssueType>> Search(IssueTypeRootFilter filter);

        Task<int> Create(CreateIssueType issueType, string initiatingUserId);

        Task Update(UpdateIssueType issueType, string initiatingUserId);

        Task Delete(int id, string initiatingUserId);

        Task<bool> DoAllExist(List<int> ids);

        /// <summary>
        /// Check if the IssueType name is unique or let 2 IssueType avec the same name exist
        /// </summary>
        Task<bool> IsUnique(string name);

        /// <summary>
        /// This overload takes the id as well as the name. The summary above belongs to the
        /// name-only check.
        /// </summary>
        Task<bool> IsUnique(int id, string name);
    }
}
