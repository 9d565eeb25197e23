/*
 * Checks each UserSpecification against its DataAnnotations attributes and returns the set in
 * input order. A specification that passes is returned unchanged; one that fails is replaced by a
 * clone built by CloneWithErrors, carrying one error per failed validation. The class has no
 * state, so the static helpers work on each item on its own.
 */
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Models.Extensions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;
using Obverel.Domain.Models.User.Errors.Interfaces;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Obverel.Domain.Business.LegacyValidation
{
	public class UserSpecificationSetPropertyValidator : IUserSpecificationSetPropertyValidator
	{
		#region Private Methods

		private static UserSpecification GenerateUserSpecificationWithAdditionalErrors(UserSpecification user, IEnumerable<ValidationResult> validationResults)
		{
			// Each failed ValidationResult becomes an ErrorContainer holding its message, with
			// this method's name recorded as the error source.
			var errors = new ErrorContainerSet(validationResults.Select(r => new ErrorContainer(r.ErrorMessage, nameof(GenerateUserSpecificationWithAdditionalErrors)) as IErrorContainer).ToList());

			var userWithErrors = user.CloneWithErrors(errors);

			return userWithErrors;
		}

		private static UserSpecification ValidateSingleUserSpecification(UserSpecification userToBeValidated)
		{
			var validationContext = new ValidationContext(userToBeValidated);
			var validationResults = new List<ValidationResult>();

			// Passing true checks every validation attribute on the object, not just Required, so
			// all failures are gathered in validationResults.
			var validationResult = Validator.TryValidateObject(userToBeValidated, validationContext, validationResults, true);

			if (validationResult)
			{
				return userToBeValidated;
			}

			return GenerateUserSpecificationWithAdditionalErrors(userToBeValidated, validationResults);
		}

		#endregion Private Methods

		#region Public Methods

		public IReadOnlyCollection<UserSpecification> ValidateSet(IEnumerable<UserSpecification> usersToBeValidated)
		{
			// ToList runs validation eagerly for the whole set before the read-only wrapper is
			// returned; a null input throws from Select.
			return usersToBeValidated.Select(ValidateSingleUserSpecification).ToList().AsReadOnly();
		}

		#endregion Public Methods
	}
}
