/*
 * Validates a CreateLocation request through FluentValidation rules that the constructor builds.
 * Optional text fields get length caps only when they are set. Name and Id are required.
 * Asynchronous lookups through the injected repositories check that the Id is unused and that any
 * given region or organization exists. The create mode picks a prefix that goes in front of every
 * error message, so errors in a batch can name the item they belong to. Each static helper runs
 * one repository query and reduces it to a bool for its rule.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Location;
using Obverel.Domain.Models.Region;

namespace Obverel.Domain.Business.Locations.Validators;

public class CreateLocationValidator : AbstractValidator<CreateLocation>
{
    /// <summary>
    /// Single mode names the property and its value. Many mode also leads with {CollectionIndex},
    /// which FluentValidation fills in when this validator checks elements of a collection.
    /// </summary>
    private static readonly Dictionary<CreateMode, string> _messagePrefixMapping = new()
    {
        { CreateMode.Single, "{PropertyName}: {PropertyValue} " },
        { CreateMode.Many, "{CollectionIndex}: {PropertyName} ({PropertyValue}) " }
    };

    public CreateLocationValidator(
        ILocationsRepository locationsRepository,
        IRegionsRepository regionsRepository,
        IOrganizationRepository organizationRepository,
        CreateMode createMode = CreateMode.Single)
    {
        // The indexer throws KeyNotFoundException for any CreateMode value other than the two
        // mapped here.
        var messagePrefix = _messagePrefixMapping[createMode];

        // Each optional field skips its length check when it is null. Otherwise, for example, an
        // Address1 of 50 characters passes and one of 51 fails.
        RuleFor(location => location.Address1)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Address1 != null);

        RuleFor(location => location.Address2)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Address2 != null);

        RuleFor(location => location.City)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.City != null);

        RuleFor(location => location.State)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.State != null);

        RuleFor(location => location.Zip)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Zip != null);

        RuleFor(location => location.Country)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Country != null);

        RuleFor(location => location.Phone)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Phone != null);

        RuleFor(location => location.Phone2)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Phone2 != null);

        RuleFor(location => location.Fax)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Fax != null);

        // Email is the only optional text field capped at 100 characters; the other optional
        // fields are capped at 50.
        RuleFor(location => location.Email)
            .MaximumLength(100).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Email != null);

        RuleFor(location => location.ContactPerson)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.ContactPerson != null);

        // Name is required, so it is checked even when null. A null Name fails NotNull, and an
        // empty or whitespace Name fails NotEmpty.
        RuleFor(location => location.Name)
            .NotNull().WithMessage(messagePrefix + "cannot be null")
            .NotEmpty().WithMessage(messagePrefix + "cannot be empty")
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters");

        // Id is capped at 25 characters, tighter than the other text fields.
        RuleFor(location => location.Id)
            .NotNull().WithMessage(messagePrefix + "cannot be null")
            .NotEmpty().WithMessage(messagePrefix + "cannot be empty")
            .MaximumLength(25).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .DependentRules(() =>
            {
                // Inside DependentRules, the uniqueness query runs only after the Id passes the
                // null, empty and length checks. A bad Id therefore never reaches the repository.
                RuleFor(location => location.Id)
                    .IsUnique(async id => await LocationIdIsUnique(id, locationsRepository))
                    .WithMessage(messagePrefix + "must be unique");
            });

        // The When guard means GetValueOrDefault always unwraps a real value here, never a default
        // 0 from a missing RegionId.
        RuleFor(location => location.RegionId)
            .DoesExist(async id => await RegionExists(id.GetValueOrDefault(), regionsRepository))
            .WithMessage(messagePrefix + "is invalid")
            .When(location => location.RegionId != null);

        // The cancellation token is received but not passed on to the organization lookup.
        RuleFor(location => location.OrganizationId)
            .MustAsync(async (id, token) => await OrganizationExists(id.GetValueOrDefault(), organizationRepository))
            .WithMessage(messagePrefix + "is invalid")
            .When(location => location.OrganizationId != null);

        RuleFor(location => location.Udf1)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Udf1 != null);

        RuleFor(location => location.Udf2)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Udf2 != null);

        RuleFor(location => location.Udf3)
            .MaximumLength(50).WithMessage(messagePrefix + "must be less than {MaxLength} characters")
            .When(location => location.Udf3 != null);
    }

    /// <summary>
    /// Searches for locations whose Id matches exactly. The Id counts as unique only when the
    /// search reports zero total items.
    /// </summary>
    private static async Task<bool> LocationIdIsUnique(string id, ILocationsRepository locationsRepository)
    {
        var result = await locationsRepository.Search(new LocationFilter
        {
            Id = new StringFilter
            {
                Type = StringMatchType.Exact,
                Values = new List<string> { id }
            }
        });

        return result.TotalItems == 0;
    }

    /// <summary>
    /// Filters regions by Iid. The region counts as existing only if exactly one item is reported
    /// and a returned item carries the requested Iid. Zero matches, or more than one, give false.
    /// </summary>
    private static async Task<bool> RegionExists(int regionIid, IRegionsRepository regionsRepository)
    {
        var regions = await regionsRepository.Search(new RegionFilter { Iid = regionIid });

        return regions.TotalItems == 1 && regions.Items.Any(r => r.Iid == regionIid);
    }

    /// <summary>
    /// Fetches the organization directly by id. It counts as existing when the repository returns a
    /// non-null result.
    /// </summary>
    private static async Task<bool> OrganizationExists(
        int organizationId,
        IOrganizationRepository organizationRepository)
    {
        var result = await organizationRepository.GetOrganizationAsync(organizationId);
        return result is not null;
    }
}
