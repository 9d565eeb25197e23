/*
 * Binds the generic advanced root filter validation to list item filters and sort options, and
 * hands the injected per-item filter validator to the base class.
 */
using FluentValidation;
using Obverel.Domain.Models.UserDefinedFields.Issue.ListItems;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.ListItems.Validators;

public class RootUdfListItemFilterValidator : AdvancedRootFilterValidator<AdvancedUdfListItemRootFilter, UdfListItemFilter, UdfListItemSortOption>
{
    public RootUdfListItemFilterValidator(IValidator<UdfListItemFilter> advancedFilterValidator) : base(advancedFilterValidator)
    {
    }
}
