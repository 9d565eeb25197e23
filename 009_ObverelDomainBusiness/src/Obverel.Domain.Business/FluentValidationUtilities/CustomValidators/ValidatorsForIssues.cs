/*
 * Adds a rule that authorizes an action on an issue, identified by the validated integer, for a
 * user that is found by reflection on the object being validated. The issue number is passed to
 * the authorizer as a string.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Authorization;
using System.Linq;
using System.Threading;

namespace Obverel.Domain.Business.FluentValidationUtilities.CustomValidators
{
    public static class ValidatorsForIssues
    {
        public static IRuleBuilderOptions<T, int> UserHasPermissionForActionOnIssue<T>(this IRuleBuilder<T, int> ruleBuilder, IIssueEntitySpecificClaimsAuthorizer issueClaimsAuthorizer, EntityClaim claim)
        {
            return ruleBuilder.MustAsync(async (T root, int issueNumber, CancellationToken token) =>
            {
                var user = GetRequestingUser(root);
                if (user is null)
                {
                    // The rule fails when the root has no property of type IUserIds, and also when
                    // that property holds null.
                    return false; 
                }
                return await issueClaimsAuthorizer.Authorize(claim, issueNumber.ToString(), user);
            });
        }

        private static IUserIds GetRequestingUser<T>(T rootObject)
        {
            // Picks the first public property whose type is or implements IUserIds. If there are
            // several, which one wins depends on reflection order, which .NET does not guarantee.
            var userProperty = typeof(T).GetProperties().FirstOrDefault(p =>
                typeof(IUserIds).IsAssignableFrom(p.PropertyType)
            );
            if (userProperty != default)
            {
                return (IUserIds)userProperty.GetValue(rootObject);
            }
            return null;
        }


    }
}
