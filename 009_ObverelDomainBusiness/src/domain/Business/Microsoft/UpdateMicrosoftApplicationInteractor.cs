using System;
using System.Threading.Tasks;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Microsoft.Interfaces;
using Obverel.Domain.Business.SecureStorage;
using Obverel.Domain.Business.SecureStorage.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Microsoft;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Domain.Transactions;
using FluentValidation;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Microsoft;

/// <summary>
/// Updates a Microsoft application row and its stored credentials. Only one auth method's
/// credentials stay on the row: secret or certificate.
/// </summary>
public class UpdateMicrosoftApplicationInteractor : IUpdateMicrosoftApplicationInteractor
{
    private readonly IMicrosoftApplicationRepository _microsoftApplicationRepository;
    private readonly ISecureStorage _secureStorage;
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly IValidator<UpdateMicrosoftApplication> _updateApplicationValidator;
    private readonly ICertificateManager _certificateManager;
    private readonly ILogger<UpdateMicrosoftApplicationInteractor> _logger;
    private readonly ITimeZoneRepository _timeZoneRepository;
    private readonly ITransactionManager _transactionManager;

    public UpdateMicrosoftApplicationInteractor(
        IMicrosoftApplicationRepository microsoftApplicationRepository,
        ISecureStorage secureStorage,
        IClaimsAuthorizer claimsAuthorizer,
        IValidator<UpdateMicrosoftApplication> updateApplicationValidator,
        ICertificateManager certificateManager,
        ILogger<UpdateMicrosoftApplicationInteractor> logger,
        ITimeZoneRepository timeZoneRepository,
        ITransactionManager transactionManager)
    {
        _microsoftApplicationRepository = microsoftApplicationRepository;
        _secureStorage = secureStorage;
        _claimsAuthorizer = claimsAuthorizer;
        _updateApplicationValidator = updateApplicationValidator;
        _certificateManager = certificateManager;
        _logger = logger;
        _timeZoneRepository = timeZoneRepository;
        _transactionManager = transactionManager;
    }

    public async Task<ServiceLayerResponse<ViewMicrosoftApplication>> Update(
        UpdateMicrosoftApplication application,
        IUserIds initiatingUser)
    {
        try
        {
            // Authorization runs before validation, so an unauthorized caller gets no validation
            // feedback about the request.
            if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.MicrosoftApplicationUpdate, initiatingUser))
            {
                return new ServiceLayerResponse<ViewMicrosoftApplication>()
                    .AddInfo<Unauthorized>("User is not authorized to update an Microsoft Application.");
            }

            var validationResult = await new ServiceLayerResponse<ViewMicrosoftApplication>()
                .AddValidationAsync(_updateApplicationValidator, application);

            if (validationResult.HasErrors)
            {
                return validationResult;
            }

