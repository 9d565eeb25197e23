/*
 * Root issue type filter validator that passes its injected IssueTypeFilter validator to the
 * shared root filter base.
 */
using FluentValidation;
using Obverel.Domain.Models.IssueTypes;
using Obverel.Domain.Models.Filters;

namespace Obverel.Domain.Business.IssueTypes.Validators;

public class RootIssueTypeFilterValidator : AdvancedRootFilterValidator<IssueTypeRootFilter, IssueTypeFilter, IssueTypeSortOptions>
{
    public RootIssueTypeFilterValidator(IValidator<IssueTypeFilter> advancedFilterValidator)
        : base(advancedFilterValidator) { }
}
