/*
 * Validates the root filter that pairs UdfDefinitionsFilter criteria with
 * UdfDefinitionsSortOptions. It passes the injected nested-filter validator to the
 * AdvancedRootFilterValidator base and adds no rules of its own.
 */
using FluentValidation;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Business.Issues.UserDefined.Validators;

public class RootUdfDefinitionsFilterValidator : AdvancedRootFilterValidator<
    AdvancedRootFilter<UdfDefinitionsFilter, UdfDefinitionsSortOptions>, UdfDefinitionsFilter,
    UdfDefinitionsSortOptions>
{
    public RootUdfDefinitionsFilterValidator(IValidator<UdfDefinitionsFilter> advancedFilterValidator) : base(
        advancedFilterValidator)
    {
    }
}
