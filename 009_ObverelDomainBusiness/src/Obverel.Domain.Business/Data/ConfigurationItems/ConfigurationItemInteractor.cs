/*
 * Exposes search, create, update, active toggling and delete for configuration items, each
 * returning a service-layer response instead of throwing. Search, Create and Update run in the
 * same order: validate the input, check the caller's claim, call the repository, then wrap the
 * data and an info message in the response. SetActiveStatus and Delete skip validation. Create and
 * Update read the saved item back through the repository's Search with an exact-match id filter,
 * so callers get the same view shape that searches return. Any exception is logged and turned into
 * an Error info on the response.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Common.Interfaces;
using Obverel.Domain.Business.ConfigurationItems.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Common.Interfaces;
using Obverel.Domain.DataAccess.Repository.ConfigurationItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.ConfigurationItems;
using Obverel.Domain.Models.Filters;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.ConfigurationItems
{
    /// <summary>
    /// The constructor parameters are copied once into the readonly fields below, and
    /// SetActiveStatus is what satisfies IActiveToggle.
    /// </summary>
    public class ConfigurationItemInteractor
        (
            ILogger<ConfigurationItemInteractor> logger,
            IValidator<CreateConfigurationItem> configurationItemBaseValidator,
            IValidator<UpdateConfigurationItem> updateConfigurationItemValidator,
            IValidator<ConfigurationItemFilter> configurationItemFilterValidator,
            IClaimsAuthorizer claimsAuthorizer,
            IConfigurationItemRepository configurationItemRepository,
            IApplicationParameterInteractor parameterInteractor
        ) : IConfigurationItemInteractor, IActiveToggle
    {
        private readonly ILogger<ConfigurationItemInteractor> _logger = logger;
        private readonly IValidator<CreateConfigurationItem> _configurationItemBaseValidator = configurationItemBaseValidator;
        private readonly IValidator<UpdateConfigurationItem> _updateConfigurationItemValidator = updateConfigurationItemValidator;
        private readonly IValidator<ConfigurationItemFilter> _configurationItemFilterValidator = configurationItemFilterValidator;
        private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer;
        private readonly IConfigurationItemRepository _configurationItemRepository = configurationItemRepository;
        private readonly IApplicationParameterInteractor _parameterInteractor = parameterInteractor;

        /// <summary>
        /// Validation runs before authorization, so a caller without the view claim who sends an
        /// invalid filter gets validation infos rather than Unauthorized.
        /// </summary>
        public async Task<PagedServiceLayerResponse<ViewConfigurationItem>> Search(ConfigurationItemRootFilter filter, IUserIds initiatingUser)
        {
            PagedServiceLayerResponse<ViewConfigurationItem> response = new PagedServiceLayerResponse<ViewConfigurationItem>();

            try
            {
                // Assures a default page size
                filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

                // Check for general request issues
                await response.AddValidationAsync(_configurationItemFilterValidator, filter.Filter);

                // Only the inner Filter goes to the validator, so the paging on the root filter is
                // not validated here. When validation fails, the method skips this block and
                // returns the response carrying those validation results.
                if (response.IsSuccess)
                {
                    // A denied claim is reported as an Unauthorized info and returned early
                    // without touching the repository. Because no exception is raised, nothing is
                    // logged.
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ConfigurationItem_ViewConfigurationItem, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to view a Configuration Item");

                    var result = await _configurationItemRepository.Search(filter);
                    // The repository's total item count is handed to AddPagingInformation together
                    // with the filter whose paging was defaulted above, while Items become the
                    // response data.
                    return response.SetData(result.Items)
                        .AddPagingInformation(result.TotalItems, filter);
                }
            }
            catch (Exception ex)
            {
                // Failures from the parameter lookup, validator, authorizer and repository all
                // land here. The log keeps the exception, while the caller only sees the generic
                // Error message.
                _logger.Error("A problem occurred while viewing the Configuration Item", ex);
                response.AddInfo<Error>("A problem occurred while viewing the Configuration Item");
            }
            return response;
        }

        public async Task<ServiceLayerResponse<ViewConfigurationItem>> Create(CreateConfigurationItem configurationItem, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ViewConfigurationItem>();

            try
            {
                // Check for request validity
                await response.AddValidationAsync(_configurationItemBaseValidator, configurationItem);

                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ConfigurationItem_CreateConfigurationItem, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to create a Configuration Item");

                    // The repository stores the initiating user's Id with the new item and returns
                    // the new item's id, which drives the read-back below.
                    var itemId = await _configurationItemRepository.Create(configurationItem, initiatingUser.Id);

                    // This builds the read-back filter: for example, a returned id of 42 becomes
                    // an ExactMatch IntFilter with Values [42]. This Search call neither sets
                    // default paging nor checks the view claim, so the create claim alone is
                    // enough.
                    var result = await _configurationItemRepository.Search(new ConfigurationItemRootFilter
                    {
                        Filter = new ConfigurationItemFilter
                        {
                            Id = new Models.Filters.FieldFilters.IntFilter
                            {
                                Type = Models.Filters.FieldFilters.IntMatchType.ExactMatch,
                                Values = new List<int> { itemId }
                            }
                        }
                    });
                    // Single throws if the read-back finds no item or more than one. That
                    // exception is caught below and reported as an Error, even though the
                    // repository Create call has already completed.
                    return response.SetData(result.Items.Single())
                        .AddInfo<Success>("Configuration Item Created");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("A problem occurred while creating the Configuration Item", ex);
                response.AddInfo<Error>("A problem occurred while creating the Configuration Item");
            }
            return response;
        }

        public async Task<ServiceLayerResponse<ViewConfigurationItem>> Update(UpdateConfigurationItem configurationItem, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ViewConfigurationItem>();

            try
            {
                // Check for request validity
                await response.AddValidationAsync(_updateConfigurationItemValidator, configurationItem);

                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ConfigurationItem_EditConfigurationItem, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to update a Configuration Item");

                    // The repository Update gives nothing back, so the updated view is obtained by
                    // searching again on the item's own Id.
                    await _configurationItemRepository.Update(configurationItem, initiatingUser.Id);
                    var result = await _configurationItemRepository.Search(new ConfigurationItemRootFilter
                    {
                        Filter = new ConfigurationItemFilter
                        {
                            Id = new Models.Filters.FieldFilters.IntFilter
                            {
                                Type = Models.Filters.FieldFilters.IntMatchType.ExactMatch,
                                Values = new List<int> { configurationItem.Id }
                            }
                        }
                    });

                    // First throws when no item matches the Id, and the catch turns that into an
                    // Error response. If several items matched, the first would be used without
                    // error.
                    var item = result.Items.First();
                    return response.SetData(item)
                        .AddInfo<Success>("Configuration Item Updated");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("A problem occurred while updating the Configuration Item", ex);
                response.AddInfo<Error>("A problem occurred while updating the Configuration Item");
            }
            return response;
        }

        /// <summary>
        /// No validator runs for id or isActive. After the edit claim (the same claim Update
        /// requires) is checked, both values go straight to the repository.
        /// </summary>
        public async Task<ServiceLayerResponse<bool>> SetActiveStatus(int id, bool isActive, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<bool>();

            try
            {
                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ConfigurationItem_EditConfigurationItem, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to update a Configuration Item");

                    // The bool returned by the repository is passed back as the response data
                    // unchanged.
                    var active = await _configurationItemRepository.SetActiveStatus(id, isActive, initiatingUser.Id);

                    response
                        .AddInfo<Success>("Configuration Item Updated")
                        .SetData(active);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("A problem occurred while updating the Configuration Item", ex);
                response.AddInfo<Error>("A problem occurred while updating the Configuration Item");
            }
            return response;
        }

        /// <summary>
        /// On success the response is returned with no Success info added, unlike the other
        /// mutating methods. A successful delete shows only as the absence of an Unauthorized or
        /// Error info.
        /// </summary>
        public async Task<ServiceLayerResponse> Delete(int configurationItemId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();
            try
            {
                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ConfigurationItem_DeleteConfigurationItem, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to delete a Configuration Item");
                    await _configurationItemRepository.Delete(configurationItemId, initiatingUser.Id);
                    return response;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("A problem occurred while deleting the Configuration Item", ex);
                response.AddInfo<Error>("A problem occurred while deleting the Configuration Item");
            }
            return response;
        }
    }
}
