/*
 * Validates the root search filter for user-defined fields by handing the injected field-filter
 * validator to the generic base class, and adds no rules of its own.
 */
using FluentValidation;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Validators;

public class RootUserDefinedFieldFilterValidator : AdvancedRootFilterValidator<AdvancedUserDefinedFieldRootFilter, UserDefinedFieldFilter, UserDefinedFieldSortOption>
{
    public RootUserDefinedFieldFilterValidator(IValidator<UserDefinedFieldFilter> advancedFilterValidator) : base(advancedFilterValidator)
    {
    }
}
