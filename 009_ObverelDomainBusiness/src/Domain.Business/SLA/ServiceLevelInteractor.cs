/*
 * Coordinates search, create, update and delete of service levels between callers,
 * FluentValidation validators, a claims authorizer and the service-level repository. Each method
 * builds its own response, validates input where a validator exists, and then checks the matching
 * claim before it touches the repository. Because validation runs first, a caller without the
 * claim still receives validation messages for bad input. Create and Update write through the
 * repository and then read the record back by id with Search, so callers get the stored view
 * rather than their own input. An exception in any method is logged and turned into an Error
 * message on the returned response; it is not rethrown.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.SLA.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.SLA.ServiceLevels;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.SLA
{
    public class ServiceLevelInteractor : IServiceLevelInteractor
    {
        private readonly ILogger<ServiceLevelInteractor> _logger;
        private readonly IValidator<ServiceLevelBase> _serviceLevelBaseValidator;
        private readonly IValidator<UpdateServiceLevel> _updateServiceLevelValidator;
        private readonly IValidator<ServiceLevelFilter> _serviceLevelFilterValidator;
        private readonly IClaimsAuthorizer _claimsAuthorizer;
        private readonly IServiceLevelRepository _serviceLevelRepository;
        /// <summary>
        /// Supplies the PageListSize application parameter, which is used as the page size when a
        /// search arrives without paging.
        /// </summary>
        private readonly IApplicationParameterInteractor _parameterInteractor;

        public ServiceLevelInteractor(ILogger<ServiceLevelInteractor> logger,
            IValidator<ServiceLevelBase> serviceLevelBaseValidator,
            IValidator<UpdateServiceLevel> updateServiceLevelValidator,
            IValidator<ServiceLevelFilter> serviceLevelFilterValidator,
            IClaimsAuthorizer claimsAuthorizer,
            IServiceLevelRepository serviceLevelRepository,
            IApplicationParameterInteractor parameterInteractor)
        {
            _logger = logger;
            _serviceLevelBaseValidator = serviceLevelBaseValidator;
            _claimsAuthorizer = claimsAuthorizer;
            _serviceLevelRepository = serviceLevelRepository;
            _updateServiceLevelValidator=updateServiceLevelValidator;
            _serviceLevelFilterValidator = serviceLevelFilterValidator;
            _parameterInteractor = parameterInteractor;
        }
        public async Task<PagedServiceLayerResponse<Models.SLA.ServiceLevels.ViewServiceLevel>> Search(ServiceLevelRootFilter filter, IUserIds initiatingUser)
        {
            var response = new PagedServiceLayerResponse<Models.SLA.ServiceLevels.ViewServiceLevel>();
            try
            {
                // Paging defaults are filled in before validation. Only the inner Filter goes to
                // the validator, so the paging values themselves are not validated here.
                filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
                await response.AddValidationAsync(_serviceLevelFilterValidator, filter.Filter);
                // AddValidationAsync records any failures on the response. When IsSuccess is
                // false, the method skips to the final return and sends back those validation
                // messages.
                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ServiceLevelView, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to view a Service Level");

                    var serviceLevels = await _serviceLevelRepository.Search(filter);
                    // Items holds the rows of the current page. TotalItems is passed along with
                    // the filter so that the response can carry paging details for that page.
                    return response.SetData(serviceLevels.Items).AddPagingInformation(serviceLevels.TotalItems, filter);
                }
            }
            catch (Exception e)
            {
                // The exception details go only to the log. The caller sees just the generic Error
                // text.
                _logger.Error("A problem occurred while viewing the Service Level", e);
                response.AddInfo<Error>("A problem occurred while viewing the Service Level");
            }
            return response;
        }
        public async Task<ServiceLayerResponse<Models.SLA.ServiceLevels.ViewServiceLevel>> Create(ServiceLevelBase serviceLevel, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<Models.SLA.ServiceLevels.ViewServiceLevel>();
            try
            {
                await response.AddValidationAsync(_serviceLevelBaseValidator, serviceLevel);
                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ServiceLevelCreate, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to create a Service Level");
                    // The repository returns the new record's id, and the initiating user's id is
                    // stored with the write. The returned id drives the exact-match search below.
                    var serviceLevelId = await _serviceLevelRepository.Create(serviceLevel, initiatingUser.Id);

                    var newServiceLevel = await _serviceLevelRepository.Search(new ServiceLevelRootFilter
                    {
                        Filter = new ServiceLevelFilter
                        {
                            Id = new()
                            {
                                Type = Models.Filters.FieldFilters.IntMatchType.Equals,
                                Values = [serviceLevelId]

                            }
                        }
                    });
                    // Single throws if the read-back finds no row or more than one. That exception
                    // is caught below, so the caller would get an Error even though the insert has
                    // already been committed by the repository call.
                    return response.SetData(newServiceLevel.Items.Single()).AddInfo<Success>("Service Level Created");
                }
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while saving the Service Level", e);
                response.AddInfo<Error>("A problem occurred while saving the Service Level");
            }
            return response;
        }
        public async Task<ServiceLayerResponse<Models.SLA.ServiceLevels.ViewServiceLevel>> Update(UpdateServiceLevel existingServiceLevel, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<Models.SLA.ServiceLevels.ViewServiceLevel>();
            try
            {
                await response.AddValidationAsync(_updateServiceLevelValidator, existingServiceLevel);

                if (response.IsSuccess)
                {
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ServiceLevelUpdate, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to update a Service Level");
                    // Update returns no value, so the refreshed view is loaded afterwards by the
                    // id carried on the input.
                    await _serviceLevelRepository.Update(existingServiceLevel, initiatingUser.Id);

                    var updatedServiceLevel = await _serviceLevelRepository.Search(new ServiceLevelRootFilter
                    {
                        Filter = new ServiceLevelFilter
                        {
                            Id = new()
                            {
                                Type = Models.Filters.FieldFilters.IntMatchType.Equals,
                                Values = [existingServiceLevel.Id]

                            }
                        }
                    });
                    // First throws only when nothing matches, for example when the id does not
                    // exist, and that surfaces as the Error below. Unlike Create, extra matches
                    // are tolerated and the first one is returned.
                    return response.SetData(updatedServiceLevel.Items.First()).AddInfo<Success>("Service Level Updated");
                }
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while updating the Service Level", e);
                response.AddInfo<Error>("A problem occurred while updating the Service Level");
            }
            return response;
        }
        public async Task<ServiceLayerResponse> Delete(int serviceLevelId, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();
            try
            {

                if (response.IsSuccess)
                {
                    // Delete has no validator, so the ServiceLevelDelete claim is the only gate
                    // before the repository call.
                    if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ServiceLevelDelete, initiatingUser))
                        return response.AddInfo<Unauthorized>("User is not authorized to delete a Service Level");
                }
                // On a successful delete, no Success message is added, unlike Create and Update. A
                // repository failure is caught below and reported as an Error.
                await _serviceLevelRepository.Delete(serviceLevelId, initiatingUser.Id);

            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while deleting the Service Level", e);
                response.AddInfo<Error>("A problem occurred while deleting the Service Level");
            }
            return response;
        }
    }
}
