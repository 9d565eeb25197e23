/*
 * Replaces an organization's data after checking the caller's claim, that the organization exists
 * and that the new values pass validation. The validator receives the stored organization
 * alongside the update, so its rules can compare new values with old ones. After a successful save
 * the organization is read back by id, and that fresh copy becomes the response data. Update is
 * the public entry; it wraps TryUpdate so any exception is logged and reported as a Failure
 * response.
 */
using FluentValidation;
using FluentValidation.Results;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.FluentValidationUtilities;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Organization;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;

namespace Obverel.Domain.Business.Organizations;

public class UpdateOrganizationInteractor : IUpdateOrganizationInteractor
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IOrganizationRepository _organizationRepository;
    private readonly ILogger<UpdateOrganizationInteractor> _logger;
    private readonly IValidator<UpdateOrganization> _organizationValidator;

    public UpdateOrganizationInteractor(ILogger<UpdateOrganizationInteractor> logger, IClaimsAuthorizer claimsAuthorizer, IOrganizationRepository organizationRepository, IValidator<UpdateOrganization> organizationValidator)
    {
        _logger = logger;
        _claimsAuthorizer = claimsAuthorizer;
        _organizationRepository = organizationRepository;
        _organizationValidator = organizationValidator;
    }

    async Task<ServiceLayerResponse<ExistingOrganization>> TryUpdate(UpdateOrganization updateOrganization, Users.Interfaces.IUserIds initiatingUser)
    {
        // Without the organization-modify claim, control skips to the Unauthorized response at the
        // end of the method.
        if (await _claimsAuthorizer.Authorize(AuthorizationClaim.OrganizationModify, initiatingUser))
        {
            // An exact match on one id with PageSize 1 and PageNumber 1 acts as a lookup by id:
            // one item when the organization exists, none when it does not.
            var existingOrganizationPage = await _organizationRepository
                .GetPaged(new OrganizationFilter()
                {
                    Id = new() { Type = IntMatchType.Exactly, Values = [ updateOrganization.Id] },
                    PageSize = 1,
                    PageNumber = 1,
                });

            var existingOrganization = existingOrganizationPage.Items;

            // A missing organization returns NotFound before validation, so the validator never
            // runs without a stored organization in its context.
            if (existingOrganization.IsNullOrEmpty())
            {
                return new ServiceLayerResponse<ExistingOrganization>().AddInfo<NotFound>("Organization not found");
            }

            ValidationContext<UpdateOrganization> context = new(updateOrganization);
            // The validator reads the stored organization from RootContextData under this key, so
            // the key must match the one its rules use.
            context.RootContextData["ExistingOrganization"] = existingOrganization.First();
            ValidationResult validationResult = await _organizationValidator.ValidateAsync(context);
            if (validationResult.IsValid)
            {
                // The value returned by Update is not used; the organization is read again below
                // instead.
                await _organizationRepository.Update(updateOrganization, initiatingUser.Id);


                // Re-reading after the save makes the response show the stored state. If no row
                // matches, FirstOrDefault yields null and the response carries null data.
                var page = await _organizationRepository.GetPaged(new OrganizationFilter()
                {
                    Id = new()
                    {
                        Type = IntMatchType.Exactly,
                        Values = new List<Int32>() { updateOrganization.Id }
                    },
                    PageSize = 1,
                    PageNumber = 1,
                });
                var org = page.Items.FirstOrDefault();

                return new ServiceLayerResponse<ExistingOrganization>().SetData(org);
                
            }

            // On validation failure nothing is saved, and each error from the validation result is
            // copied into the response's Information.
            var response = new ServiceLayerResponse<ExistingOrganization>();
            response.Information.AddRange(validationResult.ToValidationErrors());
            return response;
        }
        return new ServiceLayerResponse<ExistingOrganization>().AddInfo<Unauthorized>("User is not authorized to update an Organization");
    }

    /// <summary>
    /// Every exception from TryUpdate, including authorizer and repository errors, is caught here
    /// so callers always receive a response object.
    /// </summary>
    public async Task<ServiceLayerResponse<ExistingOrganization>> Update(UpdateOrganization updateOrganization, Users.Interfaces.IUserIds initiatingUser)
    {
        try
        {
            return await TryUpdate(updateOrganization, initiatingUser);
        }
        catch (Exception ex)
        {
            // The exception is logged, and the caller receives only a generic Failure message.
            _logger.Error("A problem occurred while saving the Organization", ex);
            return new ServiceLayerResponse<ExistingOrganization>().AddInfo<Failure>("A problem occurred while saving the Organization");
        }
        
    }
}
