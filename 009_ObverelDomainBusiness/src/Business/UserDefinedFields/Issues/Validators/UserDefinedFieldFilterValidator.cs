/*
 * Validates each property of a user-defined field search filter by delegating to an injected
 * validator for that kind of filter. Enum-typed properties get validators built by the factory for
 * UdfType and UdfFieldWidth. The integer, string, boolean, date and user-reference filters each
 * reuse one shared validator instance across several properties.
 */
using FluentValidation;
using Obverel.Domain.Business.FilterValidators.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.UserDefinedFields;
using Obverel.Domain.Models.UserDefinedFields.Issue;

namespace Obverel.Domain.Business.UserDefinedFields.Issues.Validators;

public class UserDefinedFieldFilterValidator : AdvancedFilterValidator<UserDefinedFieldFilter>
{
    public UserDefinedFieldFilterValidator(
        IValidator<StringFilter> stringValidator,
        IEnumFilterValidatorFactory enumFilterValidatorFactory,
        IValidator<IntFilter> intValidator,
        IValidator<DateFilter> dateValidator,
        IValidator<BooleanFilter> booleanValidator,
        IValidator<ReferencedEntityStringIdFilter> ReferencedEntityStringIdFilterValidator
    )
    {
        // FluentValidation does not call a child validator set with SetValidator when the property
        // is null, so filters left unset are not checked.
        RuleFor(u => u.Id)
            .SetValidator(intValidator);

        RuleFor(u => u.Name)
            .SetValidator(stringValidator);

        RuleFor(u => u.KeyId)
            .SetValidator(enumFilterValidatorFactory.Create<UdfType>());

        RuleFor(u => u.IsPrivate)
            .SetValidator(booleanValidator);

        RuleFor(u => u.TextDisplayWidth)
            .SetValidator(enumFilterValidatorFactory.Create<UdfFieldWidth>());

        RuleFor(u => u.ReferenceNumber)
            .SetValidator(intValidator);

        // The created-by and modified-by filters reference users by string id and share the same
        // validator.
        RuleFor(u => u.CreatedByUser)
            .SetValidator(ReferencedEntityStringIdFilterValidator);

        RuleFor(u => u.CreatedDate)
            .SetValidator(dateValidator);

        RuleFor(u => u.ModifiedByUser)
            .SetValidator(ReferencedEntityStringIdFilterValidator);

        RuleFor(u => u.ModifiedDate)
            .SetValidator(dateValidator);

        RuleFor(u => u.ShouldDisplayOnSearchForm)
            .SetValidator(booleanValidator);

        RuleFor(u => u.ToolTip)
            .SetValidator(stringValidator);
    }
} 
