/*
 * Serves requests about stored Microsoft application records: returning a certificate's public
 * key, deleting a record, and a paged search. Each public method first asks the claims authorizer
 * whether the initiating user holds a specific claim, and returns an Unauthorized info response
 * before any repository call if not. Search also fills default paging from an application
 * parameter, runs the filter validator, and stops if that fails. It then maps the repository rows
 * and converts certificate expiry from UTC into the user's time zone. Delete and Search catch
 * exceptions, log them and return a handled-exception response.
 */
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Microsoft.Interfaces;
using Obverel.Domain.Business.SecureStorage.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Microsoft;
using Obverel.Domain.SecureStorage.Interfaces;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Microsoft;

public class MicrosoftApplicationInteractor : IMicrosoftApplicationInteractor
{
    private readonly IMicrosoftApplicationRepository _microsoftApplicationRepository;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IValidator<AdvancedMicrosoftApplicationFilter> _ApplicationFilterValidator;
    private readonly ICertificateManager _certificateManager;
    /// <summary>
    /// Used only by Search, to find the initiating user's time zone name for converting expiry
    /// dates.
    /// </summary>
    private readonly ITimeZoneRepository _timeZoneRepository;
    private readonly ILogger<MicrosoftApplicationInteractor> _logger;

    public MicrosoftApplicationInteractor(
        IMicrosoftApplicationRepository microsoftApplicationRepository,
        IApplicationParameterInteractor applicationParameterInteractor,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<AdvancedMicrosoftApplicationFilter> applicationFilterValidator,
        ICertificateManager certificateManager,
        ILogger<MicrosoftApplicationInteractor> logger,
        ITimeZoneRepository timeZoneRepository)
    {
        _microsoftApplicationRepository = microsoftApplicationRepository;
        _applicationParameterInteractor = applicationParameterInteractor;
        _claimsAuthorizer = claimsAuthorizer;
        _ApplicationFilterValidator = applicationFilterValidator;
        _certificateManager = certificateManager;
        _logger = logger;
        _timeZoneRepository = timeZoneRepository;
    }

    public async Task<ServiceLayerResponse<string>> GetPublicKey(Guid applicationId, IUserIds initiatingUser)
    {
        // Retrieving the key is gated on the Create_MicrosoftApplication claim.
        if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Create_MicrosoftApplication, initiatingUser))
            return new ServiceLayerResponse<string>()
                .AddInfo<Unauthorized>("User is not authorized to retrieve an Microsoft Application public key.");

        var row = await _microsoftApplicationRepository.GetById(applicationId);

        // Both checks are needed: a row marked Certificate but with no CertificateId is rejected
        // too, so the cast of CertificateId below always has a value.
        if (row.AuthMethod != MicrosoftApplicationAuthMethod.Certificate || row.CertificateId is null)
        {
            _logger.LogWarning("Attempted to retrieve public key for Microsoft Application {@application} which is not a certificate based application.", row);
            return new ServiceLayerResponse<string>()
                .AddInfo<ValidationError>("Public key can only be retrieved for certificate based Microsoft Applications.");
        }

        // The certificate manager's response is returned as-is, so its success or failure passes
        // straight to the caller.
        return await _certificateManager.GetPublicKey((Guid)row.CertificateId, row.CertificatePasswordId);
    }

    public async Task<ServiceLayerResponse> Delete(Guid id, IUserIds initiatingUser)
    {
        try
        {
            // The claim check runs inside the try, so a failure in the authorizer is logged and
            // turned into a handled-exception response.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Delete_MicrosoftApplication, initiatingUser))
                return new ServiceLayerResponse().AddInfo<Unauthorized>(
                    "User is not authorized to delete the Microsoft Application.");

            // Passes the initiating user's Id alongside the record id.
            await _microsoftApplicationRepository.Delete(id, initiatingUser.Id);

            return new ServiceLayerResponse();
        }
        catch (Exception e)
        {
            _logger.Error(e.Message, e);
            return new ServiceLayerResponse().HandleException();
        }
    }

    public async Task<PagedServiceLayerResponse<ViewMicrosoftApplication>> Search(AdvancedMicrosoftApplicationFilter filter, IUserIds initiatingUser)
    {
        var response = new PagedServiceLayerResponse<ViewMicrosoftApplication>();
        try
        {
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.View_MicrosoftApplication, initiatingUser))
            {
                _logger.LogDebug("User {@user} is not authorized to search Microsoft Applications.", initiatingUser);
                return response
                    .AddInfo<Unauthorized>("User is not authorized to search Microsoft Applications.");
            }

            // Validation errors are written into this same response object, which is why its
            // IsSuccess can be checked straight after.
            await ValidateApplicationFilter(filter, response);

            if (!response.IsSuccess)
            {
                _logger.LogDebug("Validation failed for Microsoft Application Filter {@filter}", filter);
                return response;
            }

            var data = await _microsoftApplicationRepository.Search(filter);

            // Looked up once per search and reused for every row in the projection below.
            var usersTimeZoneName = await _timeZoneRepository.GetTimeZoneNameFromUserId(initiatingUser.Id);

            // Rows with no CertificateExpirationUtc get a null CertificateExpirationDate through
            // the null-conditional call; other fields are copied unchanged. Paging information
            // combines the repository's TotalItems with the page settings on the filter.
            return response
                .SetData(data.Items.Select(d => new ViewMicrosoftApplication
                {
                    Id = d.Id,
                    Name = d.Name,
                    ClientId = d.ClientId,
                    AzureInstanceType = d.AzureInstanceType,
                    TenantId = d.TenantId,
                    AuthMethod = d.AuthMethod,
                    CreatedByUser = d.CreatedByUser,
                    CreatedDate = d.CreatedDate,
                    ModifiedByUser = d.ModifiedByUser,
                    ModifiedDate = d.ModifiedDate,
                    CertificateExpirationDate = d.CertificateExpirationUtc?.ConvertFromUtc(usersTimeZoneName)
                }))
                .AddPagingInformation(data.TotalItems, filter);
        }
        catch (Exception e)
        {
            _logger.LogError(e.Message, e);
            return response.HandleException(e);
        }
    }

    /// <summary>
    /// The generic constraint lets the paged response be passed in and receive validation messages
    /// directly, because it derives from ServiceLayerResponse of an IEnumerable of
    /// ViewMicrosoftApplication.
    /// </summary>
    private async Task ValidateApplicationFilter<T>(AdvancedMicrosoftApplicationFilter filter, T response)
        where T : ServiceLayerResponse<IEnumerable<ViewMicrosoftApplication>>
    {
        // Paging defaults are applied before validation, so the validator checks the filled-in
        // page values. The default page size comes from the "PageListSize" application parameter
        // read as an Int32.
        filter.SetDefaultPagingIfNeeded(_applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32("PageListSize"));

        await response.AddValidationAsync(_ApplicationFilterValidator, filter);
    }
}