            // Complete is called only when the response is a success. Any error response or
            // exception leaves the scope disposed without completion.
            using var scope = _transactionManager.CreateScope();
            var response = await TryUpdate(application, initiatingUser.Id);
            if (response.IsSuccess) scope.Complete();
            return response;
        }
        catch (Exception exception)
        {
            // Any exception becomes a generic Failure response, so callers never see the exception
            // itself.
            _logger.Error(exception.Message, exception);
            return new ServiceLayerResponse<ViewMicrosoftApplication>()
                .AddInfo<Failure>("A problem occurred while trying to update the Microsoft Application.");
        }
    }

    /// <summary>
    /// Attempts to update the <see cref="MicrosoftApplicationRow"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method checks if a <see cref="MicrosoftApplicationRow"/> with the requested id exists and if it does not
    /// then it CANNOT be updated and this method will return without updating it.
    /// </para>
    /// <para>
    /// If the row exists then it will update it with the values in the request and
    /// return the response from <see cref="TrySaveAuth"/>, if an error occurs during this then that
    /// response message is returned, otherwise it will return the row after it has been saved.
    /// </para>
    /// <para>
    /// If <see cref="MicrosoftApplicationRow.AuthMethod" /> is Secret (<see cref="MicrosoftApplicationAuthMethod.Secret" />) then this may delete
    /// certificates if it was changed.
    /// </para>
    /// </remarks>
    /// <returns>
    /// Response: <br/>
    /// - If row doesn't exist <see cref="Failure"/>. <br/>
    /// - When the auth method is secret but <see cref="UpdateMicrosoftApplication.ClientSecret" /> is empty/null, or when the auth method is certificate and
    /// no certificate is provided (Or the certificate needs to be created) <see cref="ValidationError"/>. <br/>
    /// - Any other response similar to <see cref="TrySaveAuth"/>. <br/>
    /// - If successful then the <see cref="ViewMicrosoftApplication"/> of the <see cref="MicrosoftApplicationRow"/> that was updated.
    /// </returns>
    private async Task<ServiceLayerResponse<ViewMicrosoftApplication>> TryUpdate(
        UpdateMicrosoftApplication request,
        string initiatingUserId)
    {
        // A missing row returns Failure before anything is written to secure storage or the
        // certificate manager.
        var existing = await _microsoftApplicationRepository.GetById(request.Id);

        if (existing is null)
        {
            _logger.LogDebug(
                "Attempted to update Microsoft Application {application} but it does not exist.",
                request.Id);
            return new ServiceLayerResponse<ViewMicrosoftApplication>()
                .AddInfo<Failure>("Unable to update provider row as it does not exist.");
        }

        // "Old" values are tracked for cleanup later on
        var oldClientSecretId = existing.ClientSecretId;
        // These must be read before TrySaveAuth, which writes the new ids onto this same row and
        // clears those of the other auth method.
        var oldCertificateId = existing.CertificateId;
        var oldCertificatePasswordId = existing.CertificatePasswordId;

        // Runs before any other field is copied onto the row, so an auth error returns with the
        // row's other fields still unchanged.
        var saveResult = await TrySaveAuth(request, existing);
        if (saveResult.HasErrors)
            return new ServiceLayerResponse<ViewMicrosoftApplication>()
                .AddInfo(saveResult.Information);

        existing.TenantId = request.TenantId;
        existing.AzureInstanceType = request.AzureInstanceType;
        existing.Name = request.Name;
        existing.ClientId = request.ClientId;
        existing.AuthMethod = request.AuthMethod;
        existing.ClientSecretId = saveResult.Data.ClientSecretId;
        existing.CertificateId = saveResult.Data.CertificateId;
        existing.CertificatePasswordId = saveResult.Data.CertificatePasswordId;
        existing.CertificateExpirationUtc = saveResult.Data.CertificateExpirationUtc;

        // The row is updated before old secrets are deleted, so the stored row never points at an
        // entry that has already been removed from secure storage.
        await _microsoftApplicationRepository.Update(existing, initiatingUserId);

        // Re-read so the view reflects the persisted state, including the modified user and date
        // set by the update.
        var saved = await _microsoftApplicationRepository.GetById(request.Id);

        // Only entries belonging to the auth method being abandoned are deleted. Ids kept or
        // updated in place are left alone.
        await RemoveOldSecrets(request, oldClientSecretId, oldCertificateId, oldCertificatePasswordId);

        // Used only to convert the certificate expiration. The conversion is skipped when the row
        // has no expiration.
        var timeZone = await _timeZoneRepository.GetTimeZoneNameFromUserId(initiatingUserId);

        var response = new ServiceLayerResponse<ViewMicrosoftApplication>();

        var view = new ViewMicrosoftApplication()
        {
            Id = saved.Id,
            ClientId = saved.ClientId,
            Name = saved.Name,
            TenantId = saved.TenantId,
            AuthMethod = saved.AuthMethod,
            AzureInstanceType = saved.AzureInstanceType,
            CreatedByUser = saved.CreatedByUser,
            CreatedDate = saved.CreatedDate,
            ModifiedByUser = saved.ModifiedByUser,
            ModifiedDate = saved.ModifiedDate,
            CertificateExpirationDate = saved.CertificateExpirationUtc?.ConvertFromUtc(timeZone)
        };

        return response.SetData(view);
    }

    /// <summary>
    /// Deletes the previous method's stored credentials when the auth method switches. The decision
    /// uses the requested method, so moving between two secrets or between two certificates deletes
    /// nothing here.
    /// </summary>
    private async Task RemoveOldSecrets(
        UpdateMicrosoftApplication request,
        Guid? oldClientSecretId,
        Guid? oldCertificateId,
        Guid? oldCertificatePasswordId)
    {
        if (request.AuthMethod is MicrosoftApplicationAuthMethod.Certificate && oldClientSecretId is not null)
        {
            _logger.LogDebug(
                "Removing client secret {clientSecretId} for Microsoft Application {application} as it is being updated to certificate based auth method.",
                oldClientSecretId,
                request.Id);
            await _secureStorage.DeleteAsync(oldClientSecretId.Value);
        }


        // The certificate and its password are checked separately because a certificate may have
        // no password id.
        if (request.AuthMethod is MicrosoftApplicationAuthMethod.Secret && oldCertificateId is not null)
        {
            _logger.LogDebug(
                "Removing certificate {certificateId} for Microsoft Application {application} as it is being updated to secret based auth method.",
                oldCertificateId,
                request.Id);
            await _secureStorage.DeleteAsync(oldCertificateId.Value);
        }

        if (request.AuthMethod is MicrosoftApplicationAuthMethod.Secret && oldCertificatePasswordId is not null)
        {
            _logger.LogDebug(
                "Removing certificate password {certificatePasswordId} for Microsoft Application {application} as it is being updated to secret based auth method.",
                oldCertificatePasswordId,
                request.Id);
            await _secureStorage.DeleteAsync(oldCertificatePasswordId.Value);
        }
    }

    /// <summary>
    /// Attempts to save the authentication data for the <see cref="MicrosoftApplicationRow"/>.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Saving the authentication data is dependent on <see cref="UpdateMicrosoftApplication.AuthMethod"/>.
    /// </para>
    /// <para>
    /// <see cref="MicrosoftApplicationAuthMethod.Secret"/> will save / update / or reuse the existing client secret by
    /// this method.
    /// </para>
    /// <para>
    /// <see cref="MicrosoftApplicationAuthMethod.Certificate"/> will save / update / or reuse the existing client certificate by
    /// this method.
    /// </para>
    /// </remarks>
    /// <returns>
    /// Response: <br/>
    /// - When the auth method is secret but <see cref="UpdateMicrosoftApplication.ClientSecret" /> is empty/null, or when the auth method is certificate and
    /// no certificate is provided (Or the certificate needs to be created) <see cref="ValidationError"/>. <br/>
    /// - Any other response similar to <see cref="TrySaveSecret"/> or <see cref="TrySaveCertificate"/> <br/>
    /// - If successful then the data is set to the <see cref="MicrosoftApplicationRow"/> that was given and has been updated.
    /// </returns>
    private async Task<ServiceLayerResponse<MicrosoftApplicationRow>> TrySaveAuth(
        UpdateMicrosoftApplication request,
        MicrosoftApplicationRow existing)
    {
        // Each branch clears the other method's ids on the row, so a row never holds both a client
        // secret and a certificate.
        var response = new ServiceLayerResponse<MicrosoftApplicationRow>();

        switch (request.AuthMethod)
        {
            case MicrosoftApplicationAuthMethod.Secret:
                var newClientSecretId = await TrySaveSecret(request, existing);
                if (newClientSecretId.HasErrors)
                    return response
                        .AddInfo(newClientSecretId.Information);
                existing.ClientSecretId = newClientSecretId.Data;
                existing.CertificateId = null;
                existing.CertificatePasswordId = null;
                existing.CertificateExpirationUtc = null;
                return response.SetData(existing);
            case MicrosoftApplicationAuthMethod.Certificate:
                var newCertificateId = await TrySaveCertificate(request, existing);
                if (newCertificateId.HasErrors)
                    return response
                        .AddInfo(newCertificateId.Information);
                existing.CertificateId = newCertificateId.Data.CertificateId;
                existing.CertificatePasswordId = newCertificateId.Data.PasswordId;
                existing.CertificateExpirationUtc = newCertificateId.Data.ExpirationUtc;
                existing.ClientSecretId = null;
                return response.SetData(existing);
            // Reached for an AuthMethod value outside the two handled cases. It returns
            // ValidationError without touching storage.
            default:
                _logger.LogDebug(
                    "Attempted to update Microsoft Application {application} with an invalid auth method.",
                    request.Id);
                return response
                    .AddInfo<ValidationError>("Attempted to update Microsoft Application with an invalid auth method.");
        }
    }

    /// <summary>
    /// Attempts to save a <see cref="MicrosoftApplicationAuthMethod.Secret"/> based on the given row and request.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If the row does not already use secret based auth then <see cref="UpdateMicrosoftApplication.ClientSecret"/> must be provided.
    /// </para>
    /// <para>
    /// When <see cref="UpdateMicrosoftApplication.ClientSecret" /> is provided:
    ///     - Then this method will attempt to create a new secret if the row does not have one.
    ///     - Otherwise it will attempt to update the existing secret.
    /// </para>
    /// <para>
    /// When <see cref="UpdateMicrosoftApplication.ClientSecret" /> is not provided:
    ///     - Then method will attempt to return the existing secret id if it exists.
    /// </para>
    /// </remarks>
    /// <returns>
    /// Response: <br/>
    /// - When secret is null/Empty but the row does not already use secret based auth <see cref="ValidationError"/>. <br/>
    /// - When <see cref="UpdateMicrosoftApplication.ClientSecret" /> is missing but there is no existing secret <see cref="Error"/>. <br/>
    /// - If successful then the <see cref="Guid"/> of either: the changed client secret, new client secret, or existing client secret.
    /// </returns>
    private async Task<ServiceLayerResponse<Guid>> TrySaveSecret(
        UpdateMicrosoftApplication request,
        MicrosoftApplicationRow existing)
    {
        // Switching to secret auth requires a new secret. Whitespace-only counts as missing. A row
        // already on secret auth may omit it and keep its current one.
        if (existing.AuthMethod != MicrosoftApplicationAuthMethod.Secret && string.IsNullOrWhiteSpace(request.ClientSecret))
        {
            _logger.LogDebug(
                "Attempted to update Microsoft Application {application} to secret based auth method but no client secret was provided.",
                request.Id);
            return new ServiceLayerResponse<Guid>()
                .AddInfo<ValidationError>("Attempted to update Microsoft Application to secret based auth method but no secret was provided.");
        }

        if (!string.IsNullOrWhiteSpace(request.ClientSecret))
        {
            // An existing secret is overwritten in place, so the row's ClientSecretId stays the
            // same and RemoveOldSecrets has nothing to delete.
            if (existing.ClientSecretId is not null)
            {
                _logger.LogDebug(
                    "Replacing client secret for Microsoft Application {application}. Secret Id {@secret}",
                    request.Id, existing.ClientSecretId);
                await _secureStorage.UpdateAsync(request.ClientSecret, existing.ClientSecretId.Value);
                return new ServiceLayerResponse<Guid>(existing.ClientSecretId.Value);
            }
            else
            {
                _logger.LogDebug(
                    "Saving client secret for Microsoft Application {application}.",
                    request.Id);
                var response = new ServiceLayerResponse<Guid>();
                var result = await _secureStorage.SaveAsync(request.ClientSecret);
                return response.SetData(result);
            }
        }

        // No new secret was given and the row was already on secret auth, so the stored id is
        // reused unchanged.
        if (existing.ClientSecretId is not null)
        {
            _logger.LogDebug(
                "Updating Microsoft Application {application} with existing client secret.",
                request.Id);
            
            return new ServiceLayerResponse<Guid>()
                .SetData(existing.ClientSecretId.Value);
        }

        // Reached when the row is already on secret auth but has no ClientSecretId and no secret
        // was sent.
        _logger.LogDebug(
            "Attempted to update Microsoft Application {application} but no client secret found or provided.",
            request.Id);
        return new ServiceLayerResponse<Guid>()
            .AddInfo<Error>("Attempted to update Microsoft Application but no client secret found or provided.");
    }

    /// <summary>
    /// Attempts to save a <see cref="MicrosoftApplicationAuthMethod.Certificate"/> based on the given row and request.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If the row does not already use certificate based auth you need to create or import a certificate.
    /// </para>
    /// <para>
    /// When <see cref="UpdateMicrosoftApplication.ShouldCreateCertificate"/> is true:
    ///     - Then this method will create a new certificate.
    /// </para>
    /// <para>
    /// When <see cref="UpdateMicrosoftApplication.Certificate"/> is not empty/null:
    ///     - Then this method will import the certificate together with its password.
    /// </para>
    /// <para>
    /// When <see cref="UpdateMicrosoftApplication.ShouldCreateCertificate" /> is false and there is no certificate to import:
    ///     - Then method will attempt to return the existing certificate if it exists.
    /// </para>
    /// </remarks>
    /// <returns>
    /// Response: <br/>
    /// - When certificate is null/Empty, the row does not already use certificate based auth and <see cref="UpdateMicrosoftApplication.ShouldCreateCertificate" /> is false <see cref="ValidationError"/>. <br/>
    /// - When <see cref="UpdateMicrosoftApplication.ShouldCreateCertificate" /> is false and the <see cref="UpdateMicrosoftApplication.Certificate"/> is missing but there is no existing certificate <see cref="Error"/>. <br/>
    /// - If successful then the <see cref="CertificateSaveResult"/> of either: the new certificate, the imported certificate, or the existing certificate.
    /// </returns>
    private async Task<ServiceLayerResponse<CertificateSaveResult>> TrySaveCertificate(
        UpdateMicrosoftApplication request,
        MicrosoftApplicationRow existing)
    {
        // Switching to certificate auth requires either ShouldCreateCertificate or an uploaded
        // certificate with a size of at least 1.
        if (existing.AuthMethod != MicrosoftApplicationAuthMethod.Certificate && !request.ShouldCreateCertificate)
        {
            if (request.Certificate is null || request.CertificateSize < 1)
            {
                _logger.LogDebug(
                    "Attempted to update Microsoft Application {application} to certificate based auth method but no certificate was provided.",
                    request.Id);
                return new ServiceLayerResponse<CertificateSaveResult>()
                    .AddInfo<ValidationError>("Attempted to update Microsoft Application to certificate based auth method but no certificate was provided.");
            }
        }

        // Creation wins over an uploaded certificate when both are present, so the upload is
        // ignored in that case.
        if (request.ShouldCreateCertificate)
        {
            _logger.LogDebug(
                "Creating new certificate for Microsoft Application {application}.",
                request.Id);
            // The certificate is created using the requested application name, not the row's
            // current name.
            return await _certificateManager.CreateNew(request.Name);
        }

        // A certificate with a size of 0 is treated as absent and falls through to reuse of the
        // existing certificate.
        if (request.Certificate is not null && request.CertificateSize > 0)
        {
            _logger.LogDebug(
                "Importing certificate for Microsoft Application {application}.",
                request.Id);
            return await _certificateManager.Import(request.Certificate, request.CertificateSize, request.CertificatePassword);
        }

        // The existing password id and expiration are carried over unchanged so the row keeps
        // matching the certificate it already uses.
        if (existing.CertificateId is not null)
        {
            _logger.LogDebug(
                "Updating Microsoft Application {application} with existing certificate.",
                request.Id);
            
            return new ServiceLayerResponse<CertificateSaveResult>()
                .SetData(new CertificateSaveResult
                {
                    CertificateId = existing.CertificateId.Value,
                    PasswordId = existing.CertificatePasswordId,
                    ExpirationUtc = existing.CertificateExpirationUtc
                });
        }

        _logger.LogDebug(
            "Attempted to update Microsoft Application {application} but no certificate found or provided.",
            request.Id);
        return new ServiceLayerResponse<CertificateSaveResult>()
            .AddInfo<Error>("Attempted to update Microsoft Application but no certificate found or provided.");
    }
}
