/*
 * Checks a CreateIssue request before an issue is created: required fields and lengths, whether
 * referenced records exist, feature and licensing state, and the requesting user's permissions.
 * The constructor groups these checks into named rule sets so a caller can run only one group. It
 * also registers every check again outside any rule set, so a plain validation call runs the full
 * list. Existence checks go through the issue-create repository wrapper and permission checks go
 * through the claims authorizer. Project access is resolved through the project interactor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using FluentValidation;
using Obverel.Domain.Business;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Projects.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Organization.ServiceContracts;
using Obverel.Domain.Models.Subtypes;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.Business.Issues.Create.Validators
{
    /// <summary>
    /// Most rules sit inside When blocks, so a check runs only when its field was supplied. An
    /// omitted optional field is never looked up, licensed or permission-checked.
    /// </summary>
    public class CreateIssueValidator : AbstractValidator<CreateIssue>
    {
        /// <summary>
        /// Answers per-claim permission questions for a user id, plus whether the features behind a
        /// claim are enabled or licensed.
        /// </summary>
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        /// <summary>
        /// Source of every existence lookup, the subtype parent check, organization membership and
        /// the service-contract hour balances.
        /// </summary>
        private readonly IIssueCreateRepositoryWrapper _issueCreateRepositoryWrapper;
        private readonly IProjectInteractor _projectInteractor;
        /// <summary>
        /// Upper bound for Note; MaximumLength fills it into the message's {MaxLength} placeholder.
        /// </summary>
        private const int _twoHundredThousand = 200000;
        /// <summary>
        /// FluentValidation fills in {PropertyValue} and {PropertyName} when a rule fails, so one
        /// template serves every existence rule.
        /// </summary>
        private const string _defaultExistenceMessage = "{PropertyValue} is not a valid {PropertyName}";

        /// <summary>
        /// The order of registration is also the order the rules run in. Adding a new rule method
        /// means calling it both inside a RuleSet and in the default block below, or it will be
        /// missing from one of the two paths.
        /// </summary>
        public CreateIssueValidator(IClaimsAuthorizer claimsAuthorizer, IIssueCreateRepositoryWrapper issueCreateRepositoryWrapper, IProjectInteractor projectInteractor)
        {
            _claimsAuthorizer = claimsAuthorizer;
            _issueCreateRepositoryWrapper = issueCreateRepositoryWrapper;
            _projectInteractor = projectInteractor;

            RuleSet("AlwaysRequiredFields", AddSimpleRequiredFieldRules);
            RuleSet("Existence", AddExistenceRules);
            // "SiteAndUserPermissions" bundles feature state, permissions and licensing, so a
            // caller can check access without repeating existence lookups.
            RuleSet("SiteAndUserPermissions", () =>
            {
                AddFeatureStateRules();
                AddPermissionRules();
                AddLicensingRules();
            });

            // These calls register the same rules a second time outside any rule set. Without
            // them, validating with no rule set named would run none of the rules above.
            AddSimpleRequiredFieldRules();
            AddExistenceRules();
            AddFeatureStateRules();
            AddPermissionRules();
            AddLicensingRules();
            // Custom record lengths are registered only here, so none of the named rule sets
            // checks them.
            AddCustomRecordValidation();
        }

        /// <summary>
        /// Description and Subject must be present and non-empty. IssueTypeIid only has to be
        /// non-null, and its existence is checked in AddExistenceRules.
        /// </summary>
        private void AddSimpleRequiredFieldRules()
        {
            RuleFor(r => r.IssueTypeIid)
                .NotNull().WithMessage("{PropertyName} is required.");

            RuleFor(r => r.Description)
                .NotNull().WithMessage("{PropertyName} is required.")
                .NotEmpty().WithMessage("{PropertyName} must not be empty.");

            RuleFor(r => r.Subject)
                .NotNull().WithMessage("{PropertyName} is required.")
                .NotEmpty().WithMessage("{PropertyName} must not be empty.")
                .MaximumLength(255).WithMessage("{PropertyName} must not exceed {MaxLength} characters");

            // The date is compared against local DateTime.Now, so any value later than the
            // server's current local time fails.
            When(r => r.SubmittedDate != null, () =>
            {
                RuleFor(r => r.SubmittedDate)
                    .Must(submittedDate => (submittedDate != null && submittedDate <= DateTime.Now))
                    .WithMessage("{PropertyName} must not be in the future.");
            });

            // A null Note skips the length check. A 200,001-character note fails.
            When(r => r.Note != null, () =>
            {
                RuleFor(r => r.Note)
                    .MaximumLength(_twoHundredThousand)
                    .WithMessage("{PropertyName} must not exceed {MaxLength} characters");
            });
        }

        /// <summary>
        /// Fields compared with "&gt; 0" are nullable ints, so null, zero and negative ids all skip
        /// their lookup. SolutionIid uses "!= null" instead, so a SolutionIid of 0 is still looked
        /// up.
        /// </summary>
        private void AddExistenceRules()
        {
            // Contract rules run first so a labor-time contract failure is reported alongside the
            // other existence failures.
            AddContractRules();

            RuleFor(r => r.IssueTypeIid).DoesExistWithCustomMessage(async iid => await _issueCreateRepositoryWrapper.DoesIssueTypeExist(iid), _defaultExistenceMessage);

            // A SubmittedBy whose Iid is null or 0 is treated as not given and is not looked up.
            When(r => r.SubmittedBy.Iid != null && r.SubmittedBy.Iid != 0,
                () => RuleFor(r => r.SubmittedBy)
                    .DoesExistWithCustomMessage(async submittedBy => await _issueCreateRepositoryWrapper.DoesUserExist(submittedBy.Iid.GetValueOrDefault()), _defaultExistenceMessage));

            // The parent of a level-1 subtype is the issue type itself, so SubType1Iid must fit
            // the chosen IssueTypeIid.
            When(r => r.SubType1Iid > 0, () =>
            {
                AddSubTypeRule(r => r.SubType1Iid, r => r.IssueTypeIid, SubtypeLevel.SubType1, "Issue Type");
            });

            // Each deeper level requires the level above it and must be a valid child of it. For
            // example, SubType2Iid 7 with SubType1Iid 3 calls DoesSubtypeExist(7, SubType2) and
            // then DoesSubtypeHaveValidParent(7, 3, SubType2).
            When(r => r.SubType2Iid > 0, () =>
            {
                RuleFor(r => r.SubType1Iid).NotNull().WithMessage("SubType1Iid is required when setting SubType2Iid.");

                AddSubTypeRule(r => r.SubType2Iid, r => r.SubType1Iid, SubtypeLevel.SubType2, "Subtype 1");
            });

            When(r => r.SubType3Iid > 0, () =>
            {
                RuleFor(r => r.SubType2Iid).NotNull().WithMessage("SubType2Iid is required when setting SubType3Iid.");

                AddSubTypeRule(r => r.SubType3Iid, r => r.SubType2Iid, SubtypeLevel.SubType3, "Subtype 2");
            });

            When(r => r.SubType4Iid > 0, () =>
            {
                RuleFor(r => r.SubType3Iid).NotNull().WithMessage("SubType3Iid is required when setting SubType4Iid.");

                AddSubTypeRule(r => r.SubType4Iid, r => r.SubType3Iid, SubtypeLevel.SubType4, "Subtype 3");
            });

            // Each optional lookup field below follows the same pattern: when the id is above
            // zero, the repository must report that the record exists.
            When(r => r.LocationIid > 0, () => RuleFor(r => r.LocationIid).DoesExistWithCustomMessage(async locationIid => await _issueCreateRepositoryWrapper.DoesLocationExist(locationIid.GetValueOrDefault()), _defaultExistenceMessage));

            When(r => r.CauseIid > 0, () => RuleFor(r => r.CauseIid).DoesExistWithCustomMessage(async causeIid => await _issueCreateRepositoryWrapper.DoesCauseExist(causeIid.GetValueOrDefault()), _defaultExistenceMessage));

            When(r => r.ConfigItemIid > 0, () => RuleFor(r => r.ConfigItemIid).DoesExistWithCustomMessage(async configItemIid => await _issueCreateRepositoryWrapper.DoesConfigurationItemExist(configItemIid.GetValueOrDefault()), _defaultExistenceMessage));

            // The null-coalescing fallback hands the repository an empty list rather than null.
            When(r => !r.AssetIids.IsNullOrEmpty(), () => RuleFor(r => r.AssetIids)
                .DoesExistWithCustomMessage(async assetIids => await _issueCreateRepositoryWrapper.DoAllAssetsExist(assetIids ?? new List<int>()), "One or more {PropertyName} do not correspond to an existing Asset."));

            When(r => r.ResponsibleDepartmentIid > 0, () => RuleFor(r => r.ResponsibleDepartmentIid).DoesExistWithCustomMessage(async departmentIid => await _issueCreateRepositoryWrapper.DoesDepartmentExist(departmentIid.GetValueOrDefault()), _defaultExistenceMessage));

            When(r => r.SeverityIid > 0, () => RuleFor(r => r.SeverityIid).DoesExistWithCustomMessage(async severityIid => await _issueCreateRepositoryWrapper.DoesSeverityExist(severityIid.GetValueOrDefault()), _defaultExistenceMessage));

            When(r => r.SubStatusIid > 0, () => RuleFor(r => r.SubStatusIid).DoesExistWithCustomMessage(async substatusIid => await _issueCreateRepositoryWrapper.DoesSubstatusExist(substatusIid.GetValueOrDefault()), _defaultExistenceMessage));

            When(r => r.ClassIid > 0, () => RuleFor(r => r.ClassIid).DoesExistWithCustomMessage(async classIid => await _issueCreateRepositoryWrapper.DoesClassExist(classIid.GetValueOrDefault()), _defaultExistenceMessage));

            When(r => r.PriorityIid > 0, () => RuleFor(r => r.PriorityIid).DoesExistWithCustomMessage(async priorityIid => await _issueCreateRepositoryWrapper.DoesPriorityExist(priorityIid.GetValueOrDefault()), _defaultExistenceMessage));

            // Because the condition is "!= null", an id of 0 still reaches DoesSolutionExist(0).
            When(r => r.SolutionIid != null, () => RuleFor(r => r.SolutionIid).DoesExistWithCustomMessage(async solutionIid => await _issueCreateRepositoryWrapper.DoesSolutionExist(solutionIid.GetValueOrDefault()), _defaultExistenceMessage));
        }

        /// <summary>
        /// Each rule asks the claims authorizer whether the requesting user holds the claim that
        /// allows setting that field. Rules on user fields also check the chosen user.
        /// </summary>
        private void AddPermissionRules()
        {
            // Supplying any SubmittedDate, even the current time, requires the back-dating claim.
            When(r => r.SubmittedDate != null,
                () => RuleFor(r => r.SubmittedDate).UserHasPermission(async issue => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanSetIssueSubmittedDate, issue.RequestingUser.Id)));

            When(r => r.LaborTime != null && r.LaborTime?.TotalHours > 0,
                () => RuleFor(r => r.LaborTime)
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanSetLaborTimeOnCreation, r.RequestingUser.Id)));

            // This compares Iid values, so a request whose SubmittedBy has the same Iid as the
            // requester needs no extra claim.
            When(r => r.SubmittedBy.Iid != r.RequestingUser.Iid,
                () => RuleFor(r => r.SubmittedBy)
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanCreateIssuesForOtherUsers, r.RequestingUser.Id)));

            // Two checks run here: the requester must be allowed to set NextActionedTo, and the
            // chosen user must hold the claim that lets them receive it. The second check uses
            // that user's own Id.
            When(r => r.NextActionedTo?.Iid != null && r.NextActionedTo?.Iid != 0,
                () => RuleFor(r => r.NextActionedTo)
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanSetIssuesNextActionedTo, r.RequestingUser.Id))
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanBeSetToNextActionedTo, r.NextActionedTo.Id)));

            When(r => r.AssignedTo?.Iid != null && r.AssignedTo?.Iid != 0,
                () => RuleFor(r => r.AssignedTo)
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanSetIssueAssignment, r.RequestingUser.Id))
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanBeSetToAssignedTo, r.AssignedTo.Id)));

            When(r => r.SeverityIid > 0,
                () => RuleFor(r => r.SeverityIid)
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanSetSeverity, r.RequestingUser.Id)));

            When(r => r.SubStatusIid > 0,
                () => RuleFor(r => r.SubStatusIid)
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanSetSubStatus, r.RequestingUser.Id)));

            When(r => r.ClassIid > 0,
                () => RuleFor(r => r.ClassIid)
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanChangeIssueClass, r.RequestingUser.Id)));

            // The project list is fetched for the requesting user on every validation and must
            // contain ProjectIid. A null id becomes 0 and is then looked for in that list.
            When(r => r.ProjectIid > 0,
                    () => RuleFor(r => r.ProjectIid)
                        .MustAsync(async (r, projectId, token) => (await _projectInteractor.GetProjectIdsAvailableToUser(r.RequestingUser)).Contains(projectId.GetValueOrDefault()))
                        .WithMessage("User must have access to the selected Project."));

            When(r => r.PriorityIid > 0,
                    () => RuleFor(r => r.PriorityIid)
                        .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanSetPriority, r.RequestingUser.Id)));

            When(r => r.ShouldSuppressEmailNotifications,
                () => RuleFor(r => r.ShouldSuppressEmailNotifications)
                    .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanSuppressEmailOnCreatingIssues, r.RequestingUser.Id)));

            // Membership is checked for SubmittedBy, not for the requesting user, so an issue
            // filed on someone else's behalf must use an organization that person belongs to.
            When(r => r.OrganizationIid > 0,
                    () => RuleFor(r => r.OrganizationIid)
                        .MustAsync(async (r, orgId, token) => await _issueCreateRepositoryWrapper.IsUserMemberOfOrganization(r.SubmittedBy.Id, orgId.GetValueOrDefault()))
                        .WithMessage("Submitter must be a member of the selected Organization."));

            // Asset ids are checked for the licensed asset-tracking feature and then for the
            // requester's permission to use it. The "Assets" label names the feature in failure
            // messages.
            When(r => r.AssetIids != null && r.AssetIids.Any(),
                () => RuleFor(r => r.AssetIids)
                        .FeatureIsLicensed(() => _claimsAuthorizer.AreFeaturesRequiredByClaimLicensed(AuthorizationClaim.CanUseAssetTracking), "Assets")
                        .UserHasPermission(async r => await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.CanUseAssetTracking, r.RequestingUser.Id), "Assets"));
        }

        /// <summary>
        /// The licence check calls the authorizer synchronously, unlike the awaited feature-enabled
        /// and permission checks.
        /// </summary>
        private void AddLicensingRules()
        {
            When(r => r.AssetIids != null && r.AssetIids.Any(),
                () => RuleFor(r => r.AssetIids)
                    .FeatureIsLicensed(() => _claimsAuthorizer.AreFeaturesRequiredByClaimLicensed(AuthorizationClaim.CanUseAssetTracking), "Assets"));
        }

        /// <summary>
        /// Each supplied field must have the features behind its claim enabled. The string argument
        /// is the feature name used in the failure message.
        /// </summary>
        private void AddFeatureStateRules()
        {
            When(r => r.SubType1Iid > 0, () =>
            {
                RuleFor(r => r.SubType1Iid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.IssueType), "Subtype 1");
            });

            When(r => r.SubType2Iid > 0, () =>
            {
                RuleFor(r => r.SubType2Iid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.Subtype2), "Subtype 2");
            });

            When(r => r.SubType3Iid > 0, () =>
            {
                RuleFor(r => r.SubType3Iid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.Subtype3), "Subtype 3");
            });

            When(r => r.SubType4Iid > 0, () =>
            {
                RuleFor(r => r.SubType4Iid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.Subtype4), "Subtype 4");
            });

            // Date fields are checked whenever they are non-null, whatever the value.
            When(r => r.TargetDate != null, () =>
            {
                RuleFor(r => r.TargetDate)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSetIssueTargetDateOnCreation), "Target Date");
            });

            When(r => r.RequiredByDate != null, () =>
            {
                RuleFor(r => r.RequiredByDate)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSetIssueRequiredByDateOnCreation), "Required By Date");
            });

            // An empty string Note skips this feature check, while the length rule in
            // AddSimpleRequiredFieldRules still runs for any non-null Note.
            When(r => !string.IsNullOrEmpty(r.Note), () =>
            {
                RuleFor(r => r.Note)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanAddNotesOnIssueSubmit), "Notes On Submit");
            });

            When(r => r.LaborTime != null && r.LaborTime?.TotalHours > 0, () =>
            {
                RuleFor(r => r.LaborTime)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSetLaborTimeOnCreation), "Notes On Submit");
            });

            When(r => r.LocationIid > 0, () =>
            {
                RuleFor(r => r.LocationIid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSetLocationOnCreation), "Location");
            });

            When(r => r.ConfigItemIid > 0, () =>
            {
                RuleFor(r => r.ConfigItemIid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSetConfigurationItemOnCreation), "Configuration Item");
            });

            When(r => r.AssetIids != null && r.AssetIids.Any(), () =>
            {
                RuleFor(r => r.AssetIids)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanUseAssetTracking), "Assets");
            });

            When(r => r.ResponsibleDepartmentIid > 0, () =>
            {
                RuleFor(r => r.ResponsibleDepartmentIid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSetDepartmentOnCreation), "Department");
            });

            When(r => r.SeverityIid > 0, () =>
            {
                RuleFor(r => r.SeverityIid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSetSeverity), "Service Level Agreements");
            });

            When(r => r.SubStatusIid > 0, () =>
            {
                RuleFor(r => r.SubStatusIid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSetSubStatus), "Substatus");
            });

            When(r => r.CauseIid > 0, () =>
            {
                RuleFor(r => r.CauseIid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanChangeIssueClass), "Cause");
            });

            When(r => r.ClassIid > 0, () =>
            {
                RuleFor(r => r.ClassIid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanChangeIssueClass), "Class");
            });

            When(r => r.ShouldSuppressEmailNotifications, () =>
            {
                RuleFor(r => r.ShouldSuppressEmailNotifications)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanSuppressEmailOnCreatingIssues), "Suppress Email");
            });

            // Unlike the existence rule for SolutionIid, this check uses "> 0", so a SolutionIid
            // of 0 is looked up but never feature-checked.
            When(r => r.SolutionIid > 0, () =>
            {
                RuleFor(r => r.SolutionIid)
                    .FeatureIsEnabled(async () => await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(AuthorizationClaim.CanUseObverelKnowledgeBaseSolutions), "Solutions");
            });
        }

        /// <summary>
        /// The labor time must be charged against a contract of the request's organization that
        /// still has enough hours.
        /// </summary>
        private void AddContractRules()
        {

            // Both conditions must hold: labor with no ContractId, or with zero or negative hours,
            // skips the contract check entirely.
            When(r => r.LaborTime?.ContractId > 0 && r.LaborTime?.TotalHours > 0, () =>
            {
                RuleFor(r => r.LaborTime)
                    .MustAsync(async (r, labor, cancellationToken) =>
                    {
                        // Missing ids become 0 before the lookup. A null or empty result fails the
                        // rule straight away.
                        List<OrganizationServiceContract>? contracts = await _issueCreateRepositoryWrapper.GetOrganizationContracts(labor?.ContractId ?? 0, r.OrganizationIid ?? 0);
                        if (contracts == null || !contracts.Any())
                        {
                            return false;
                        }

                        // If no returned contract matches ContractId, FirstOrDefault gives 0
                        // hours, so any positive labor time fails.
                        float amount = contracts.Where(c => c.Id == labor?.ContractId).Select(c => c.HoursBalance).FirstOrDefault();
                        // Equality passes. With a balance of 5.5 hours, 4 or 5.5 hours pass and 6
                        // hours fails.
                        return r.LaborTime.TotalHours <= amount;
                    }).WithMessage("Contract must exist and have enough hours remaining to cover the submitted labor time.");
            });
        }

        /// <summary>
        /// Builds the two-step rule shared by all four subtype levels: the subtype must exist at
        /// the given level, and it must be a valid child of the value read by parentProperty. The
        /// parent selector is compiled and run against the request each time the rule runs. A null
        /// parent becomes 0. The doubled braces in the message keep {PropertyName} as a literal
        /// placeholder through string interpolation, so FluentValidation can fill in the field name
        /// later.
        /// </summary>
        private void AddSubTypeRule(Expression<Func<CreateIssue, int?>> subtypeProperty, Expression<Func<CreateIssue, int?>> parentProperty, SubtypeLevel level, string parentName)
        {
            RuleFor(subtypeProperty)
                .DoesExistWithCustomMessage(async subtypeIid => await _issueCreateRepositoryWrapper.DoesSubtypeExist(subtypeIid.GetValueOrDefault(), level), _defaultExistenceMessage)
                .MustAsync(async (r, subtypeIid, cancellationToken) => await _issueCreateRepositoryWrapper.DoesSubtypeHaveValidParent(subtypeIid.GetValueOrDefault(), parentProperty.Compile().Invoke(r).GetValueOrDefault(), level))
                .WithMessage($"{{PropertyName}} must be valid for the selected {parentName}.");
        }
        /// <summary>
        /// Each of the five custom record fields is limited to 500 characters using
        /// FluentValidation's default message. A null value passes MaximumLength.
        /// </summary>
        private void AddCustomRecordValidation()
        {
            RuleFor(r => r.CustomRecordField1).MaximumLength(500);
            RuleFor(r => r.CustomRecordField2).MaximumLength(500);
            RuleFor(r => r.CustomRecordField3).MaximumLength(500);
            RuleFor(r => r.CustomRecordField4).MaximumLength(500);
            RuleFor(r => r.CustomRecordField5).MaximumLength(500);
        }
    }
}
