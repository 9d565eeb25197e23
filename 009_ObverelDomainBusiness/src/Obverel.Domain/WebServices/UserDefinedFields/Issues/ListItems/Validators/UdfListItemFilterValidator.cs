/*
 * Checks a UdfListItemFilter by attaching one injected validator to each filterable property,
 * chosen by that property's kind. Plain values use the int, string, float, boolean and date filter
 * validators. The related field, the task group and the users use referenced-entity validators.
 * This class only adds per-property rules on top of AdvancedFilterValidator, so a new filterable
 * property needs its own RuleFor line here to be checked by this constructor.
 */
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;
using FluentValidation;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.ListItems.Validators
{
    public class UdfListItemFilterValidator : AdvancedFilterValidator<UdfListItemFilter>
    {
        public UdfListItemFilterValidator(
            IValidator<StringFilter> stringValidator,
            IValidator<IntFilter> intValidator,
            IValidator<DateFilter> dateValidator,
            IValidator<BooleanFilter> booleanValidator,
            IValidator<FloatFilter> floatValidator,
            IValidator<ReferencedEntityIntIdFilter> ReferencedEntityIntIdFilterValidator,
            IValidator<ReferencedEntityStringIdFilter> ReferencedEntityStringIdFilterValidator
        )
        {
            RuleFor(u => u.Iid).SetValidator(intValidator);
            // The parent field and the task group are referenced by integer id, so both use the
            // int-keyed referenced-entity validator.
            RuleFor(u => u.ParentUserDefinedField).SetValidator(ReferencedEntityIntIdFilterValidator);
            RuleFor(u => u.Name).SetValidator(stringValidator);
            // DisplayOrder is filtered as a float here, unlike the int DisplayOrder filter in
            // ListItemFilter.
            RuleFor(u => u.DisplayOrder).SetValidator(floatValidator);
            RuleFor(u => u.ReferenceNumber).SetValidator(intValidator);
            RuleFor(u => u.IsActive).SetValidator(booleanValidator);
            RuleFor(u => u.TaskGroup).SetValidator(ReferencedEntityIntIdFilterValidator);
            
            // User references are keyed by string id, so the creator and modifier filters use the
            // string-keyed referenced-entity validator.
            RuleFor(u => u.CreatedByUser).SetValidator(ReferencedEntityStringIdFilterValidator);
            RuleFor(u => u.CreatedDate).SetValidator(dateValidator);
            RuleFor(u => u.ModifiedByUser).SetValidator(ReferencedEntityStringIdFilterValidator);
            RuleFor(u => u.ModifiedDate).SetValidator(dateValidator);
        }
    }
}
