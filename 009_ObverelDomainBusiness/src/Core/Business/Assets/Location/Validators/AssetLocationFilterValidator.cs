/*
 * Validates an asset location filter by passing each of its field filters to an injected validator
 * for that filter's type, so the integer, string, date and user-reference checks are defined once
 * and reused here.
 */
using FluentValidation;
using Obverel.Domain.Models.Asset.Locations;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Assets.Location.Validators
{
    public class AssetLocationFilterValidator : AdvancedFilterValidator<AssetLocationFilter>
    {
        public AssetLocationFilterValidator(
            IValidator<StringFilter>? stringValidator,
            IValidator<IntFilter>? intValidator,
            IValidator<DateFilter>? dateValidator,
            IValidator<ReferencedEntityStringIdFilter>? ReferencedEntityStringIdFilterValidator
            )
        {
            // Iid and Id share one integer validator instance, so changing its rules changes both
            // fields.
            RuleFor(t => t.Iid).SetValidator(intValidator);
            RuleFor(t => t.Id).SetValidator(intValidator);
            RuleFor(t => t.Name).SetValidator(stringValidator);
            RuleFor(t => t.CreatedByUser).SetValidator(ReferencedEntityStringIdFilterValidator);
            RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
            RuleFor(t => t.ModifiedByUser).SetValidator(ReferencedEntityStringIdFilterValidator);
            RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
        }
    }
}
