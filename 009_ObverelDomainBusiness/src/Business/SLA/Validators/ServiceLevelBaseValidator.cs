/*
 * Requires a service level name of 1 to 100 characters. Length lets null through, so the NotNull
 * rule catches that case.
 */
using Obverel.Domain.Models.SLA.ServiceLevels;
using FluentValidation;

namespace Obverel.Domain.Business.SLA.Validators;

public class ServiceLevelBaseValidator : AbstractValidator<ServiceLevelBase>
{
    public ServiceLevelBaseValidator()
    {
        RuleFor(serviceLevel => serviceLevel.Name).Length(1, 100);
        RuleFor(serviceLevel => serviceLevel.Name).NotNull();
    }
}
