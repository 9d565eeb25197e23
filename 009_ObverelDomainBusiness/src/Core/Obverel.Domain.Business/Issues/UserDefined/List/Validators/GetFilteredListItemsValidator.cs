using FluentValidation;
using Obverel.Domain.Models.Issue.UserDefined.List;

namespace Obverel.Domain.Business.Issues.UserDefined.List.Validators
{
    /// <summary>
    /// Validator class for the GetFilteredListItemsInput that checks the status of provided values.
    /// </summary>
    public class GetFilteredListItemsValidator : AbstractValidator<GetFilteredListItemsInput>
    {
        /// <summary>
        /// Constructor that builds the ruleset for validation.
        /// </summary>
        public GetFilteredListItemsValidator()
        {
            RuleFor(x => x.FieldId).GreaterThan(0);
            RuleFor(x => x.PageNumber).GreaterThan(0);
        }
    }
}
