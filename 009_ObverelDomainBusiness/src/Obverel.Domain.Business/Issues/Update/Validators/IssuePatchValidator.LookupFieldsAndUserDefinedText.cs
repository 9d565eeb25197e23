/*
 * Validates the value carried by a single issue patch operation for the organization, priority,
 * project, responsible department, substatus, custom record and user-defined text fields, with one
 * nested validator per field kind. Each validator is built with the enclosing IssuePatchValidator
 * and calls its authorizers, repository wrappers and issue cache, so they all share that
 * instance's dependencies. Every rule chain uses CascadeMode.Stop, so the first failing step,
 * usually a feature check, then authorization, then existence or length, ends validation of that
 * value. Authorization steps read the caller from RootContextData["initiatingUser"], which must be
 * placed in the root validation context before validation runs.
 */
using FluentValidation;
using FluentValidation.Results;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Patch;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Update;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.Organizations.Interfaces;
using Obverel.Domain.Encoding;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.Translation;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators;

#region Validator

public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
{
    #region OrganizationValidator

    private class OrganizationValidator : AbstractValidator<PatchRequest>
    {
        #region Constructor

        /// <summary>
        /// Takes the whole PatchIssueRequest, not just this operation, so the membership check can
        /// look at the other operations in the same patch.
        /// </summary>
        public OrganizationValidator(IssuePatchValidator parent, PatchIssueRequest request)
        {
            var validationPath = nameof(PatchIssueFieldPaths.Organization);
            // The trailing When with ApplyConditionTo.CurrentValidator guards only the membership
            // check, so the feature and authorization steps still run when IntValue is 0.
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                .FeatureIsEnabled(
                    async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.ChangeIssueOrganizationRestrictions),
                    validationPath)
                .MustAsync(async (request, organizationId, context, cancellationToken) =>
                {
                    // The `as` cast yields null if the context entry is missing or is not an
                    // IUserIds, and that null is what reaches Authorize.
                    return await parent._claimsAuthorizer.Authorize(
                        AuthorizationClaim.ChangeIssueOrganizationRestrictions,
                        context.RootContextData["initiatingUser"] as IUserIds);
                })
                .WithMessage($"User is not authorized to set {validationPath}.")
                .MustAsync(async (_, organizationIid, context, _) =>
                {
                    var initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;
                    // Picks the submitter to test against: a SubmittedByUser operation anywhere in
                    // this same patch wins, otherwise the submitter of the cached issue is used,
                    // and 0 if neither exists; this lets a patch change the submitter and
                    // organization together.
                    var issueSubmittedByUserIid = request.Operations
                        .FirstOrDefault(x => PatchHelpers.TryGetDefinition(x, PatchIssueRequest.Definitions, out var definition, out _)
                                             && definition.PatchType == "SubmittedByUser")?.IntValue
                        ?? (await parent._patchIssueWrappers.GetIssueFromCache(request.IssueNumber, initiatingUser))?.SubmittedByUser?.Iid
                        ?? 0;

                    // Example: a patch setting SubmittedByUser to 42 and Organization to 7 passes
                    // only if user 42 belongs to organization 7, whatever the issue's current
                    // submitter is.
                    return await parent._organizationMembershipRepository.IsUserInOrganization(issueSubmittedByUserIid, organizationIid);
                })
                .WithMessage($"{{PropertyValue}} is not a valid {validationPath}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator);
        }

        #endregion Constructor
    }

    #endregion OrganizationValidator

    #region PriorityValidator

    private class PriorityValidator : AbstractValidator<PatchRequest>
    {
        #region Constructor

        public PriorityValidator(IssuePatchValidator parent)
        {
            var validationPath = PatchIssueFieldPaths.Priority;
            // GreaterThan(0) is not covered by the final When, so a zero or negative value fails
            // here and the cascade stops; the When guards only the existence lookup.
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                .GreaterThan(0)
                .WithMessage($"{validationPath} must be a positive integer.")
                .MustAsync(async (request, priorityIid, context, cancellationToken) =>
                {
                    return await parent._claimsAuthorizer.Authorize(
                        AuthorizationClaim.ChangeIssuePriority,
                        context.RootContextData["initiatingUser"] as IUserIds);
                })
                .WithMessage($"User is not authorized to set {validationPath}.")
                .DoesExistWithCustomMessage((priorityIid) => parent._issueCreateRepositoryWrapper.DoesPriorityExist(priorityIid),
                    $"{{PropertyValue}} is not a valid {validationPath}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator);
        }

        #endregion Constructor
    }

    #endregion PriorityValidator

    #region ProjectValidator

    private class ProjectValidator : AbstractValidator<PatchRequest>
    {
        #region Constructor

        public ProjectValidator(IssuePatchValidator parent)
        {
            var validationPath = PatchIssueFieldPaths.Project;
            // The feature check reports "Projects", while WithName makes later messages refer to
            // "Project".
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                .FeatureIsEnabled(
                    async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.ChangeIssueProject),
                    "Projects")
                .WithName("Project")
                .MustAsync(async (request, projectIid, context, cancellationToken) =>
                {
                    return await parent._claimsAuthorizer.Authorize(
                        AuthorizationClaim.ChangeIssueProject,
                        context.RootContextData["initiatingUser"] as IUserIds);
                })
                .WithMessage($"User is not authorized to set {validationPath}.")
                .DoesExistWithCustomMessage((projectIid) => parent._issueCreateRepositoryWrapper.DoesProjectExist(projectIid),
                    $"{{PropertyValue}} is not a valid {validationPath}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator);
        }

        #endregion Constructor
    }

    #endregion ProjectValidator

    #region ResponsibleDepartmentValidator

    private class ResponsibleDepartmentValidator : AbstractValidator<PatchRequest>
    {
        #region Constructor

        public ResponsibleDepartmentValidator(IssuePatchValidator parent)
        {
            var validationPath = PatchIssueFieldPaths.ResponsibleDepartment;
            // Each When guards only the step just before it, so both the department authorization
            // and the existence lookup are skipped for 0, but the feature check is not.
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                .FeatureIsEnabled(
                    async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.ChangeIssueResponsibleDepartment),
                    "Responsible Departments")
                .WithName("ResponsibleDepartment")
                .MustAsync(async (patchRequest, departmentIid, context, token) =>
                {
                    var initiatingUser = context.RootContextData["initiatingUser"] as IUserIds;
                    // Authorization is per department: the id is passed as a string entity key
                    // with the AssignToIssue claim, and a refusal gives the same "not a valid"
                    // message as a nonexistent department.
                    return await parent._entityClaimsAuthorizer.Authorize(
                        EntityType.Department,
                        EntityClaim.AssignToIssue,
                        departmentIid.ToString(),
                        initiatingUser);
                })
                .WithMessage($"{{PropertyValue}} is not a valid {validationPath}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator)
                .DoesExistWithCustomMessage(
                    (departmentIid) => parent._issueCreateRepositoryWrapper.DoesDepartmentExist(departmentIid),
                    $"{{PropertyValue}} is not a valid {validationPath}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator);
        }

        #endregion Constructor
    }

    #endregion ResponsibleDepartmentValidator

    #region SubstatusValidator

    private class SubstatusValidator : AbstractValidator<PatchRequest>
    {
        #region Constructor

        public SubstatusValidator(IssuePatchValidator parent)
        {
            var validationPath = PatchIssueFieldPaths.Substatus;
            // Same sequence as projects: feature check, claim check, then an existence lookup that
            // is skipped only when the value is 0.
            RuleFor(x => x.IntValue)
                .Cascade(CascadeMode.Stop)
                .FeatureIsEnabled(
                    async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.ChangeIssueSubstatus),
                    "Substatuses")
                .WithName("Substatus")
                .MustAsync(async (request, substatusIid, context, cancellationToken) =>
                {
                    return await parent._claimsAuthorizer.Authorize(
                        AuthorizationClaim.ChangeIssueSubstatus,
                        context.RootContextData["initiatingUser"] as IUserIds);
                })
                .WithMessage($"User is not authorized to set {validationPath}.")
                .DoesExistWithCustomMessage(
                    (substatusIid) => parent._issueCreateRepositoryWrapper.DoesSubstatusExist(substatusIid),
                    $"{{PropertyValue}} is not a valid {validationPath}.")
                .When(x => x.IntValue != 0, ApplyConditionTo.CurrentValidator);
        }

        #endregion Constructor
    }

    #endregion SubstatusValidator

    #region CustomRecordFieldValidator

    private class CustomRecordFieldValidator : AbstractValidator<PatchRequest>
    {
        #region Constructor

        /// <summary>
        /// The field argument lets one class serve several custom record fields; it supplies both
        /// the property name and the text of the length message.
        /// </summary>
        public CustomRecordFieldValidator(IssuePatchValidator parent, PatchIssueFieldPaths field)
        {
            // Length is measured after LegacyEncoding.StringAsDoubledApostropheHtml, so a value
            // under 500 raw characters can still fail once encoded; no When applies, so every
            // value is checked.
            RuleFor(x => x.StringValue)
                .Cascade(CascadeMode.Stop)
                .FeatureIsEnabled(
                    async () => await parent._claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(
                        AuthorizationClaim.ChangeIssueCustomRecordTable),
                    "Custom Record Table")
                .WithName(field.ToString())
                .MaximumLengthWhenEncoded(500, LegacyEncoding.StringAsDoubledApostropheHtml)
                .WithMessage($"After encoding, {field} must be 500 characters or fewer.");
        }

        #endregion Constructor
    }

    #endregion CustomRecordFieldValidator

    #region UserDefinedTextValidator

    private class UserDefinedTextValidator : AbstractValidator<PatchRequest>
    {
        #region Constructor

        /// <summary>
        /// index is the user-defined field id taken from the patch path, still as a string, and is
        /// parsed inside each async step.
        /// </summary>
        public UserDefinedTextValidator(IssuePatchValidator parent, string index)
        {
            // The existence and permission steps have no When, so they run even when the value is
            // empty or whitespace; clearing a field still needs a valid text field id and
            // permission, and only the length check is skipped.
            RuleFor(x => x.StringValue)
                .Cascade(CascadeMode.Stop)
                .MustAsync(async (request, value, context, token) =>
                {
                    // A non-numeric index fails here with the "not a valid" message, and the
                    // cascade keeps the later steps from running.
                    var isSuccessful = int.TryParse(index, out var udfIid);
                    if (!isSuccessful) return false;

                    // Filtering on both Iid and UdfType.Text means an id that exists but belongs
                    // to a field of another type also fails.
                    var udfResult = await parent._userDefinedFieldsRepository.DoesExist(new UserDefinedFieldFilter
                    {
                        Iid = new IntFilter { Values = [udfIid], Type = IntMatchType.EQUAL_TO },
                        KeyId = new EnumFilter<UdfType>
                            { Values = [UdfType.Text], Type = EnumMatchType.EQUAL_TO }
                    });

                    return udfResult;
                })
                .WithMessage($"{index} is not a valid {PatchIssueFieldPaths.UserDefinedFields}/{PatchIssueUdFieldPaths.TextField} field.")
                .MustAsync(async (request, value, context, token) =>
                {
                    // The index is parsed again because each MustAsync lambda runs on its own and
                    // cannot see the earlier step's local.
                    var isSuccessful = int.TryParse(index, out var udfIid);
                    if (!isSuccessful)
                    {
                        return false;
                    }

                    // A second query loads the field record itself, since DoesExist gives only a
                    // yes or no and the IsPrivate flag is needed here.
                    var udfResult = await parent._userDefinedFieldsRepository.Search(new AdvancedUserDefinedFieldRootFilter
                    {
                        Filter = new UserDefinedFieldFilter
                        {
                            Iid = new IntFilter { Values = [udfIid], Type = IntMatchType.EQUAL_TO },
                            KeyId = new EnumFilter<UdfType>
                                { Values = [UdfType.Text], Type = EnumMatchType.EQUAL_TO }
                        }
                    });

                    var udf = udfResult.Items.FirstOrDefault();

                    // The pattern is true when udf is null or IsPrivate is false, so only private
                    // fields need ViewPrivateUserDefinedTextFields; for example, private field 12
                    // is rejected for a user without that claim.
                    return udf is not { IsPrivate: true } || await parent._claimsAuthorizer.Authorize(
                        AuthorizationClaim.ViewPrivateUserDefinedTextFields,
                        context.RootContextData["initiatingUser"] as IUserIds);
                })
                .WithMessage($"User is not authorized to edit this User Defined Text Field ({index}).")
                .MaximumLength(256)
                .WithMessage($"{PatchIssueFieldPaths.UserDefinedFields}/{PatchIssueUdFieldPaths.TextField} ({index}) must be 256 characters or fewer.")
                .When(t => !string.IsNullOrWhiteSpace(t.StringValue), ApplyConditionTo.CurrentValidator);
        }

        #endregion Constructor
    }

    #endregion UserDefinedTextValidator
}

#endregion Validator
