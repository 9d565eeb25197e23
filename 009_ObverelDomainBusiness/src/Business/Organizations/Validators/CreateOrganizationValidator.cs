/*
 * Checks a CreateOrganization request with FluentValidation rules built in the constructor. The
 * name must be unique according to a repository lookup, must be present, and can be at most 100
 * characters. The email format is checked only when an email is given, and each other text field
 * has its own maximum length. The createMode picks a message prefix: single-object errors show the
 * property name and value, while batch errors also start with the collection index.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Locations.Validators;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.Organizations.Validators;

/// <summary>
/// Validates <see cref="CreateOrganization"/> objects.        
/// </summary>
public class CreateOrganizationValidator : BaseOrganizationValidator<CreateOrganization>
{
    /// <summary>
    /// The placeholders are filled in by FluentValidation when a message is built, and
    /// CollectionIndex only has a value when the object is checked as an item of a collection.
    /// </summary>
    private static readonly Dictionary<CreateMode, string> _messagePrefixMapping = new()
        {
            {CreateMode.Single, "{PropertyName}: {PropertyValue} "},
            {CreateMode.Many, "{CollectionIndex}: {PropertyName} ({PropertyValue}) "}
        };

    public CreateOrganizationValidator(IValidator<UserDefinedFieldValue> udfValidator,
        IOrganizationRepository orgRepo, CreateMode createMode = CreateMode.Single)
        : base(udfValidator)
    {
        // A CreateMode value missing from the mapping makes this lookup throw
        // KeyNotFoundException.
        var prefix = _messagePrefixMapping[createMode];

        var stringMaxLengthMessage = prefix + "must be less than {MaxLength} characters long";

        // The uniqueness check comes first in the chain, so a null or empty name is still sent to
        // the repository. Because this rule is asynchronous, callers should validate with
        // ValidateAsync.
        RuleFor(o => o.Name)
            .MustAsync(async (name, token) =>
            {
                return await OrganizationNameIsUnique(name, orgRepo);
            }).WithMessage(prefix + "must be unique")
            .NotNull()
            .NotEmpty().WithMessage(prefix + "is required")
            .MaximumLength(100).WithMessage(stringMaxLengthMessage);

        // Unless here covers only the EmailAddress check before it, so an empty email skips the
        // format check but still goes through the length check.
        RuleFor(o => o.Email)
            .EmailAddress().WithMessage(prefix + "must be a valid email address")
            .Unless(o => o.Email.IsNullOrEmpty())
            .MaximumLength(100).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.SiteTitle)
            .MaximumLength(500).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.ContactPerson)
            .MaximumLength(50).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.Phone)
            .MaximumLength(50).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.Address1)
            .MaximumLength(50).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.Address2)
            .MaximumLength(50).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.City)
            .MaximumLength(50).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.State)
            .MaximumLength(20).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.Zip)
            .MaximumLength(20).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.WebAddress)
            .MaximumLength(1000).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.EmailDomain)
            .MaximumLength(50).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.ReplyToEmailName)
            .MaximumLength(50).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.ReplyToEmailAddress)
            .MaximumLength(50).WithMessage(stringMaxLengthMessage);

        RuleFor(o => o.Note)
            .MaximumLength(1000).WithMessage(stringMaxLengthMessage);
    }

    /// <summary>
    /// Ensures create organization has a unique name.
    /// </summary>
    /// <param name="name">Name to check for uniqueness</param>
    /// <param name="organizationRepository">Organization repository</param>
    /// <returns></returns>
    private static async Task<bool> OrganizationNameIsUnique(string name, IOrganizationRepository organizationRepository)
    {
        // Asks for organizations whose name exactly equals the given name.
        var orgsWithCreateOrgName = await organizationRepository.GetPaged(new OrganizationFilter
        {
            Name = new StringFilter { Type = StringMatchType.Equals, Values = new List<string> { name } }
        });

        // TotalItems counts matches across all pages, so one existing "Acme" gives 1 and the name
        // fails as not unique.
        return orgsWithCreateOrgName.TotalItems == 0;
    }
}
