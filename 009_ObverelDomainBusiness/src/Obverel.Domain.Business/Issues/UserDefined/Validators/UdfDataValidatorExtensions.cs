/*
 * Gives FluentValidation helpers for user-defined field data: a public hyperlink pattern constant
 * and a rule that rejects collections whose items repeat an id.
 */
using FluentValidation;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public static class UdfDataValidatorExtensions
{
    public const string HyperlinkRegex =
        @"^(?:(?:http(?:s)?|ftp):\/\/)(?:\S+(?::(?:\S)*)?@)?(?:(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)(?:\.(?:[a-z0-9\u00a1-\uffff](?:-)*)*(?:[a-z0-9\u00a1-\uffff])+)*(?:\.(?:[a-z0-9\u00a1-\uffff]){2,})(?::(?:\d){2,5})?(?:\/(?:\S)*)?$";

    public static IRuleBuilderOptions<T, IEnumerable<TItem>> UniqueToCollection<T, TItem>(
        this IRuleBuilder<T, IEnumerable<TItem>> ruleBuilder, Func<TItem, int> udfIdSelector)
    {
        // Counts distinct ids against all items, so ids 3, 5, 3 give 2 against 3 and the rule
        // fails.
        return ruleBuilder.Must(property => property.Select(udfIdSelector).Distinct().Count() == property.Count())
            .WithMessage("Duplicate {PropertyName} UDF: {PropertyValue}.");
    }
}
