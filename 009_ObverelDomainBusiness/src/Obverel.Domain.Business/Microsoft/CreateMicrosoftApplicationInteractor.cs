/*
 * Creates a Microsoft application record on behalf of a user and returns a view of the stored
 * record. Create checks the user's claim, then runs the validator, and only then hands off to
 * TryAddApplication; each stage reports problems as info messages on a response rather than
 * throwing. TryAddApplication fills a repository row and attaches credentials according to the
 * auth method: a certificate that is either generated or imported, or a client secret saved to
 * secure storage. It then persists the row, reads it back by its new id, and converts the
 * certificate expiry into the initiating user's time zone. Exceptions are logged and become
 * Failure info.
 */
#nullable disable
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Microsoft.Interfaces;
using Obverel.Domain.Business.SecureStorage;
using Obverel.Domain.Business.SecureStorage.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Microsoft;
using Obverel.Domain.SecureStorage.Interfaces;
using FluentValidation;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Microsoft;

public class CreateMicrosoftApplicationInteractor : ICreateMicrosoftApplicationInteractor
{
    private readonly IMicrosoftApplicationRepository _microsoftApplicationRepository;
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly ICertificateManager _certificateManager;
    private readonly ISecureStorage _secureStorage;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ITimeZoneRepository _timeZoneRepository;
    private readonly IValidator<CreateMicrosoftApplication> _createMicrosoftApplicationValidator;
    private readonly ILogger<CreateMicrosoftApplicationInteractor> _logger;

    public CreateMicrosoftApplicationInteractor(
        IMicrosoftApplicationRepository microsoftApplicationRepository,
        IApplicationParameterInteractor applicationParameterInteractor,
        ISecureStorage secureStorage,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<CreateMicrosoftApplication> createMicrosoftApplicationValidator,
        ILogger<CreateMicrosoftApplicationInteractor> logger,
        ICertificateManager certificateManager,
        ITimeZoneRepository timeZoneRepository)
    {
        _microsoftApplicationRepository = microsoftApplicationRepository;
        _applicationParameterInteractor = applicationParameterInteractor;
        _secureStorage = secureStorage;
        _claimsAuthorizer = claimsAuthorizer;
        _createMicrosoftApplicationValidator = createMicrosoftApplicationValidator;
        _logger = logger;
        _certificateManager = certificateManager;
        _timeZoneRepository = timeZoneRepository;
    }

    /// <summary>
    /// The outer catch covers authorization and validation and returns a fixed Failure message,
    /// while exceptions from persistence are caught inside TryAddApplication and return the
    /// exception message instead.
    /// </summary>
    public async Task<ServiceLayerResponse<ViewMicrosoftApplication>> Create(CreateMicrosoftApplication application, IUserIds initiatingUser)
    {
        var response = new ServiceLayerResponse<ViewMicrosoftApplication>();
        try
        {
            // Authorization runs before validation, so an unauthorized user gets no feedback about
            // the payload's contents.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.Create_MicrosoftApplication, initiatingUser))
                return new ServiceLayerResponse<ViewMicrosoftApplication>()
                    .AddInfo<Unauthorized>("User is not authorized to create an Microsoft Application.");

            // The validator's findings are appended to this same response, so returning it on
            // errors hands the caller every validation message.
            await response.AddValidationAsync(_createMicrosoftApplicationValidator, application);
            if (response.HasErrors) return response;

            return await TryAddApplication(application, initiatingUser.Id);
        }
        catch (Exception e)
        {
            _logger.Error(e.Message, e);
            return response.AddInfo<Failure>(
                "A problem occurred while trying to create the Microsoft Application.");
        }
    }

