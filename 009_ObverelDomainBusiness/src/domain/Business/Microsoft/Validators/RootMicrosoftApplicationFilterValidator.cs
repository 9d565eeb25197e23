/*
 * Binds the advanced root filter and its sort options type to the injected
 * MicrosoftApplicationFilter validator, which the constructor hands unchanged to the base class.
 */
using FluentValidation;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Business.Microsoft.Validators;

public class RootMicrosoftApplicationFilterValidator : AdvancedRootFilterValidator<AdvancedMicrosoftApplicationFilter, MicrosoftApplicationFilter, MicrosoftApplicationSortOptions>
{
    public RootMicrosoftApplicationFilterValidator(IValidator<MicrosoftApplicationFilter> advancedFilterValidator) : base(advancedFilterValidator)
    {
    }
}
