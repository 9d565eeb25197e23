/*
 * Validates a token list filter: each field filter is checked by the shared validator for its
 * type, on top of the rules inherited from FilterValidator for ApiTokenSortOptions.
 */
using FluentValidation;
using Obverel.Domain.Models.Api;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.ApiTokens.Validators;

public class ApiTokenFilterValidator: FilterValidator<ApiTokenFilter, ApiTokenSortOptions>
{
    public ApiTokenFilterValidator(
        IValidator<StringFilter> stringValidator, 
        IValidator<IntFilter> intValidator, 
        IValidator<GuidFilter> guidValidator,
        IValidator<DateFilter> dateValidator)
    {
        RuleFor(t => t.Name).SetValidator(stringValidator);
        RuleFor(t => t.UserName).SetValidator(stringValidator);
        RuleFor(t => t.Id).SetValidator(guidValidator);
        RuleFor(t => t.ExpirationDate).SetValidator(dateValidator);
        RuleFor(t => t.CreatedDate).SetValidator(dateValidator);
        // UserNumber is validated as sent; GetPaged replaces it for non sys admins only after
        // validation.
        RuleFor(t => t.UserNumber).SetValidator(intValidator);
    }
}
