/*
 * Validates an advanced asset-type filter by handing each filterable property to the injected
 * validator for its field kind: int, string, boolean, float, date or string-id reference.
 */
using FluentValidation;
using Obverel.Domain.Models.Asset.Types;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Assets.Type.Validators
{
    public class AssetTypeFilterValidator : AdvancedFilterValidator<AssetTypeFilter>
    {
        public AssetTypeFilterValidator(
            IValidator<StringFilter> stringValidator,
            IValidator<IntFilter> intValidator,
            IValidator<DateFilter> dateValidator,
            IValidator<BooleanFilter> booleanValidator,
            IValidator<FloatFilter> floatValidator,
            IValidator<ReferencedEntityStringIdFilter> ReferencedEntityStringIdFilterValidator)
        {
            // In FluentValidation, a child validator set with SetValidator is skipped when the
            // property is null, so only the field filters a caller supplies are checked.
            RuleFor(t => t.Iid).SetValidator(intValidator);
            RuleFor(t => t.Id).SetValidator(intValidator);
            RuleFor(t => t.Name).SetValidator(stringValidator);
            RuleFor(t => t.IncludePcFields).SetValidator(booleanValidator);
            // DisplayOrder is checked as a float filter, unlike the int-based Id fields.
            RuleFor(t => t.DisplayOrder).SetValidator(floatValidator);
            RuleFor(t => t.CreatedByUser).SetValidator(ReferencedEntityStringIdFilterValidator);
            RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
            RuleFor(t => t.ModifiedByUser).SetValidator(ReferencedEntityStringIdFilterValidator);
            RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
        }
    }
}
