/*
 * Exposes create, search, update and delete operations for substatuses, each wrapped in a
 * service-layer response instead of throwing. Every operation first reads the cached application
 * feature state and stops with a Conflict when substatuses are disabled. Create, Update and Search
 * then run the matching FluentValidation validator, and all four check a claim through the claims
 * authorizer before touching the substatus repository. Create and Update read the saved row back
 * through the repository's Search with an Id-equals filter, so callers get the same view shape
 * that Search returns. Any exception is logged and turned into an Error info on the response.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Substatuses.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.SubStatus.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Substatuses;
using Microsoft.Extensions.Logging;


namespace Obverel.Domain.Business.Substatuses
{
    public class SubstatusInteractor : ISubstatusInteractor
    {
        private readonly ILogger<SubstatusInteractor> _logger;
        private readonly IValidator<CreateSubstatus> _createSubstatusValidator;
        private readonly IValidator<UpdateSubstatus> _updateSubstatusValidator;
        private readonly IValidator<SubstatusFilter> _substatusFilterValidator;
        /// <summary>
        /// Supplies the PageListSize parameter that Search uses as its default page size.
        /// </summary>
        private readonly IApplicationParameterInteractor _applicationParameterInteractor;
        /// <summary>
        /// Source of the feature state that gates every operation in this class.
        /// </summary>
        private readonly ICachedParametersRepository _cachedParametersRepository;
        private readonly IClaimsAuthorizer _authorizer;
        private readonly ISubstatusRepository _substatusRepository;

        public SubstatusInteractor(
            ILogger<SubstatusInteractor> logger,
            IValidator<CreateSubstatus> createSubstatusValidator,
            IValidator<UpdateSubstatus> updateSubstatusValidator,
            IValidator<SubstatusFilter> substatusFilterValidator,
            IApplicationParameterInteractor parameterInteractor,
            ICachedParametersRepository cachedParametersRepository,
            IClaimsAuthorizer authorizer,
            ISubstatusRepository substatusRepository)
        {
            _logger = logger;
            _createSubstatusValidator = createSubstatusValidator;
            _updateSubstatusValidator = updateSubstatusValidator;
            _substatusFilterValidator = substatusFilterValidator;
            _applicationParameterInteractor = parameterInteractor;
            _cachedParametersRepository = cachedParametersRepository;
            _authorizer = authorizer;
            _substatusRepository = substatusRepository;
        }

        /// <summary>
        /// Steps run in the order feature flag, validation, authorization, write; validation
        /// therefore runs before the claim check, and the validator may query the repository for
        /// name uniqueness.
        /// </summary>
        public async Task<ServiceLayerResponse<ViewSubstatus>> Create(CreateSubstatus substatus, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ViewSubstatus>();
            try
            {
                var appState = await _cachedParametersRepository.GetApplicationFeatureState();
                if(!appState.IsSubStatusEnabled)
                {
                    return response.AddInfo<Conflict>("Substatuses are disabled");
                }
                // Validation results are recorded on the response, and the create path continues
                // only while IsSuccess still holds.
                await response.AddValidationAsync(_createSubstatusValidator,substatus);
                if (response.IsSuccess)
                {
                    var authorized = await _authorizer.Authorize(AuthorizationClaim.Substatuses_Add, initiatingUser);
                    if (!authorized)
                    { return response.AddInfo<Unauthorized>("User is not authorized to create Substatuses"); }

                    
                   // The repository returns the new row's id, which the follow-up search uses to
                   // load the full view.
                   var id = await _substatusRepository.Create(substatus, initiatingUser.Id);

                    // Example: an id of 42 becomes a filter of Id Equals [42]. Single then
                    // requires exactly one match, so zero or several rows throw and are reported
                    // through the catch block as an Error.
                    var search = await _substatusRepository.Search(new SubstatusRootFilter
                    {
                        Filter = new SubstatusFilter
                        {
                            Id = new()
                            {
                                Type = IntMatchType.Equals,
                                Values = [id],
                            }
                        }
                    });

                    response
                        .SetData(search.Items.Single())
                        .AddInfo<Success>("Substatus Created");
                }
            }
            catch (Exception e)
            {
                // The exception goes to the log, while the caller only sees the generic message
                // added below.
                _logger.Error("A problem occurred while trying to create the Substatus",e);
                response.AddInfo<Error>("A problem occurred while trying to create the Substatus");
            }
            return response;
        }

        public async Task<PagedServiceLayerResponse<ViewSubstatus>> Search(SubstatusRootFilter filter, IUserIds initiatingUser)
        {
            // Seeding an empty list means the disabled, invalid, unauthorized and error paths all
            // return an empty item list rather than no data.
            var response = new PagedServiceLayerResponse<ViewSubstatus>()
                .SetData(new List<ViewSubstatus>());
            try
            {
                var appState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!appState.IsSubStatusEnabled)
                {
                    return response.AddInfo<Conflict>("Substatuses are disabled");
                }
                // Fills in paging from the PageListSize application parameter when the filter does
                // not already carry it, so the repository query always has paging in place.
                filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
                // Only the inner field filter is validated here, not the paging or sort settings
                // of the root filter.
                await response.AddValidationAsync(_substatusFilterValidator, filter.Filter);


                if (response.IsSuccess)
                {
                    var authorized = await _authorizer.Authorize(AuthorizationClaim.Substatuses_List, initiatingUser);
                    if (!authorized)
                    { return response.AddInfo<Unauthorized>("User is not authorized to view Substatuses"); }


                    var result = 
                        await _substatusRepository.Search(filter);

                    // TotalItems is the full match count from the repository, and it is combined
                    // with the filter's paging to fill in the page information.
                    return response
                        .SetData(result.Items)
                        .AddPagingInformation(result.TotalItems, filter);

                  }
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while trying to view Substatuses",e);
                response.AddInfo<Error>("A problem occurred while trying to view Substatuses");
            }
            // Reached only when validation failed or an exception was caught.
            return response;
        }

        /// <summary>
        /// Follows the same flag, validation and authorization order as Create; the claim checked
        /// here is Substatuses_Add.
        /// </summary>
        public async Task<ServiceLayerResponse<ViewSubstatus>> Update(UpdateSubstatus substatus, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse<ViewSubstatus>();
            try
            {
                var appState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!appState.IsSubStatusEnabled)
                {
                    return response.AddInfo<Conflict>("Substatuses are disabled");
                }
                await response.AddValidationAsync(_updateSubstatusValidator, substatus);
                if (response.IsSuccess)
                {
                    var authorized = await _authorizer.Authorize(AuthorizationClaim.Substatuses_Add, initiatingUser);
                    if (!authorized)
                    { return response.AddInfo<Unauthorized>("User is not authorized to update Substatuses"); }


                    // The update call returns nothing, so the row is read back afterwards by the
                    // incoming Id.
                    await _substatusRepository.Update(substatus, initiatingUser.Id);

                    // First takes the first match and throws on an empty result, which the catch
                    // block reports as an Error.
                    var view = (await _substatusRepository.Search(new SubstatusRootFilter
                    {
                        Filter = new SubstatusFilter()
                        {
                            Id = new()
                            {
                                Type = IntMatchType.Equals,
                                Values = [substatus.Id],
                            }
                        }
                    })).Items.First();

                    response
                        .SetData(view)
                        .AddInfo<Success>("Substatus Updated");
                }
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while trying to update the Substatus",e);
                response.AddInfo<Error>("A problem occurred while trying to update the Substatus");
            }
            return response;
        }

        /// <summary>
        /// No validator runs here. After the feature flag, the method goes straight to the
        /// Substatuses_Delete claim check and passes the raw id to the repository.
        /// </summary>
        public async Task<ServiceLayerResponse> Delete(int id, IUserIds initiatingUser)
        {
            var response = new ServiceLayerResponse();
            try
            {
                var appState = await _cachedParametersRepository.GetApplicationFeatureState();
                if (!appState.IsSubStatusEnabled)
                {
                    return response.AddInfo<Conflict>("Substatuses are disabled");
                }
                var authorized = await _authorizer.Authorize(AuthorizationClaim.Substatuses_Delete, initiatingUser);
                if (!authorized)
                { return response.AddInfo<Unauthorized>("User is not authorized to delete Substatuses"); }


                await _substatusRepository.Delete(id, initiatingUser.Id);

                // Success is added only after the repository call completes without throwing.
                return response
                    .AddInfo<Success>("Substatus Deleted");
            }
            catch (Exception e)
            {
                _logger.Error("A problem occurred while trying to delete the Substatus",e);
                response.AddInfo<Error>("A problem occurred while trying to delete the Substatus");
            }
            return response;
        }
    }
}
