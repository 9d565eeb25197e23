/*
 * Validates a batch of regions for import. The list must be non-empty, must contain no repeated
 * Code or Name, and each item must pass CreateRegionValidator in CreateMode.Many.
 */
using FluentValidation;
using Obverel.Domain.Business.EntityImports.Models;
using Obverel.Domain.Business.Locations.Validators;
using Obverel.Domain.Business.Regions.Validators;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;

namespace Obverel.Domain.Business.Regions.Import.Validators
{
    public class RegionImportValidator : AbstractValidator<ImportRegions>
    {
        public RegionImportValidator(IRegionsRepository regionsRepository)
        {
            RuleFor(many => many.Items)
                .NotEmpty()
                .WithMessage("No data provided")
                .DependentRules(() =>
                {
                    // These checks sit inside DependentRules, so they run only when Items is not
                    // empty. For example, codes A, B, A form a group of two for A, and the batch
                    // fails.
                    RuleFor(many => many.Items)
                        .Must(regions => regions.GroupBy(r => r.Code).All(g => g.Count() == 1))
                        .WithMessage("Duplicate Codes are not allowed")
                        .Must(regions => regions.GroupBy(r => r.Name).All(g => g.Count() == 1))
                        .WithMessage("Duplicate Names are not allowed");
                });

            RuleForEach(x => x.Items)
                .SetValidator(new CreateRegionValidator(regionsRepository, CreateMode.Many));
        }
    }
}
