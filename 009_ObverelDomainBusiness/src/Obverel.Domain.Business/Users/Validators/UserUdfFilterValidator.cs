/*
 * Checks user-defined field filters on users by passing the user repository, which the base uses
 * as its definition source, and the string, date and int validators to AbstractUdfFilterValidator.
 */
using FluentValidation;
using Obverel.Domain.Business.FilterValidators;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Business.Users.Validators
{
    public class UserUdfFilterValidator : AbstractUdfFilterValidator<IUserUdfFilter>, IValidator<IUserUdfFilter>
    {
        /// <summary>
        /// The constructor body is empty, so every validation rule comes from the base class.
        /// </summary>
        public UserUdfFilterValidator
        (
            IUserRepository udfDefinitionRetriever,
            IValidator<StringFilter> stringFilterValidator,
            IValidator<DateFilter> dateFilterValidator,
            IValidator<IntFilter> intFilterValidator

        ) : base(udfDefinitionRetriever, stringFilterValidator, dateFilterValidator, intFilterValidator)
        {

        }
    }
}
