/*
 * Validates an UpdateOAuthProvider request using the rules inherited from its base provider
 * validator, plus an existence check on its Id.
 */
using FluentValidation;
using Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Validators
{
    public class UpdateOAuthProviderValidator : BaseOAuthProviderValidator<UpdateOAuthProvider>
    {
        public UpdateOAuthProviderValidator(IOAuthProviderRepository repository)
        {
            // The Id check is handed to the custom DoesExist rule, along with the injected
            // repository.
            RuleFor(o => o.Id).DoesExist(repository);
        }
    }
}
