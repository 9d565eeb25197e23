using FluentValidation;
using Obverel.Domain.Business.Users;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Issue.UserDefined.List;

namespace Obverel.Domain.Business.Issues.UserDefined.List.Validators
{
    /// <summary>
    /// Validator class for the MultiSelectListItemFilter that checks the status of provided filter values.
    /// </summary>
    public class MultiSelectListFilterValidator : FilterValidator<MultiSelectListItemFilter, MultiSelectListItemSortOption>
    {
        /// <summary>
        /// Constructor that builds the ruleset for validation.
        /// </summary>
        /// <param name="stringValidator">A validator that can validate any StringFilter that is provided.</param>
        /// <param name="intValidator">A validator that can validate any IntFilter that is provided.</param>
        /// <param name="boolValidator">A validator that can validate any BooleanFilter that is provided.</param>
        /// <param name="floatValidator">A validator that can validate any FloatFilter that is provided.</param>
        public MultiSelectListFilterValidator(IValidator<StringFilter> stringValidator,
            IValidator<IntFilter> intValidator, IValidator<BooleanFilter> boolValidator,
            IValidator<FloatFilter> floatValidator)
        {
            RuleFor(x => x.Id).SetValidator(intValidator);
            RuleFor(x => x.FieldId).SetValidator(intValidator);
            RuleFor(x => x.DisplayName).SetValidator(stringValidator);
            RuleFor(x => x.DisplayOrder).SetValidator(floatValidator);
            RuleFor(x => x.EntityId).SetValidator(intValidator);
            RuleFor(x => x.IsSelected).SetValidator(boolValidator);
        }
    }
}
