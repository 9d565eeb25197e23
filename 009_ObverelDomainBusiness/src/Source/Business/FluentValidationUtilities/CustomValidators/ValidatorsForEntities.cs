using System.Linq;

using FluentValidation;

using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.Restrictions;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators;

/// <summary>
/// Contains fluent validation extensions related to validating database entities.
/// </summary>
public static class ValidatorsForEntities
{
	/// <summary>
	/// A validator that applies the System Security rules to determine if the
	/// requesting user can see a referenced entity.
	/// This should be used when a user cannot update a record in any direct way.
	/// </summary>
	/// <param name="ruleBuilder">Fluent validation rule builder</param>
	/// <param name="restrictionsRepository">Restrictions repository</param>
	/// <param name="entityType">The type of entity being validated</param>
	/// <param name="customMessage">A custom message to append to the user</param>
	public static IRuleBuilderOptions<T, int> UserCanSeeEntityWithMessage<T>(
			this IRuleBuilder<T, int> ruleBuilder,
			IUserRestrictionsRepository restrictionsRepository,
			RestrictedEntityType entityType,
			string customMessage = "{PropertyName} references an entity the user does not have access to.")
	{
		return ruleBuilder.MustAsync(async (root, entityId, context, token) =>
		{
			// Id 0 means no entity is referenced, so it passes without touching the context data
			// or the repository.
			if (entityId == 0)
			{
				return true;            // No entity referenced.
			}

			// Requires "initiatingUser" and "applicationUserPermissions" in RootContextData. A
			// missing key throws from the dictionary indexer; the InvalidOperationException covers
			// a key holding null or another type.
			if (context.RootContextData["initiatingUser"] is not IUserIds userIds)
			{
				throw new InvalidOperationException("Initiating user information is missing from validation context.");
			}

			var permissions = context.RootContextData["applicationUserPermissions"] as ApplicationUserPermissions;
			if (permissions is null)
			{
				throw new InvalidOperationException("Application user permissions are missing from validation context.");
			}

			// Checked before the repository call, so admins never cost a database round trip.
			if (permissions.IsTrueAdmin)
			{
				return true;    // True Admins have no restrictions.
			}

			return await restrictionsRepository.CanUserSeeRestrictedEntity(userIds.Iid, entityType, entityId);
		}).WithMessage(customMessage);
	}

	/// <summary>
	/// A validator that applies the System Security rules to determine if the
	/// requesting user can see a referenced entity.
	/// </summary>
	/// <param name="ruleBuilder">Fluent validation rule builder</param>
	/// <param name="restrictionsRepository">Restrictions repository</param>
	/// <param name="entityType">The type of entity being validate</param>
	/// <param name="customMessage">A custom message to append to the user</param>
	public static IRuleBuilderOptions<T, int?> UserCanSeeEntityWithMessage<T>(
			this IRuleBuilder<T, int?> ruleBuilder,
			IUserRestrictionsRepository restrictionsRepository,
			Func<ValidationContext<T>, IUserIds> userFunc,
			RestrictedEntityType entityType,
			string customMessage = "{PropertyName} references an entity the user does not have access to.")
	{
		// This overload takes the user from userFunc and has no admin bypass, so every non-empty
		// id is checked against the repository.
		return ruleBuilder.MustAsync(async (root, entityId, context, token) =>
		{
			// Null and 0 both count as no reference and pass.
			if (!entityId.HasValue || entityId.Value == 0)
			{
				return true;            // No entity referenced.
			}

			var userId = userFunc(context).Iid;

			return await restrictionsRepository.CanUserSeeRestrictedEntity(userId, entityType, entityId.Value);
		}).WithMessage(customMessage);
	}
}