    /// <summary>
    /// The initiating user id is used both as the creator passed to the repository and to look up
    /// the time zone for the returned view.
    /// </summary>
    private async Task<ServiceLayerResponse<ViewMicrosoftApplication>> TryAddApplication(CreateMicrosoftApplication application, string initiatingUserId)
    {
        var applicationRow = new MicrosoftApplicationRow
        {
            ClientId = application.ClientId,
            TenantId = application.TenantId,
            Name = application.Name,
            AuthMethod = application.AuthMethod,
            AzureInstanceType = application.AzureInstanceType
        };

        // The two auth method checks are independent; for any other method neither branch runs and
        // the row is stored with no credential references.
        if (application.AuthMethod == MicrosoftApplicationAuthMethod.Certificate)
        {
            var certificateResult = await CreateOrUpdateCert(application);
            // The certificate manager's own messages are copied into a fresh response, so the
            // caller sees why the certificate step failed.
            if (certificateResult.HasErrors) return new ServiceLayerResponse<ViewMicrosoftApplication>()
                .AddInfo(certificateResult.Information);

            // The row keeps only references: the certificate id, the id of its stored password,
            // and the UTC expiry.
            applicationRow.CertificateId = certificateResult.Data.CertificateId;
            applicationRow.CertificatePasswordId = certificateResult.Data.PasswordId;
            applicationRow.CertificateExpirationUtc = certificateResult.Data.ExpirationUtc;
        }

        if (application.AuthMethod == MicrosoftApplicationAuthMethod.Secret)
        {
            // Only the application name is logged here, not the secret.
            _logger.LogDebug("Adding client secret for Microsoft Application {@application}", application.Name);

            var secureDataResult = await AddSecureDataRecord(application.ClientSecret);
            // AddSecureDataRecord already turns exceptions into errors, so checking HasErrors is
            // enough; its detail is replaced by a fixed message.
            if (secureDataResult.HasErrors)
                return new ServiceLayerResponse<ViewMicrosoftApplication>()
                    .AddInfo<Failure>("Unable to save the Client Secret.");

            applicationRow.ClientSecretId = secureDataResult.Data;
        }

        try
        {
            //CreatedRow
            var createdId = await _microsoftApplicationRepository.Create(applicationRow, initiatingUserId);
            // Reading the row back by its new id picks up fields filled at creation, such as
            // CreatedByUser and CreatedDate; the Any match over a one-item list selects just that
            // id.
            var usersCreated = await _microsoftApplicationRepository.Search(new AdvancedMicrosoftApplicationFilter
            {
                Filter = new MicrosoftApplicationFilter
                {
                    Id = new GuidFilter { Type = GuidMatchType.Any, Values = new[] { createdId }.ToList() }
                }
            });
            // First throws if the search finds nothing, and the catch below turns that into a
            // Failure carrying the exception message.
            var newApplication = usersCreated.Items.First();

            // Get the user's time zone
            var usersTimeZoneName = await _timeZoneRepository.GetTimeZoneNameFromUserId(initiatingUserId);


            return new ServiceLayerResponse<ViewMicrosoftApplication>()
                .SetData(new ViewMicrosoftApplication
                {
                    Id = newApplication.Id,
                    ClientId = newApplication.ClientId,
                    Name = newApplication.Name,
                    TenantId = newApplication.TenantId,
                    AzureInstanceType = newApplication.AzureInstanceType,
                    AuthMethod = newApplication.AuthMethod,
                    CertificateExpirationDate = newApplication.CertificateExpirationUtc?.ConvertFromUtc(usersTimeZoneName),
                    CreatedByUser = newApplication.CreatedByUser,
                    CreatedDate = newApplication.CreatedDate,
                    ModifiedByUser = newApplication.ModifiedByUser,
                    ModifiedDate = newApplication.ModifiedDate
                });
        }
        catch (Exception e)
        {
            _logger.Error(e.Message, e);
            return new ServiceLayerResponse<ViewMicrosoftApplication>()
                .AddInfo<Failure>(e.Message);
        }
    }

    /// <summary>
    /// ShouldCreateCertificate picks the path: true generates a new certificate, false imports the
    /// supplied certificate with its size and password.
    /// </summary>
    private async Task<ServiceLayerResponse<CertificateSaveResult>> CreateOrUpdateCert(CreateMicrosoftApplication application)
    {
        //CertGeneration
        if (application.ShouldCreateCertificate)
        {
            _logger.LogDebug("Creating new certificate for Microsoft Application {@application}", application.Name);
            // The key size is read as a string from the application parameter, or its default, and
            // passed unparsed to CreateNew.
            var keySize = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter.MicrosoftDefaultCertificateBitSize);
            return await _certificateManager.CreateNew(keySize);
        }

        _logger.LogDebug("Importing certificate for Microsoft Application {@application}", application.Name);
        return await _certificateManager.Import(application.Certificate,
            application.CertificateSize, application.CertificatePassword);
    }

    /// <summary>
    /// Saves the string to secure storage and returns the Guid of the stored record; any exception
    /// is logged and reported as Failure.
    /// </summary>
    private async Task<ServiceLayerResponse<Guid>> AddSecureDataRecord(string data)
    {
        try
        {
            var response = new ServiceLayerResponse<Guid>();
            var result = await _secureStorage.SaveAsync(data);
            return response.SetData(result);
        }
        catch (Exception e)
        {
            _logger.Error(e.Message, e);
            return new ServiceLayerResponse<Guid>().AddInfo<Failure>("Error saving secure data.");
        }
    }
}
