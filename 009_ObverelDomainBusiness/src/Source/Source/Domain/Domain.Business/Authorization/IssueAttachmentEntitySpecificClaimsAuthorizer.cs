/*
 * Decides whether a signed-in user, or someone holding an emailed link, may act on one issue
 * attachment whose id arrives as a numeric string. Authorize first checks the license, except for
 * downloads. It then loads the attachment with a filter on that single id and maps the claim to a
 * rule. View-type claims need the parent issue to be viewable through the issue authorizer, and
 * private attachments also need a private-view claim. Edit also needs the update-all claim or the
 * user being the creator. AuthorizeUnauthenticated allows only plain views of non-private
 * attachments whose link was emailed with the given access id inside a day window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Email.Outgoing;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Business.Authorization;

public class IssueAttachmentEntitySpecificClaimsAuthorizer : IIssueAttachmentEntitySpecificClaimsAuthorizer
{
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;
    private readonly IIssueAttachmentRepository _issueAttachmentRepository;
    private readonly ICachedLicenseComplianceDetailsInteractor _licenseComplianceDetailsInteractor;
    private readonly IEntitySpecificClaimsAuthorizer _issueEntitySpecificClaimsAuthorizer;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IOutgoingEmailRepository _outgoingMailServerParameterRepository;
    /// <summary>
    /// Used as the day window when the outgoing mail settings are null or leave
    /// DaysAttachmentsRemainUnauthenticated unset.
    /// </summary>
    private const int _defaultDaysToKeepUnauthenticatedAttachmentLinks = 14;


    public IssueAttachmentEntitySpecificClaimsAuthorizer(
        IApplicationLicenseInteractor applicationLicenseInteractor,
        IIssueAttachmentRepository issueAttachmentRepository,
        ICachedLicenseComplianceDetailsInteractor licenseComplianceDetailsInteractor,
        IIssueEntitySpecificClaimsAuthorizer issueEntitySpecificClaimsAuthorizer,
        IClaimsAuthorizer claimsAuthorizer,
        IOutgoingEmailRepository outgoingMailServerParameterRepository
    )
    {
        _applicationLicenseInteractor = applicationLicenseInteractor;
        _issueAttachmentRepository = issueAttachmentRepository;
        _licenseComplianceDetailsInteractor = licenseComplianceDetailsInteractor;
        _issueEntitySpecificClaimsAuthorizer = issueEntitySpecificClaimsAuthorizer;
        _claimsAuthorizer = claimsAuthorizer;
        _outgoingMailServerParameterRepository = outgoingMailServerParameterRepository;
    }

    public async Task<bool> Authorize(EntityClaim claim, string entityId, IUserIds initiatingUser)
    {
        // When the license is out of compliance, every claim except IssueAttachmentDownload is
        // denied before the attachment is looked up.
        if (await IsLicenseOutOfComplianceForClaim(claim)) return false;

        // int.Parse throws on a non-numeric id instead of returning false.
        var issueAttachmentId = int.Parse(entityId);
        // An EqualTo filter with a one-element list, so at most the attachment with this exact id
        // is matched.
        var filter = new PrivateableAttachmentFilter
        {
            AttachmentId = new IntFilter
            {
                Type = IntMatchType.EqualTo,
                Values = new List<int> { issueAttachmentId }
            }
        };
        // May be null when no attachment has this id; CanUserViewIssueAttachment turns that into
        // false.
        var targetIssueAttachment = await _issueAttachmentRepository.GetAttachment(filter);

        // For edit, the view check runs first and && short-circuits, so a null attachment never
        // reaches CreatedByUserId. The creator match ignores case, so "ABC" equals "abc". Any
        // claim not listed is denied.
        return claim switch
        {
            EntityClaim.IssueAttachmentView or EntityClaim.IssueAttachmentListView or EntityClaim.IssueAttachmentDownload => await CanUserViewIssueAttachment(initiatingUser, targetIssueAttachment),
            EntityClaim.IssueAttachmentEdit => await CanUserViewIssueAttachment(initiatingUser, targetIssueAttachment) &&
                                               (await _claimsAuthorizer.Authorize(AuthorizationClaim.ISSUE_ATTACHMENT_UPDATE_ALL, initiatingUser) ||
                                                initiatingUser.Id.Equals(targetIssueAttachment.CreatedByUserId, StringComparison.InvariantCultureIgnoreCase)),
            _ => false
        };
    }

    public async Task<bool> AuthorizeUnauthenticated(EntityClaim claim, string entityId, Guid unauthenticatedAccessId)
    {
        var issueAttachmentId = int.Parse(entityId);

        var outgoingMailServerSettings = await _outgoingMailServerParameterRepository.RetrieveOutgoingMailServer();
        // For example, with no mail server record this evaluates to 14, and links emailed more
        // than 14 days ago stop working.
        var daysToAllowAccessWithLink = outgoingMailServerSettings?.DaysAttachmentsRemainUnauthenticated
                                        ?? _defaultDaysToKeepUnauthenticatedAttachmentLinks;

        var filter = new PrivateableAttachmentFilter
        {
            AttachmentId = new IntFilter
            {
                Type = IntMatchType.EqualTo,
                Values = new List<int> { issueAttachmentId }
            }
        };
        var targetIssueAttachment = await _issueAttachmentRepository.GetAttachment(filter);

        // A missing attachment is refused before any link lookup is made.
        if (targetIssueAttachment is null)
        {
            return false;
        }
        // Only IssueAttachmentView can pass, and for other claims the short-circuit skips the
        // repository call. The link must have been emailed with this exact access id within the
        // window, and even a valid link is refused when the attachment is private.
        return claim is EntityClaim.IssueAttachmentView &&
               (await _issueAttachmentRepository.WasUnauthenticatedLinkEmailedWithinDays(issueAttachmentId, daysToAllowAccessWithLink,
                    unauthenticatedAccessId) &&
                !targetIssueAttachment.IsPrivate);
    }

    public async Task<EntityType> GetEntityType()
    {
        return EntityType.IssueAttachment;
    }

    /// <summary>
    /// Shared by every view-type and edit claim. A null attachment gives false. Otherwise the user
    /// must pass IssueView on the parent issue, taken from EntityId. Only when that passes is
    /// privacy checked: a private attachment also needs ISSUE_ATTACHMENT_VIEW_PRIVATE.
    /// </summary>
    private async Task<bool> CanUserViewIssueAttachment(IUserIds initiatingUser, PrivateableQueriedAttachment targetIssueAttachment)
    {
        if (targetIssueAttachment is null)
        {
            return false;
        }

        //they have to have permission to view the issue that the attachment is attached to
        var canViewAttachmentIssue = await _issueEntitySpecificClaimsAuthorizer
            .Authorize(EntityClaim.IssueView, targetIssueAttachment.EntityId.ToString(), initiatingUser);
        if (canViewAttachmentIssue)
        {
            //if the issue is private, check for private issue permission before allowing
            canViewAttachmentIssue = !targetIssueAttachment.IsPrivate ||
                                     await _claimsAuthorizer.Authorize(AuthorizationClaim.ISSUE_ATTACHMENT_VIEW_PRIVATE, initiatingUser);
        }

        return canViewAttachmentIssue;
    }

    private async Task<bool> IsLicenseOutOfCompliance()
    {
        // A null compliance result counts as compliant, so the license check does not deny
        // anything in that case.
        return (await _licenseComplianceDetailsInteractor.GetComplianceDetails())?.Data.IsOutOfCompliance ?? false;
    }

    private async Task<bool> IsLicenseOutOfComplianceForClaim(EntityClaim claim)
    {
        // Download is the one claim exempt from the compliance check, so it stays usable when the
        // license lapses; for every other claim the compliance details are fetched.
        var canBeOutOfCompliance = !(new[] { EntityClaim.IssueAttachmentDownload }).Contains(claim);
        var isOutOfCompliance = false;
        if (canBeOutOfCompliance)
        {
            isOutOfCompliance = await IsLicenseOutOfCompliance();
        }

        return isOutOfCompliance;
    }
}
