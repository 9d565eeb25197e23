/*
 * Maps each issue-level claim to a permission rule for a signed-in user. Authorize parses the id,
 * loads the issue and denies when it is missing. It then evaluates the claim: IssueView defers to
 * IIssueAuthorization, and most edit claims require CanEditIssue. That means the issue is visible
 * without counting the distribution list and the user is not edit-restricted. Many edit claims
 * also require the issue to be open, and the two download claims need billing line items or
 * invoices. Unauthenticated access is always refused, IssueCreate and NoteAdd pass for any
 * existing issue, and unlisted claims are denied.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Models.Billing;
using Obverel.Domain.DataAccess.Repository.Billing.interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Business.Authorization;

public class IssueEntitySpecificClaimsAuthorizer(
    IIssueRepository issueRepository,
    IApplicationParameterInteractor parameterRepository,
    IApplicationLicenseInteractor applicationLicenseInteractor,
    IIssueAuthorization issueAuthorization,
    IBillingRepository billingRepository)
    : IIssueEntitySpecificClaimsAuthorizer
{
    private readonly IIssueRepository _issueRepository = issueRepository;
    private readonly IApplicationParameterInteractor _parameterRepository = parameterRepository;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor = applicationLicenseInteractor;
    private readonly IIssueAuthorization _issueAuthorization = issueAuthorization;
    private readonly IBillingRepository _billingRepository = billingRepository;

    public async Task<EntityType> GetEntityType()
    {
        return EntityType.Issue;
    }

    /// <summary>
    /// Issues have no link-based access, so every unauthenticated request is denied whatever the
    /// claim or access id.
    /// </summary>
    public async Task<bool> AuthorizeUnauthenticated(EntityClaim claim, string entityId, Guid unauthenticatedAccessId)
    {
        return false;
    }

    public async Task<bool> Authorize(EntityClaim claim, string entityId, IUserIds initiatingUser)
    {
        // int.Parse throws on a non-numeric id rather than returning false.
        var issueNbr = int.Parse(entityId);
        var issue = await _issueRepository.GetIssue(issueNbr);
        // A missing issue denies every claim, including IssueCreate and NoteAdd.
        if (issue is null)
        {
            return false;
        }

        // ReportView and NoteDelete add the note-status rule to edit rights. The registration key
        // needs an open, editable issue plus one of three things: the user submitted it, the user
        // lacks ALLOW_CREATE_ALL_ISSUES, or the user is sysadmin. Resolution needs edit rights
        // plus sysadmin or the exact parameter text "PermittedUsers". Marking as duplicate or
        // global needs an open, editable issue that is neither global nor linked to a global issue
        // number. AssignGlobal needs the issue itself to be global.
        return claim switch
        {
            EntityClaim.ReportView => await CanEditIssue(issue, initiatingUser.Id)
                                      && CanEditNoteBasedOnStatus(issue, initiatingUser.Id),
            EntityClaim.IssueView => await this._issueAuthorization.CanViewIssue(issue.IssueNumber, initiatingUser.Id),
            EntityClaim.NoteDelete => await CanEditIssue(issue, initiatingUser.Id)
                                      && CanEditNoteBasedOnStatus(issue, initiatingUser.Id),
            EntityClaim.NoteList => await CanEditIssue(issue, initiatingUser.Id),
            EntityClaim.IssueDownload => await this._issueAuthorization.CanViewIssue(issue.IssueNumber, initiatingUser.Id) &&
                                         !await _issueAuthorization.IsUserRestrictedFromEditingIssue(issue, initiatingUser.Id)
                                         && (await _billingRepository.GetLineItemsForIssue(issue.IssueNumber)).Any(),
            EntityClaim.IssueInvoiceDownload => await this._issueAuthorization.CanViewIssue(issue.IssueNumber, initiatingUser.Id) &&
                                                !await _issueAuthorization.IsUserRestrictedFromEditingIssue(issue, initiatingUser.Id) &&
                                                await _billingRepository.GetInvoiceCountForIssue(issue.IssueNumber) > 0,
            EntityClaim.IssueAssignedToEdit => issue.IsOpen && await CanEditIssue(issue, initiatingUser.Id),
            EntityClaim.IssueRespondByEdit => issue.IsOpen && await CanEditIssue(issue, initiatingUser.Id),
            EntityClaim.IssueRequestedByEdit or EntityClaim.IssueNextActionByEdit => await CanEditIssue(issue, initiatingUser.Id),
            EntityClaim.IssueRegistrationKeyEdit => issue.IsOpen
                                                    && await CanEditIssue(issue, initiatingUser.Id) &&
                                                    (issue.SubmittedByIid == initiatingUser.Iid || !_applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions.UserPermissions.ALLOW_CREATE_ALL_ISSUES) || this._applicationLicenseInteractor.IsUserSysAdmin(initiatingUser.Id)),
            EntityClaim.IssueResolution =>
                await CanEditIssue(issue, initiatingUser.Id) && (_applicationLicenseInteractor.IsUserSysAdmin(initiatingUser.Id) ||
                                                                 this._parameterRepository.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter
                                                                     .SOFTWARE_RESOLUTION_ASSIGNMENT) == "PermittedUsers"),
            EntityClaim.IssueCategoryEdit                  => await CanEditIssue(issue, initiatingUser.Id),
            EntityClaim.IssueGroupEdit                     => issue.IsOpen && await CanEditIssue(issue, initiatingUser.Id),
            EntityClaim.IssueProjectCodeEdit               => await CanEditIssue(issue, initiatingUser.Id),
            EntityClaim.IssueCcTaskEdit                    => await CanEditIssue(issue, initiatingUser.Id),
            EntityClaim.IssueMarkAsDuplicate               => await CanEditIssue(issue, initiatingUser.Id) && issue.IsOpen && !await _issueRepository.IsGlobalIssue(issue.IssueNumber) && !(await _issueRepository.GetGlobalIssueNumber(issue.IssueNumber)).HasValue,
            EntityClaim.IssueMarkAsGlobal                  => await CanEditIssue(issue, initiatingUser.Id) && issue.IsOpen && !await _issueRepository.IsGlobalIssue(issue.IssueNumber) && !(await _issueRepository.GetGlobalIssueNumber(issue.IssueNumber)).HasValue,
            EntityClaim.IssueAssignGlobal                  => await CanEditIssue(issue, initiatingUser.Id) && await _issueRepository.IsGlobalIssue(issue.IssueNumber),
            EntityClaim.IssueCreate or EntityClaim.NoteAdd => true,
            _                                              => false,
        };
    }

    /// <summary>
    /// Passing false means visibility only through the distribution list is not enough to edit.
    /// When the issue is not visible, &amp;&amp; skips the restriction query.
    /// </summary>
    private async Task<bool> CanEditIssue(Obverel.Domain.Models.Issue.BasicIssue issue, string initiatingUserId)
    {
        return await _issueAuthorization.CanViewIssue(issue.IssueNumber, initiatingUserId, false)
               && !await _issueAuthorization.IsUserRestrictedFromEditingIssue(issue, initiatingUserId);
    }


    /// <summary>
    /// Open issues always pass. A closed issue passes only for users with CanAddNoteAfterClose.
    /// </summary>
    private bool CanEditNoteBasedOnStatus(Obverel.Domain.Models.Issue.BasicIssue issue, string initiatingUserId)
    {
        return issue.IsOpen ||
               _applicationLicenseInteractor.DoesUserHavePermission(initiatingUserId,
                   Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions.UserPermissions.CanAddNoteAfterClose);
    }
}
