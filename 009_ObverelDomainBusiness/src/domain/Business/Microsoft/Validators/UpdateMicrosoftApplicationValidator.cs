/*
 * Validates an update to a Microsoft application with the same id, name and instance-type rules as
 * creation. It checks no credential fields and instead tests the Id with DoesExist against the
 * repository.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models.Microsoft;

namespace Obverel.Domain.Business.Microsoft.Validators;

public class UpdateMicrosoftApplicationValidator : AbstractValidator<UpdateMicrosoftApplication>
{
    public UpdateMicrosoftApplicationValidator(IMicrosoftApplicationRepository repository)
    {
        RuleFor(o => o.TenantId).NotEmpty().MaximumLength(250);
        RuleFor(o => o.ClientId).NotEmpty().MaximumLength(250);
        RuleFor(o => o.Name).NotEmpty();
        RuleFor(o => o.AzureInstanceType).InclusiveBetween(1, 4);
        RuleFor(o => o.Id).DoesExist(repository);
    }
}
