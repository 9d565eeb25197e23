/*
 * Validates a PATCH request against an organization by combining per-operation checks with checks
 * that need repository lookups. The constructor registers three rules: each operation goes through
 * the single-operation validator, the organization id must resolve to a stored organization, and a
 * whole-request rule runs four async checks in a fixed sequence. That whole-request rule always
 * passes itself and reports problems by adding failures to the shared validation context. The
 * reply-to email, name uniqueness, contact user and UDF checks each look only at operations whose
 * path they handle.
 */
using FluentValidation;
using Obverel.Domain.Business.Base.Validators;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;
using Quartz.Util;
using System.Text.RegularExpressions;

namespace Obverel.Domain.Business.Organizations.Validators;

public class PatchOrganizationValidator : PatchValidatorBase<PatchOrganizationRequest>
{
    private readonly IOrganizationRepository _organizationRepository;
    private readonly IUserRepository _userRepository;

    /// <summary>
    /// Matches paths of the form "/Udf/" followed by digits only, so "/Udf/12" captures udfId "12"
    /// while "/Udf/abc" or "/Udf/12/x" does not match.
    /// </summary>
    private readonly Regex _udfParser = new("^/Udf/(?<udfId>\\d+)$", RegexOptions.Compiled);

    public PatchOrganizationValidator(IOrganizationRepository organizationRepository, IUserRepository userRepository)
    {
        _organizationRepository = organizationRepository;
        _userRepository = userRepository;

        RuleForEach(p => p.Operations)
            .SetValidator(new OrganizationSingleSinglePatchOperationValidator());

        RuleFor(p => p.OrganizationId)
            .MustAsync(async (id, token) => await OrganizationExists(id, organizationRepository))
            .WithMessage("{PropertyName} ({PropertyValue}) does not correspond to an existing Organization.");

        // The predicate returns true regardless of outcome, so every failure from this rule comes
        // from context.AddFailure calls inside Validate.
        RuleFor(p => p)
            .MustAsync(async (request, _, context, cancellationToken) =>
            {
                await Validate(request, context, cancellationToken); return true;
            });
    }

    /// <summary>
    /// Existence is judged only by whether the repository returns a non-null organization for the
    /// id.
    /// </summary>
    private static async Task<bool> OrganizationExists(int organizationId, IOrganizationRepository organizationRepository)
    {
        var existing = await organizationRepository.GetOrganizationAsync(organizationId);

        return existing != null;
    }

    /// <summary>
    /// The four checks run one after another and all add their failures to the same context, so one
    /// request can collect failures from several of them.
    /// </summary>
    private async Task Validate(PatchOrganizationRequest request, ValidationContext<PatchOrganizationRequest> context, CancellationToken cancellationToken)
    {
        await ValidateReplyToEmail(request, context, cancellationToken);
        await EnsureNameIsUnique(request, context, cancellationToken);
        await ValidateContactUserNumber(request, context, cancellationToken);
        await ValidateUdfs(request, context, cancellationToken);
    }

    private async Task ValidateContactUserNumber(PatchOrganizationRequest request, ValidationContext<PatchOrganizationRequest> context, CancellationToken cancellationToken)
    {
        await ValidateProperty(request.Operations, "/ContactUserNumber", async contactUserNumber =>
        {
            // An inactive or unknown user fails here, and the membership lookup below is then
            // skipped.
            var userExists = await _userRepository.DoesExistInActiveState(contactUserNumber.IntValue);

            if (!userExists)
            {
                context.AddFailure(new FluentValidation.Results.ValidationFailure("ContactUserNumber", "Contact User does not exist")
                {
                    ErrorCode = ValidatorErrorCodes.DoesNotExist
                });
            }
            else
            {
                var organizations = await _userRepository.GetOrganizationMemberships(contactUserNumber.IntValue);

                // Fails when none of the user's memberships has the patched organization's id; for
                // example, a user who belongs only to organizations 3 and 8 fails for organization
                // 5.
                if(organizations.All(m => m.Id != request.OrganizationId))
                {
                    context.AddFailure(new FluentValidation.Results.ValidationFailure("ContactUserNumber", "Contact User Number ({PropertyValue}) is not a member of the Organization.")
                    {
                        ErrorCode = ValidatorErrorCodes.DoesNotExist,
                        AttemptedValue = contactUserNumber.IntValue
                    });
                }
            }
        });
    }

