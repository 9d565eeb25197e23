/*
 * Checks a token filter by applying the injected string filter validator to its Category and
 * CategoryOrFieldName filters, alongside whatever the FilterValidator base defines.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tokens;

namespace Obverel.Domain.Business.Tokens.Validators
{
    public class TokenFilterValidator : FilterValidator<TokenFilter, TokenSortOptions>
    {
        public TokenFilterValidator(IValidator<StringFilter> stringValidator)
        {
            RuleFor(t => t.Category).SetValidator(stringValidator);
            RuleFor(t => t.CategoryOrFieldName).SetValidator(stringValidator);
        }
    }
}
