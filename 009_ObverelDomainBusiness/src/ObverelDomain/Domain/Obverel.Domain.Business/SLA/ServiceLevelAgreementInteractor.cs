/*
 * Runs search, create, update and delete for service level agreements, returning each outcome in a
 * response object that carries data, paging and info messages. Each operation checks a claim
 * through the claims authorizer and calls the repository; all but delete also run a
 * FluentValidation validator on their input. Create and update read the saved record back through
 * the repository's search, using an Id equality filter, so the caller receives the view model.
 * Exceptions are not rethrown: they are logged through LogAdapter and added to the response as
 * Error info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.SLA.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.SLA;

public class ServiceLevelAgreementInteractor : IServiceLevelAgreementInteractor
{
    private readonly ILogger<ServiceLevelAgreementInteractor> _logger;
    private readonly IValidator<CreateServiceLevelAgreement> _serviceLevelAgreementBaseValidator;
    private readonly IValidator<UpdateServiceLevelAgreement> _updateServiceLevelAgreementValidator;
    /// <summary>
    /// Search applies this validator to the root filter's inner Filter only, so the paging fields
    /// on the root object are not validated by it.
    /// </summary>
    private readonly IValidator<ServiceLevelAgreementFilter> _serviceLevelAgreementFilterValidator;
    /// <summary>
    /// Used only to read the default page size that Search passes to the filter.
    /// </summary>
    private readonly IApplicationParameterInteractor _parameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IServiceLevelAgreementRepository _serviceLevelAgreementRepository;

    public ServiceLevelAgreementInteractor(
        ILogger<ServiceLevelAgreementInteractor> logger,
        IValidator<CreateServiceLevelAgreement> serviceLevelAgreementBaseValidator,
        IValidator<UpdateServiceLevelAgreement> updateServiceLevelAgreementValidator,
        IValidator<ServiceLevelAgreementFilter> serviceLevelAgreementFilterValidator,
        IApplicationParameterInteractor parameterInteractor,
        IClaimsAuthorizer claimsAuthorizer,
        IServiceLevelAgreementRepository serviceLevelAgreementRepository)
    {
        _logger = logger;
        _serviceLevelAgreementBaseValidator = serviceLevelAgreementBaseValidator;
        _updateServiceLevelAgreementValidator = updateServiceLevelAgreementValidator;
        _serviceLevelAgreementFilterValidator = serviceLevelAgreementFilterValidator;
        _parameterInteractor = parameterInteractor;
        _claimsAuthorizer = claimsAuthorizer;
        _serviceLevelAgreementRepository = serviceLevelAgreementRepository;
    }

    public async Task<PagedServiceLayerResponse<ViewServiceLevelAgreement>> Search(
        ServiceLevelAgreementRootFilter filter, IUserIds initiatingUser)
    {
        // Data starts as an empty list, so a search that fails validation, is refused or throws
        // still returns a collection rather than no data.
        var response = new PagedServiceLayerResponse<ViewServiceLevelAgreement>().SetData(new List<ViewServiceLevelAgreement>());
        try
        {
            // Paging defaults are handed to the filter before validation, using the "PageListSize"
            // application parameter read as an integer.
            filter.SetDefaultPagingIfNeeded(_parameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));
            // Validation results accumulate on the response, and IsSuccess is checked next, so the
            // authorizer and repository are reached only when validation leaves the response
            // successful.
            await response.AddValidationAsync(_serviceLevelAgreementFilterValidator, filter.Filter);
            if (response.IsSuccess)
            {
                // Authorization runs after validation here, so an unauthorized user who sends an
                // invalid filter gets validation messages rather than Unauthorized.
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewServiceLevelAgreement,
                        initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to view a Service Level Agreement");
                }

                var results = await _serviceLevelAgreementRepository.Search(filter);
                // The repository's total item count and the filter's paging are both passed to
                // AddPagingInformation, so callers can page beyond the returned items.
                return response.SetData(results.Items).AddPagingInformation(results.TotalItems, filter);
            }
            
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while viewing the Service Level Agreement", ex);
            response.AddInfo<Error>("A problem occurred while viewing the Service Level Agreement");
        }
        
        // Reached after failed validation or a caught exception, with the empty list still set as
        // data.
        return response;
    }

    public async Task<ServiceLayerResponse<ViewServiceLevelAgreement>> Create(
        CreateServiceLevelAgreement serviceLevelAgreement, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewServiceLevelAgreement>();
        try
        {
            // Create checks authorization before validation, the reverse of the order in Search
            // and Update, so an unauthorized caller never sees validation messages.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.CreateServiceLevelAgreement,
                        initiatingUser))
                {
                    return response.AddInfo<Unauthorized>("User is not authorized to create a Service Level Agreement");
                }
            
            await response.AddValidationAsync(_serviceLevelAgreementBaseValidator, serviceLevelAgreement);
            
            if (response.IsSuccess)
            {
                // The repository returns the new record's id, which is the only link used to fetch
                // the created view below.
                var createServiceLevelAgreementId = await _serviceLevelAgreementRepository.Create(
                    serviceLevelAgreement, initiatingUser.Id);
                
                // The read-back reuses Search with an Equal match on the single new id, so the
                // returned view has the same shape as a search result.
                var newServiceLevelAgreement = await _serviceLevelAgreementRepository.Search(new ServiceLevelAgreementRootFilter
                {
                    Filter = new ServiceLevelAgreementFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.Equal,
                            Values = [createServiceLevelAgreementId]
                        }
                    }
                });
                // Single throws if the read-back returns zero or several items; that lands in the
                // catch, so the caller gets an Error info even though the repository Create call
                // has already completed.
                return response.SetData(newServiceLevelAgreement.Items.Single());
            }
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while creating the Service Level Agreement", ex);
            response.AddInfo<Error>("A problem occurred while creating the Service Level Agreement");
        }
        
        return response;
    }

    public async Task<ServiceLayerResponse<ViewServiceLevelAgreement>> Update(
        UpdateServiceLevelAgreement existingServiceLevelAgreement, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewServiceLevelAgreement>();
        try
        {
            // Validation comes first, and the authorizer is consulted only if it passes.
            await response.AddValidationAsync(_updateServiceLevelAgreementValidator, existingServiceLevelAgreement);
            
            if (response.IsSuccess)
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.UpdateServiceLevelAgreement,
                        initiatingUser))
                {
                    return response.AddInfo<Unauthorized>(
                        "User is not authorized to update a Service Level Agreement");
                }

                // The record is updated under the caller's user Id, then read back by the incoming
                // Id, which the repository is not asked to change.
                await _serviceLevelAgreementRepository.Update(existingServiceLevelAgreement, initiatingUser.Id);
                var newServiceLevelAgreement = await _serviceLevelAgreementRepository.Search(new ServiceLevelAgreementRootFilter
                {
                    Filter = new ServiceLevelAgreementFilter
                    {
                        Id = new IntFilter
                        {
                            Type = IntMatchType.Equal,
                            Values = [existingServiceLevelAgreement.Id]
                        }
                    }
                });
                // First takes the first match when several come back but throws when none do, and
                // that exception becomes an Error info in the catch below.
                var foundServiceLevelAgreement = newServiceLevelAgreement.Items.First();
                // Of the four operations, only Update adds a Success info to its response.
                return response.SetData(foundServiceLevelAgreement).AddInfo<Success>("Service Level Agreement Updated");
            }
        }
        catch (Exception ex)
        {
            LogAdapter.Error(_logger, "A problem occurred while updating the Service Level Agreement", ex);
            response.AddInfo<Error>("A problem occurred while updating the Service Level Agreement");
        }
        
        return response;
    }
    
    public async Task<ServiceLayerResponse> Delete(int serviceLevelAgreementId, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse();
        
        try
        {
            // This method has no validation step, so the only check on this response is the claim
            // check below.
            if (response.IsSuccess)
            {
                if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.DeleteServiceLevelAgreement,
                        initiatingUser))
                {
                    return response.AddInfo<Unauthorized>(
                        "User is not authorized to delete a Service Level Agreement");
                }
            }

            // Only the id and the initiating user's Id reach the repository; no record is read
            // back, so a successful delete returns a response with no data and no added info.
            await _serviceLevelAgreementRepository.Delete(serviceLevelAgreementId, initiatingUser.Id);
            return response;
        }
        catch (Exception ex)
        {
            // A failure in the authorizer or the repository is logged with the exception, while
            // the caller receives only the generic Error text.
            LogAdapter.Error(_logger, "A problem occurred while deleting the Service Level Agreement", ex);
            response.AddInfo<Error>("A problem occurred while deleting the Service Level Agreement");
        }
        
        return response;
    }
}
