/*
 * Validates an agent compliance filter by handing each filterable field to the injected string or
 * date filter validator, so those validators decide what is accepted. FluentValidation does not
 * run a child validator on a null property, so unset filters pass.
 */
using FluentValidation;
using Obverel.Domain.Business;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Licensing;

namespace Obverel.Domain.Business.Licensing.Validators;

public class AgentForComplianceFilterValidator : AbstractValidator<AgentForComplianceFilter>
{
    public AgentForComplianceFilterValidator(
        IValidator<StringFilter> stringValidator,
        IValidator<DateFilter> dateValidator
    )
    {
        RuleFor(a => a.DisplayName).SetValidator(stringValidator);
        RuleFor(a => a.Email).SetValidator(stringValidator);
        RuleFor(a => a.PrimaryOrganizationName).SetValidator(stringValidator);
        RuleFor(a => a.LastLoginDate).SetValidator(dateValidator);
    }
}
