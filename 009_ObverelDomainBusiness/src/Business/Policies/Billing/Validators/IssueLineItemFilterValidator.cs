/*
 * Validates each field of an issue line item filter. Every filterable property is bound to the
 * shared validator for its kind of filter, and these validators are injected through the
 * constructor.
 */
using Obverel.Domain.Models.Billing;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Business.FilterValidators.Interfaces;
using FluentValidation;

namespace Obverel.Domain.Business.Billing.Validators
{
    public class IssueLineItemFilterValidator : AdvancedFilterValidator<IssueLineItemFilter>
    {
        public IssueLineItemFilterValidator(
            IValidator<StringFilter> stringValidator,
            IValidator<IntFilter> intValidator,
            IValidator<DateFilter> dateValidator,
            IValidator<FloatFilter> floatValidator,
            IEnumFilterValidatorFactory filterValidatorFactory,
            IValidator<ReferencedEntityIntIdFilter> referencedEntityIntIdFilterValidator,
            IValidator<ReferencedEntityStringIdFilter> referencedEntityStringIdFilterValidator)
        {
            // Id, IssueNbr and Quantity all share the same injected int filter validator instance.
            RuleFor(x => x.Id).SetValidator(intValidator);
            RuleFor(x => x.IssueNbr).SetValidator(intValidator);
            // ProductService is filtered by a referenced entity with an integer id, while
            // CreatedBy and ModifiedBy use the string-id variant.
            RuleFor(x => x.ProductService).SetValidator(referencedEntityIntIdFilterValidator);
            RuleFor(x => x.Quantity).SetValidator(intValidator);
            // Status is the only rule whose validator is built here, by the enum factory for
            // LineItemStatus, rather than injected.
            RuleFor(x => x.Status).SetValidator(filterValidatorFactory.Create<LineItemStatus>());
            RuleFor(x => x.Comment).SetValidator(stringValidator);
            RuleFor(x => x.LineItemDate).SetValidator(dateValidator);
            RuleFor(x => x.AdjustedRate).SetValidator(floatValidator);
            RuleFor(x => x.CreatedBy).SetValidator(referencedEntityStringIdFilterValidator);
            RuleFor(x => x.CreatedDate).SetValidator(dateValidator);
            RuleFor(x => x.ModifiedBy).SetValidator(referencedEntityStringIdFilterValidator);
            RuleFor(x => x.ModifiedDate).SetValidator(dateValidator);
        }
    }
}
