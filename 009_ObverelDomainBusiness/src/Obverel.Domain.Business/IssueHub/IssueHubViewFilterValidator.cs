/*
 * Validator for issue hub view filters that builds on the shared filter validator and also checks
 * the IsActive field with an injected boolean-filter validator.
 */
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IssueHubViews;


namespace Obverel.Domain.Business.IssueHub;

using FluentValidation;

public class IssueHubViewFilterValidator : FilterValidator<IssueHubViewFilter, IssueHubViewSortOptions>
{
    public IssueHubViewFilterValidator(IValidator<BooleanFilter> booleanFilterValidator)
    {
        RuleFor(filter => filter.IsActive).SetValidator(booleanFilterValidator);
    }
}
