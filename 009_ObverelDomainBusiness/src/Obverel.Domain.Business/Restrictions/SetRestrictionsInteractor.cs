/*
 * Replaces all restrictions on one entity with the supplied set. Set checks the caller's
 * SAVE_RESTRICTIONS claim and then validates the request. It then passes one action to the
 * transaction manager that deletes the entity's existing restrictions and saves the new ones split
 * into Group and Organization, and finally reads the stored restrictions back with their names.
 * Refusals, validation failures and exceptions are all returned as messages on the service
 * response rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Restrictions.interfaces;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Restrictions;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Restrictions
{
    public class SetRestrictionsInteractor : ISetRestrictionsInteractor
    {
        private readonly ILogger<SetRestrictionsInteractor> _logger;
        private readonly IRestrictionsRepository _restrictionsRepository;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IValidator<RestrictionsSet> _restrictionsSetValidator;
        private readonly ITransactionManager _transactionManager;

        public SetRestrictionsInteractor(ILogger<SetRestrictionsInteractor> logger, IRestrictionsRepository restrictionsRepository, IClaimsAuthorizer claimsAuthorizer, IValidator<RestrictionsSet> restrictionsSetValidator, ITransactionManager transactionManager)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _restrictionsRepository = restrictionsRepository ?? throw new ArgumentNullException(nameof(restrictionsRepository));
            _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
            _restrictionsSetValidator = restrictionsSetValidator ?? throw new ArgumentNullException(nameof(restrictionsSetValidator));
            _transactionManager = transactionManager ?? throw new ArgumentNullException(nameof(transactionManager));
        }

        /// <summary>
        /// Picks the restrictions whose WithWhom equals the enum name, ignoring case, and saves
        /// their WithWhomId values. For example, WithWhom "group" with id "7" and "Organization"
        /// with id "9" give a Group save of ["7"] and an Organization save of ["9"]. No repository
        /// call is made when nothing matches.
        /// </summary>
        private async Task SaveRestrictionsForRestrictedToType(RestrictedEntityType restrictedEntityType, string entityId, RestrictedToType restrictedToType, ICollection<UpdateRestriction> restrictions, string initiatingUserId)
        {
            if (restrictions.Any(r => string.Equals(r.WithWhom, restrictedToType.ToString(), StringComparison.CurrentCultureIgnoreCase)))
            {
                await _restrictionsRepository.SaveRestrictions(restrictedEntityType, entityId, restrictedToType, restrictions.Where(r => string.Equals(r.WithWhom, restrictedToType.ToString(), StringComparison.CurrentCultureIgnoreCase)).Select(r => r.WithWhomId), initiatingUserId);
            }
        }

        public async Task<ServiceLayerResponse<IEnumerable<Restriction>>> Set(string entityType, string entityId, ICollection<UpdateRestriction> restrictions, string initiatingUserId)
        {
            try
            {
                if (!await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim.SAVE_RESTRICTIONS, initiatingUserId))
                {
                    _logger.InfoFormat("{initiatingUserId} attempted to save Restrictions without authorization", initiatingUserId);
                    return new ServiceLayerResponse<IEnumerable<Restriction>>().AddInfo<Unauthorized>("You are not authorized to save Restrictions");
                }

                var response = await new ServiceLayerResponse<IEnumerable<Restriction>>().AddValidationAsync(_restrictionsSetValidator,
                    new RestrictionsSet { EntityType = entityType, EntityId = entityId, Restrictions = restrictions });
                // A failed validation returns before any delete, so the stored restrictions stay
                // as they were.
                if (!response.IsSuccess)
                {
                    return response;
                }

                // The parse result is not checked, and if parsing fails the variable keeps the
                // enum's default value.
                Enum.TryParse<RestrictedEntityType>(entityType, true, out RestrictedEntityType restrictedEntityType);

                await _transactionManager.PerformActionInTransactionAsync(async () =>
                {
                    // Deleting first makes this a full replacement: restrictions whose WithWhom is
                    // neither Group nor Organization are dropped, and an empty collection leaves
                    // the entity with none.
                    await _restrictionsRepository.DeleteRestrictionsForRestrictedEntity(restrictedEntityType, entityId, initiatingUserId);
                    await SaveRestrictionsForRestrictedToType(restrictedEntityType, entityId, RestrictedToType.Group, restrictions, initiatingUserId);
                    await SaveRestrictionsForRestrictedToType(restrictedEntityType, entityId, RestrictedToType.Organization, restrictions, initiatingUserId);
                });

                // This read happens after the transaction action returns, so the response reflects
                // the stored state, including names.
                var restrictionsResult = await _restrictionsRepository.GetNamedRestrictionsByRestrictedEntity(restrictedEntityType, entityId);
                return new ServiceLayerResponse<IEnumerable<Restriction>>().SetData(restrictionsResult);
            }
            catch (Exception ex)
            {
                // Every exception, from authorization, validation or the repository, ends here and
                // becomes an Error message instead of propagating.
                _logger.Error("A problem occurred while saving restrictions", ex);
                return new ServiceLayerResponse<IEnumerable<Restriction>>().AddInfo<Error>("A problem occurred while saving restrictions");
            }
        }
    }
}