    private async Task ValidateUdfs(PatchOrganizationRequest request, ValidationContext<PatchOrganizationRequest> context, CancellationToken cancellationToken)
    {
        // Keeps only operations whose path matches the UDF pattern, carrying the match so the id
        // can be read from the captured group later.
        var udfOperations = request.Operations.Select(o => new { op = o.Op, o.StringValue, o.IntValue, match = _udfParser.Match(o.Path) }).Where(o => o.match.Success).ToList();

        if (udfOperations.Any())
        {
            // Definitions are loaded once, and only when at least one UDF operation is present.
            var udfDefinitions = (await _organizationRepository.GetUdfDefinitions()).ToList();

            foreach (var udfOperation in udfOperations)
            {
                // A digit run too large for an int fails to parse and falls back to 0.
                int udfId = Int32.TryParse(udfOperation.match.Groups["udfId"].Value, out var value) ? value : 0;

                var udf = udfDefinitions.FirstOrDefault(d => d.Id == udfId);

                // Makes the id available to the {UdfId} placeholder in the failure messages below.
                context.MessageFormatter.AppendArgument("UdfId", udfId);

                if (udf == null)
                {
                    context.AddFailure("Udf", "UDF Id {UdfId} does not match an existing Id");
                    // An unknown UDF id ends the whole UDF check, so later UDF operations in the
                    // same request are not examined.
                    return;
                }

                // Value checks apply only to Add and Replace; other operations on a known UDF add
                // no failure here.
                if (udfOperation.op == PatchOperation.Add || udfOperation.op == PatchOperation.Replace)
                {
                    switch (udf.Type)
                    {
                        case UdfType.Date:
                            if (DateTime.TryParse(udfOperation.StringValue, out _) == false)
                            {
                                context.AddFailure("Udf", "UDF value for Id {UdfId} is not valid for a Date");
                            }
                            break;

                        case UdfType.Text:
                            if (udfOperation.StringValue.IsNullOrWhiteSpace())
                            {
                                context.AddFailure("Udf", "UDF value for Id {UdfId} is not valid for a Text");
                            }
                            break;

                        case UdfType.List:
                            var listUdf = udf as ListUdfDefinition;

                            // A List UDF is accepted only when its definition is a
                            // ListUdfDefinition and one of its options has an id equal to the
                            // operation's IntValue.
                            if (listUdf == null || listUdf.Options.Any(o => o.Id == udfOperation.IntValue) == false)
                            {
                                context.AddFailure("Udf", "UDF value for Id {UdfId} is not valid for a List");
                            }
                            break;
                    }
                }
            }
        }
    }

    private async Task EnsureNameIsUnique(PatchOrganizationRequest request, ValidationContext<PatchOrganizationRequest> context, CancellationToken cancellationToken)
    {
        await ValidateProperty(request.Operations, "/Name", async property =>
        {
            var propertyValue = property.StringValue;

            var organizationFilter = new OrganizationFilter
            {
                Name = StringFilter.MatchAny(propertyValue),
            };

            // Looks up organizations matching the requested name with the repository's paged
            // query.
            var paged = await _organizationRepository.GetPaged(organizationFilter);

            if (paged.TotalItems > 0)
            {
                // A match is allowed when the organization being patched appears among the
                // returned items; for example, renaming organization 5 to a name that only
                // organization 5 holds adds no failure.
                if (paged.Items.All(i => i.Id != request.OrganizationId))
                {
                    context.AddFailure("Organization name must be unique.");
                }
            }
        });
    }

    private async Task ValidateReplyToEmail(PatchOrganizationRequest request, ValidationContext<PatchOrganizationRequest> context, CancellationToken cancellationToken)
    {
        var existingOrganization = await _organizationRepository.GetOrganizationAsync(request.OrganizationId);

        // Without a stored organization there is no current email to compare against, so these
        // checks are skipped.
        if (existingOrganization == null) return;

        // When the organization's Email is blank, adding or replacing the reply-to address must
        // come with an add or replace of the reply-to name and no removal of it in the same
        // request.
        if (HasAnyAddReplaceWithPath(request.Operations, "/ReplyToEmailAddress") && string.IsNullOrWhiteSpace(existingOrganization.Email))
        {
            if (!HasAnyAddReplaceWithPath(request.Operations, "/replyToEmailName"))
            {
                context.AddFailure("ReplyToEmailAddress Add or Replace requires a ReplyToEmailName Add or Replace.");
            }

            if (request.Operations.Any(r => r.Path == "/replyToEmailName" && r.Op == PatchOperation.Remove))
            {
                context.AddFailure("ReplyToEmailAddress Add or Replace requires no ReplyToEmailName Remove.");
            }
        }

        // This is the mirror of the check above: when Email is blank, setting the reply-to name
        // requires setting the reply-to address and forbids removing it.
        if (HasAnyAddReplaceWithPath(request.Operations, "/ReplyToEmailName") && string.IsNullOrWhiteSpace(existingOrganization.Email))
        {
            if (!HasAnyAddReplaceWithPath(request.Operations, "/ReplyToEmailAddress"))
            {
                context.AddFailure("EmailFromName Add or Replace requires a ReplyToEmailAddress Add or Replace.");
            }

            if (request.Operations.Any(r => r.Path == "/ReplyToEmailAddress" && r.Op == PatchOperation.Remove))
            {
                context.AddFailure("EmailFromName Add or Replace requires no ReplyToEmailAddress Remove.");
            }
        }
    }
}
