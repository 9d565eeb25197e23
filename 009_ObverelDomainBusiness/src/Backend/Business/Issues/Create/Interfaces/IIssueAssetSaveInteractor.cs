using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Business.Issues.Create.Models;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Interfaces
{
    /// <summary>
    /// Orchestrates saving issue-related assets, i.e. user-defined fields, 
    /// issue history, audit fields (via Save Issue Data), and other audit/history service-tables
    /// </summary>
    public interface IIssueAssetSaveInteractor
    {
        /// <summary>
        /// Saves all asset-related data for an existing issue.
        /// For example, this might include user-defined fields, audit IDs, 
        /// AwtAssignmentHistory, TblAssignmentHistory, etc., depending on the issue request
        /// </summary>
        /// <param name="request"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse> SaveAsset(IssueAssetSaveRequest request, IUserIds initiatingUser);
    }
}
