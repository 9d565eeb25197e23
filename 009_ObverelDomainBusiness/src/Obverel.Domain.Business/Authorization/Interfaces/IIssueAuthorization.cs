/*
 * Declares issue checks for a user: whether the user can view an issue and whether the user is
 * restricted from editing it.
 */
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IIssueAuthorization {
    /// <summary>
    /// includeDistributionList defaults to true when omitted.
    /// </summary>
    Task<bool> CanViewIssue(int issueNbr, string userId, bool includeDistributionList = true);
    Task<bool> IsUserRestrictedFromEditingIssue(BasicIssue issue, string userId);
}
