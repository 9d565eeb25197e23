using Obverel.Domain.Business.Issues.History.Models;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.History.Interfaces
{
    public interface IAuditFactoryInteractor
    {
        /// <summary>
        /// Build all audit records required for a patch operation.
        /// </summary>
        /// <param name="oldFields">Before-patch state (may be null for audit-only history).</param>
        /// <param name="newFields">After-patch state (always required).</param>
        /// <param name="requestContext">Trigger and action context.</param>
        /// <returns>All audit records needed for this operation.</returns>
        Task<ServiceLayerResponse<IEnumerable<GenericIssueAudit>>> BuildAuditsFromFields(
            ViewAuditableFields oldFields,
            ViewAuditableFields newFields,
            AuditRequestContext requestContext);
    }
}
