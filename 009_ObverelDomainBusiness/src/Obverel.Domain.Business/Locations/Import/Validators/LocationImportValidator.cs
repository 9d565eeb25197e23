/*
 * Validates a batch of locations for import. The item list must be non-empty, Ids must be unique
 * within the batch, and each item must pass CreateLocationValidator in its Many mode.
 */
using FluentValidation;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Locations.Validators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
using Obverel.Domain.Models.Location;

namespace Obverel.Domain.Business.Locations.Import.Validators
{
    public class LocationImportValidator : AbstractValidator<ImportLocations>
    {
        public LocationImportValidator(
            ILocationsRepository locationsRepository,
            IRegionsRepository regionsRepository,
            IOrganizationRepository organizationRepository)
        {
            // DependentRules runs the duplicate check only after NotEmpty passes, so GroupBy never
            // runs on a null or empty list.
            RuleFor(locations => locations.Items)
                .NotEmpty().WithMessage("No data provided")
                .DependentRules(() =>
                {
                    RuleFor(locations => locations.Items)
                        .Must(locations => locations.GroupBy(l => l.Id).All(g => g.Count() == 1))
                        .WithMessage("Duplicate Location Ids are not allowed");
                });

            // Per-item validation runs independently of the list-level rules, so one batch can
            // report both duplicate and per-item errors.
            RuleForEach(locations => locations.Items)
                .SetValidator(new CreateLocationValidator(locationsRepository, regionsRepository, organizationRepository, CreateMode.Many));
        }
    }
}
