using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Update;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Update.Interfaces
{
    /// <summary>
    /// Applies a partial update to an existing issue by issue number.
    /// 
    /// This interface defines the entry point for updating mutable issue fields (such as notes, priority, status,
    /// assignments, and other user-editable properties) via the IIssue GraphQL interface.
    /// 
    /// Implementations of this interface are responsible for:
    /// - Normalizing and validating incoming patch payloads
    /// - Coordinating issue details and asset-specific updates
    /// - Triggering Advanced Search reindexing
    /// - Applying any downstream side effects begin initiated from supported create/update operations
    /// 
    /// The update operation is expected to return the latest issue state by issue number, enabling
    /// clients to immediately reflect authoritative server state.
    /// 
    /// A patch may include multiple field updates. A singular patch request may be handled via many side-effect domain components to handle side-effects like escalation alert
    /// decisions, file attachment saves, etc.
    /// </summary>
    public interface IIssuePatchInteractor
    {
        Task<ServiceLayerResponse<ViewIssue>> Patch(PatchIssueRequest request, IUserIds initiatingUser, CancellationToken cancellationToken);
    }
}
