/*
 * Validates an advanced asset filter by mapping each filterable property to the injected validator
 * for its field kind. Unlike the asset-type filter, no date or float validators are used, and
 * references to other entities are split by key type.
 */
using FluentValidation;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Assets.Validators
{
    public class AssetFilterValidator : AdvancedFilterValidator<AssetFilter>
    {
        public AssetFilterValidator(
            IValidator<StringFilter> stringValidator,
            IValidator<IntFilter> intValidator,
            IValidator<BooleanFilter> booleanFilterValidator,
            IValidator<ReferencedEntityIntIdFilter> ReferencedEntityIntIdFilterValidator,
            IValidator<ReferencedEntityStringIdFilter> ReferencedEntityStringIdFilterValidator)
        {
            // As with any SetValidator rule, a null property skips its child validator.
            RuleFor(t => t.Id).SetValidator(intValidator);
            RuleFor(t => t.Name).SetValidator(stringValidator);
            // AssetType, AssetLocation, Organization and Department are referenced by int id,
            // while AssignedUser, CreatedByUser and ModifiedByUser use the string-id reference
            // validator.
            RuleFor(t => t.AssetType).SetValidator(ReferencedEntityIntIdFilterValidator);
            RuleFor(t => t.InventoryNbr).SetValidator(stringValidator);
            RuleFor(t => t.AssetLocation).SetValidator(ReferencedEntityIntIdFilterValidator);
            RuleFor(t => t.AssignedUser).SetValidator(ReferencedEntityStringIdFilterValidator);
            RuleFor(t => t.IsDefault).SetValidator(booleanFilterValidator);
            RuleFor(t => t.Organization).SetValidator(ReferencedEntityIntIdFilterValidator);
            RuleFor(t => t.Department).SetValidator(ReferencedEntityIntIdFilterValidator);
            RuleFor(t => t.IsActive).SetValidator(booleanFilterValidator);
            RuleFor(t => t.CreatedByUser).SetValidator(ReferencedEntityStringIdFilterValidator);
            RuleFor(t => t.ModifiedByUser).SetValidator(ReferencedEntityStringIdFilterValidator);
        }
    }
}
