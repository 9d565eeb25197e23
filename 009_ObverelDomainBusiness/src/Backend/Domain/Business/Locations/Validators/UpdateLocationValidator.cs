/*
 * Checks an UpdateLocation request with FluentValidation before it is applied. The constructor
 * registers every rule once: length limits on optional text fields that run only when a field is
 * non-null, required Name and Id checks, and async repository lookups. Those lookups confirm that
 * the location, region and organization exist and that the Id is not held by another location.
 * Each message starts with a prefix picked by UpdateMode from a static map, so single updates and
 * batch updates report failures in different formats.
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

namespace Obverel.Domain.Business.Locations.Validators
{
    public class UpdateLocationValidator : AbstractValidator<UpdateLocation>
    {
        public UpdateLocationValidator(
            ILocationsRepository locationsRepository,
            IRegionsRepository regionsRepository,
            IOrganizationRepository organizationRepository,
            UpdateMode updateMode = UpdateMode.Single)
        {
            // The prefix is chosen once and baked into every message string below; a mode missing
            // from the mapping throws KeyNotFoundException while the validator is being built.
            var messagePrefix = _messagePrefixMapping[updateMode];

            // The location being updated must already exist, which LocationExists confirms by
            // searching on Iid.
            RuleFor(location => location.Iid)
                .DoesExist(
                    async iid => await LocationExists(iid, locationsRepository))
                    .WithMessage($"{messagePrefix}does not exist");

            // Null fields skip the check, so a field left out of the update passes. The doubled
            // braces leave a literal {MaxLength} placeholder, which FluentValidation fills with 50
            // at failure time.
            RuleFor(location => location.Address1)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Address1 != null);

            RuleFor(location => location.Address2)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Address2 != null);

            RuleFor(location => location.City)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.City != null);

            RuleFor(location => location.State)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.State != null);

            RuleFor(location => location.Zip)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Zip != null);

            RuleFor(location => location.Country)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Country != null);

            RuleFor(location => location.Phone)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Phone != null);

            RuleFor(location => location.Phone2)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Phone2 != null);

            RuleFor(location => location.Fax)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Fax != null);

            RuleFor(location => location.Email)
                .MaximumLength(100)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Email != null);

            RuleFor(location => location.ContactPerson)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.ContactPerson != null);

            // CascadeMode.Stop ends the chain at the first failure, so a null Name gets only the
            // "cannot be null" message.
            RuleFor(location => location.Name)
                .Cascade(CascadeMode.Stop)
                .NotNull().WithMessage($"{messagePrefix}cannot be null")
                .NotEmpty().WithMessage($"{messagePrefix}cannot be empty")
                .MaximumLength(50).WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters");

            // This chain has no cascade setting, so a null Id can fail both NotNull and NotEmpty.
            // The uniqueness query inside DependentRules runs only when all three rules here pass,
            // so an invalid Id never reaches the repository.
            RuleFor(location => location.Id)
                .NotNull().WithMessage($"{messagePrefix}cannot be null")
                .NotEmpty().WithMessage($"{messagePrefix}cannot be empty")
                .MaximumLength(25).WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .DependentRules(() =>
                {
                    // This overload receives the whole location, so its Iid can be used to exclude
                    // the record being updated from the uniqueness check.
                    RuleFor(location => location.Id)
                    .IsUnique(async (location, id) =>
                        await LocationIdIsUnique(location.Iid, id, locationsRepository))
                    .WithMessage($"{messagePrefix}must be unique");

                });

            // GetValueOrDefault never supplies its default here, because the When clause runs the
            // rule only when RegionId has a value.
            RuleFor(location => location.RegionId)
                .DoesExist(
                    async regionId => await RegionExists(regionId.GetValueOrDefault(), regionsRepository))
                    .WithMessage($"{messagePrefix}is invalid")
                    .When(location => location.RegionId.HasValue);

            // The cancellation token is not passed on to the repository call.
            RuleFor(location => location.OrganizationId)
                .MustAsync(
                    async (id, token) => await OrganizationExists(id.GetValueOrDefault(), organizationRepository))
                    .WithMessage($"{messagePrefix}is invalid")
                    .When(location => location.OrganizationId.HasValue);

            RuleFor(location => location.Udf1)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Udf1 != null);

            RuleFor(location => location.Udf2)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Udf2 != null);

            RuleFor(location => location.Udf3)
                .MaximumLength(50)
                .WithMessage($"{messagePrefix}must be less than {{MaxLength}} characters")
                .When(location => location.Udf3 != null);
        }

        /// <summary>
        /// The result is true only when the search returns exactly one item and that item carries
        /// the requested Iid. With zero matches or several, it is false.
        /// </summary>
        private static async Task<bool> LocationExists(
            int iid,
            ILocationsRepository locationsRepository)
        {
            var result =
                await locationsRepository.Search(
                    new LocationFilter { Iid = iid });

            return result.TotalItems == 1 &&
                   result.Items.Any(l => l.Iid == iid);
        }

        /// <summary>
        /// The &amp;&amp; binds tighter than ||, so the Id passes when no location uses it, or when
        /// exactly one does and it is the location being updated. Example: Id "A" is held by Iid 7;
        /// updating Iid 7 returns true, while updating Iid 9 returns false.
        /// </summary>
        private static async Task<bool> LocationIdIsUnique(
            int iid,
            string id,
            ILocationsRepository locationsRepository)
        {
            var result =
                await locationsRepository.Search(new LocationFilter
                {
                    Id = new StringFilter
                    {
                        Type = StringMatchType.Exact,
                        Values = new List<string> { id }
                    }
                });

            return result.TotalItems == 0 ||
                   result.TotalItems == 1 && result.Items.Any(l => l.Iid == iid);
        }

        /// <summary>
        /// This uses the same exactly-one-match rule as LocationExists, applied to regions.
        /// </summary>
        private static async Task<bool> RegionExists(
            int regionIid,
            IRegionsRepository regionsRepository)
        {
            var result =
                await regionsRepository.Search(
                    new RegionFilter { Iid = regionIid });

            return result.TotalItems == 1 &&
                   result.Items.Any(r => r.Iid == regionIid);
        }

        /// <summary>
        /// Here existence means only that the repository returned a non-null organization for the
        /// given id.
        /// </summary>
        private static async Task<bool> OrganizationExists(
            int organizationId,
            IOrganizationRepository organizationRepository)
        {
            var result =
                await organizationRepository.GetOrganizationAsync(organizationId);

            return result is not null;
        }

        /// <summary>
        /// The placeholders are filled in by FluentValidation when a rule fails. The Many form adds
        /// {CollectionIndex}, so an error in a batch names the element that failed. The trailing
        /// space separates the prefix from the message text that follows.
        /// </summary>
        private static readonly Dictionary<UpdateMode, string> _messagePrefixMapping = new()
        {
            { UpdateMode.Single, "{PropertyName}: {PropertyValue} " },
            { UpdateMode.Many, "{CollectionIndex}: {PropertyName} ({PropertyValue}) " }
        };
    }
}
