/*
 * Validates a request to patch an existing issue through FluentValidation rules registered in the
 * constructor. The rules run in the order they are registered: issue existence, the shape of each
 * operation, a capture step for original path values, claims, patch content and then a claim check
 * on each operation. With the class-level Stop mode, the first failing rule skips every rule after
 * it. DefineValidators fills the validator lookup table before any rule is registered, and the
 * patch rule reads that table when validation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Patch.Validators;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.Interfaces;
using Obverel.Domain.DataAccess.Repository.UserDefined.Issue.ListItems.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Patch;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Validators;

public partial class IssuePatchValidator : AbstractValidator<PatchIssueRequest>
{
    /// <summary>
    /// Maps a string key to a factory that builds the validator for one patch operation from its
    /// definition, the request and a string. It starts as null! and is assigned in
    /// DefineValidators.
    /// </summary>
    private IDictionary<string, Func<PatchDefinition, PatchIssueRequest, string, IValidator<PatchRequest>>>
        _patchValidators = null!;

    /// <summary>
    /// Several of these dependencies are passed on to nested validators that are created again on
    /// each validation run.
    /// </summary>
    private readonly IIssueRepository _issueRepository;
    private readonly ICachedClaimsAuthorizer _claimsAuthorizer;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly IUserIdsFactory _userIdsFactory;
    private readonly ICachedLabelTranslator _labelTranslator;
    private readonly IIssueCreateRepositoryWrapper _issueCreateRepositoryWrapper;
    private readonly IUserRestrictionsRepository _restrictionsRepository;
    private readonly IEntityClaimsAuthorizer _entityClaimsAuthorizer;
    private readonly IOrganizationMembershipRepository _organizationMembershipRepository;
    private readonly IUserDefinedFieldsRepository _userDefinedFieldsRepository;
    private readonly IUdfListItemsRepository _userDefinedFieldListItemsRepository;
    private readonly ICustomScreenRepository _issueFormRepository;
    private readonly IPatchIssueWrappers _patchIssueWrappers;
    private readonly IIssueSlaRepository _issueSlaRepository;

    public IssuePatchValidator(IIssueRepository issueRepository, ICachedClaimsAuthorizer claimAuthorizer,
        IUserIdsFactory userIdsFactory, ICachedLabelTranslator labelTranslator,
        IApplicationParameterInteractor applicationParameterInteractor,
        IIssueCreateRepositoryWrapper issueCreateRepositoryWrapper, IUserRestrictionsRepository restrictionsRepository,
        IEntityClaimsAuthorizer entityClaimsAuthorizer, IOrganizationMembershipRepository organizationMembershipRepository,
        IUserDefinedFieldsRepository userDefinedFieldsRepository,
        IUdfListItemsRepository userDefinedFieldListItemsRepository, ICustomScreenRepository issueFormRepository,
        IPatchIssueWrappers patchIssueWrappers, IIssueSlaRepository issueSlaRepository)
    {
        _issueRepository = issueRepository;
        _claimsAuthorizer = claimAuthorizer;
        _userIdsFactory = userIdsFactory;
        _labelTranslator = labelTranslator;
        _applicationParameterInteractor = applicationParameterInteractor;
        _issueCreateRepositoryWrapper = issueCreateRepositoryWrapper;
        _restrictionsRepository = restrictionsRepository;
        _entityClaimsAuthorizer = entityClaimsAuthorizer;
        _organizationMembershipRepository = organizationMembershipRepository;
        _userDefinedFieldsRepository = userDefinedFieldsRepository;
        _userDefinedFieldListItemsRepository = userDefinedFieldListItemsRepository;
        _issueFormRepository = issueFormRepository;
        _patchIssueWrappers = patchIssueWrappers;
        _issueSlaRepository = issueSlaRepository;

        // This must run before the rule registrations below so that _patchValidators is already
        // filled when the patch rule reads it.
        DefineValidators();

        // Once any rule fails, the later rules are skipped. Claims and patch content are therefore
        // only checked for an existing issue whose operations are well formed.
        ClassLevelCascadeMode = CascadeMode.Stop;

        // This is the first rule, so a missing issue number stops validation before any other
        // work.
        RuleFor(request => request.IssueNumber)
            .DoesExistWithCustomMessage(DoesIssueExist, "Issue with the specified Issue Number does not exist.");


        // Each operation's structure is checked on its own by the generic patch operation
        // validator.
        RuleForEach(request => request.Operations)
            .SetValidator(new PatchOperationsValidator<PatchIssueRequest>());

        RuleFor(request => request)
            .Custom((request, context) =>
            {
                // The helper is built from the validation context so it can reach the request
                // being validated.
                var patchHelper = new PatchDefinitionHelper<PatchIssueRequest, Patch.IssuePatchDefinition>(context);
                // If Operations is null, the null-conditional operator passes null to
                // ShouldValidatePath instead of a path list.
                if (patchHelper.ShouldValidatePath(patchHelper.Request.Operations?.Select(o => o.Path).ToList()))
                {
                    // This changes the request during validation, before the claims and patch
                    // rules that follow it.
                    request.SetOriginalPathValues();
                }
            });

        // A new ClaimsValidator is built on each run and writes its failures into the same
        // context.
        RuleFor(x => x)
            .CustomAsync(async (request, context, cancellationToken) =>
                await new ClaimsValidator(
                    _claimsAuthorizer,
                    _issueCreateRepositoryWrapper,
                    _entityClaimsAuthorizer,
                    _restrictionsRepository,
                    _organizationMembershipRepository)
                .ValidateAsync(request, context));

        // The patch content rule receives the lookup table along with the user-defined field, form
        // and SLA repositories.
        RuleFor(x => x)
            .CustomAsync(async (request, context, cancellationToken) =>
                await new PatchValidator(
                    _patchValidators,
                    _applicationParameterInteractor,
                    _userDefinedFieldsRepository,
                    _userDefinedFieldListItemsRepository,
                    _issueFormRepository,
                    _patchIssueWrappers,
                    _issueSlaRepository)
                .ValidateAsync(request, context));

        // A fresh claim validator is created for each operation, using the claims authorizer and
        // the label translator.
        RuleForEach(request => request.Operations)
            .Cascade(CascadeMode.Stop)
            .SetValidator(
                (request, operation) =>
                    new CountrySubDropdownOperationClaimValidator(_claimsAuthorizer, _labelTranslator));
    }
}
