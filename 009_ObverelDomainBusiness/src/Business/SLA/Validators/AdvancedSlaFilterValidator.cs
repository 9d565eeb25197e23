/*
 * Validates an advanced service level agreement filter by attaching the injected per-type
 * field-filter validators to each filterable property: seven identifier fields use the int filter
 * validator, the client type uses the string filter validator and four dates use the date filter
 * validator.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;

namespace Obverel.Domain.Business.SLA.Validators;

public class AdvancedSlaFilterValidator : AdvancedFilterValidator<ServiceLevelAgreementFilter>
{
    public AdvancedSlaFilterValidator(IValidator<StringFilter> stringValidator, IValidator<IntFilter> intValidator,
        IValidator<DateFilter> dateValidator)
    {
        // All seven int properties share one injected validator instance, so changing the int
        // filter rules changes how every identifier field here is checked.
        RuleFor(t => t.Id).SetValidator(intValidator);
        RuleFor(t => t.Iid).SetValidator(intValidator);
        RuleFor(t => t.CreatedByUserIid).SetValidator(intValidator);
        RuleFor(t => t.ModifiedByUserIid).SetValidator(intValidator);
        RuleFor(t => t.ServiceLevelIid).SetValidator(intValidator);
        RuleFor(t => t.ClientIid).SetValidator(intValidator);
        RuleFor(t => t.SeverityIid).SetValidator(intValidator);
        RuleFor(t => t.ClientType).SetValidator(stringValidator);
        RuleFor(t => t.StartDate).SetValidator(dateValidator);
        RuleFor(t => t.EndDate).SetValidator(dateValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
        RuleFor(t => t.ModifiedDate).SetValidator(dateValidator);
    }
}
