/*
 * Validates the root substatus filter by giving the generic root-filter base the substatus
 * field-filter validator and the substatus sort options type.
 */
using FluentValidation;
using Obverel.Domain.Models.Substatuses;


namespace Obverel.Domain.Business.Substatuses.Validators;
public class RootSubstatusFilterValidator : AdvancedRootFilterValidator<SubstatusRootFilter,SubstatusFilter,SubstatusSortOptions>
{
    public RootSubstatusFilterValidator(IValidator<SubstatusFilter> advancedFilterValidator)
        :base(advancedFilterValidator) { }
}
