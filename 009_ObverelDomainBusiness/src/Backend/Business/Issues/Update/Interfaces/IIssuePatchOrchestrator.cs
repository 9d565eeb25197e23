using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Issue.Update;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    public interface IIssuePatchOrchestrator
    {
        /// <summary>
        /// Applies any operation to the issue based on the patch request's contents
        /// </summary>
        /// <param name="request"></param>
        /// <param name="initiatingUser"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task ProcessPatchOperations(PatchIssueRequest request, IUserIds initiatingUser, CancellationToken cancellationToken);
    }
}
