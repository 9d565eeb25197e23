/*
 * Validates a service level update by running every rule of a freshly created
 * ServiceLevelBaseValidator, then requiring an Id.
 */
using FluentValidation;
using Obverel.Domain.Models.SLA.ServiceLevels;

namespace Obverel.Domain.Business.SLA.Validators
{
    public class UpdateServiceLevelValidator : AbstractValidator<UpdateServiceLevel>
    {
        public UpdateServiceLevelValidator()
        {
            Include(new ServiceLevelBaseValidator());

            RuleFor(severity => severity.Id)
                .NotNull();
        }
    }
}
