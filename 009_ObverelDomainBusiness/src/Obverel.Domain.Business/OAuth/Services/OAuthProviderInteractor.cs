/*
 * Manages stored OAuth client configurations and the authorization-code flow that links each one
 * to a refresh token. Client secrets and refresh tokens live in secure storage, and provider rows
 * hold only their Guid keys. Create, Update, Delete and Search check a claim, run a validator
 * where one exists, then go through the provider repository. GetAuthorizationUrlForProvider clears
 * any existing refresh token and passes the row's Id as the OAuth state value.
 * RequestAndSaveTokenFromAuthorizationCode reads that state back to find the row, exchanges the
 * code for tokens and stores the refresh token against it.
 */
using FluentValidation;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.OAuth.Providers.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.OAuth;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.OAuth {
	/// <summary>
	/// Every dependency except the application parameter interactor is null-checked as its field is
	/// initialised.
	/// </summary>
	public class OAuthProviderInteractor(
		IOAuthProviderRepository oAuthProviderRepository,
		IOAuthProviderFactory oAuthProviderFactory,
		IApplicationParameterInteractor applicationParameterInteractor,
		ISecureStorage secureStorage,
		IClaimsAuthorizer claimsAuthorizer,
		IValidator<CreateOAuthProvider> createOAuthProviderValidator,
		IValidator<UpdateOAuthProvider> updateOAuthProviderValidator,
		ILogger<OAuthProviderInteractor> logger) : IOAuthProviderInteractor {
		private const string _redirectUrl = "core/OAuthProvider/RedirectUrl";

		private readonly IOAuthProviderRepository _oAuthProviderRepository = oAuthProviderRepository ?? throw new ArgumentNullException(nameof(oAuthProviderRepository));
		private readonly IOAuthProviderFactory _oAuthProviderFactory = oAuthProviderFactory ?? throw new ArgumentNullException(nameof(oAuthProviderFactory));
		/// <summary>
		/// Not null-checked, so a null here only fails when a URL is first built.
		/// </summary>
		private readonly IApplicationParameterInteractor _applicationParameterInteractor = applicationParameterInteractor;
		private readonly ISecureStorage _secureStorage = secureStorage ?? throw new ArgumentNullException(nameof(secureStorage));
		private readonly IClaimsAuthorizer _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
		private readonly IValidator<CreateOAuthProvider> _createOAuthProviderValidator = createOAuthProviderValidator ?? throw new ArgumentNullException(nameof(createOAuthProviderValidator));
		private readonly IValidator<UpdateOAuthProvider> _updateOAuthProviderValidator = updateOAuthProviderValidator ?? throw new ArgumentNullException(nameof(updateOAuthProviderValidator));
		private readonly ILogger<OAuthProviderInteractor> _logger = logger ?? throw new ArgumentNullException(nameof(logger));

		/// <summary>
		/// Starting a new authorization drops any stored refresh token, so the provider stays
		/// disconnected until the callback saves a fresh one.
		/// </summary>
		public async Task<string> GetAuthorizationUrlForProvider(Guid id) {
			// An empty result makes First throw, and nothing here catches it, so an unknown id
			// surfaces as an exception to the caller.
			OAuthProviderRow provider = (await _oAuthProviderRepository.Get(new OAuthProviderFilter {
				Id = new GuidFilter {
					Type = GuidMatchType.Equals,
					Values = [id]
				}
			}))?.First();

			if (provider.RefreshTokenId != null) {
				Guid currentRefreshToken = provider.RefreshTokenId.Value;
				// The row is updated before the secure record is deleted, so the row never points
				// at a token that no longer exists.
				provider.RefreshTokenId = null;
				await _oAuthProviderRepository.Update(provider);
				await _secureStorage.DeleteAsync(currentRefreshToken);
			}

			string applicationUrl = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString("ApplicationUrl", "http://localhost/");

			UriBuilder endpoint = new(applicationUrl + _redirectUrl);

			// The provider Id is sent as state so the callback can find this row again.
			return await _oAuthProviderFactory
				.GetOAuthProvider(provider.AuthenticationProviderTypeId)
				.GetAuthorizationUrl(provider.ClientId, endpoint.Uri.ToString(), provider.Id.ToString());
		}

		/// <summary>
		/// Returns a URL for the browser to go to: the validation page on success, the failure page
		/// on any exception. Input problems instead return a response with info and no data.
		/// </summary>
		public async Task<ServiceLayerResponse<string>> RequestAndSaveTokenFromAuthorizationCode(string code, string state, string? initiatingUserId) {
			string applicationUrl = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsString("ApplicationUrl", "http://localhost/");

			try {
				if (string.IsNullOrWhiteSpace(code)) {
					return new ServiceLayerResponse<string>()
						.AddInfo<ValidationError>($"`{nameof(code)}` is required but was not provided.");
				}

				if (string.IsNullOrWhiteSpace(state)) {
					return new ServiceLayerResponse<string>()
						.AddInfo<ValidationError>($"`{nameof(state)}` is required but was not provided.");
				}

				// State must parse as a Guid because it carries the provider Id sent in the
				// authorization URL.
				if (!Guid.TryParse(state, out Guid stateGuid)) {
					return new ServiceLayerResponse<string>()
						.AddInfo<ValidationError>($"The `{nameof(state)}` provided is in an invalid format.");
				}

				// Null when no row matches; more than one match throws, which the catch turns into
				// the failure page.
				OAuthProviderRow? provider = await GetMatchingProvider(stateGuid);

				if (provider == null) {
					return new ServiceLayerResponse<string>()
						.AddInfo<NotFound>("Unable to locate the specified provider.");
				}

				UriBuilder endpoint = new(@$"{applicationUrl}{_redirectUrl}");

				IOAuthProvider oAuthProvider = _oAuthProviderFactory.GetOAuthProvider(provider.AuthenticationProviderTypeId);

				// The secret is looked up by the Guid key stored on the row; a failed decryption
				// stops before any call to the authentication source.
				DecryptionResult<string> secret = await _secureStorage.RetrieveAsStringAsync(provider.ClientSecretId);

				if (!secret.WasDecryptionSuccessful) {
					return new ServiceLayerResponse<string>()
						.AddInfo<Failure>("The client secret was unable to be retrieved.");
				}

				TokenResponse tokenResponse = await oAuthProvider.GetAccessTokenFromAuthCode(provider.ClientId, secret.Data, endpoint.Uri.ToString(), code);

				// Without a refresh token nothing is saved and the row keeps whatever token it
				// had.
				if (tokenResponse.RefreshToken == null) {
					return new ServiceLayerResponse<string>()
						.AddInfo<Failure>("No refresh token was returned from the authentication source.");
				}

				// Reuses the row's existing secure slot if there is one, otherwise creates a new
				// one.
				Guid tokenLocation = await SaveRefreshToken(provider.RefreshTokenId, tokenResponse.RefreshToken);

				// The row is pointed at the token only after the secure write succeeded.
				await _oAuthProviderRepository.UpdateRefreshToken(provider.Id, tokenLocation);

				return new ServiceLayerResponse<string>().SetData(@$"{applicationUrl}OauthConnectionValidation.asp?id={state}");
			}
			catch {
				return new ServiceLayerResponse<string>().SetData(@$"{applicationUrl}OauthConnectionValidationFailed.asp?id={state}");
			}
		}

		/// <summary>
		/// Authorization is checked before validation, so unauthorized callers learn nothing about
		/// their input's validity.
		/// </summary>
		public async Task<ServiceLayerResponse<ExistingOAuthProvider>> Create(CreateOAuthProvider provider, IUserIds initiatingUser) {
			ServiceLayerResponse<ExistingOAuthProvider> response = new();
			try {
				if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.AddOAuthProviders, initiatingUser)) {
					return new ServiceLayerResponse<ExistingOAuthProvider>().AddInfo<Unauthorized>("User is not authorized to create an OAuth Provider.");
				}

				// Validation errors are added to the shared response, so a later Failure message
				// is appended to them, not substituted.
				await response.AddValidationAsync(_createOAuthProviderValidator, provider);

				if (response.HasErrors) {
					return response;
				}

				return await TryAddOAuthProvider(provider, initiatingUser.Id, response);
			}
			catch (Exception ex) {
				_logger.Error(ex.Message, ex);
				return response.AddInfo<Failure>("A problem occurred while trying to create the OAuth Provider.");
			}
		}

		public async Task<ServiceLayerResponse<ExistingOAuthProvider>> Update(UpdateOAuthProvider provider, IUserIds initiatingUser) {
			ServiceLayerResponse<ExistingOAuthProvider> response = new();
			try {
				// Updating is gated by the same claim as creating.
				if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.AddOAuthProviders, initiatingUser)) {
					return new ServiceLayerResponse<ExistingOAuthProvider>().AddInfo<Unauthorized>("User is not authorized to update an OAuth Provider.");
				}

				await response.AddValidationAsync(_updateOAuthProviderValidator, provider);

				if (response.HasErrors) {
					return response;
				}

				return await TryUpdateOAuthProvider(provider, initiatingUser.Id, response);
			}
			catch (Exception ex) {
				_logger.Error(ex.Message, ex);
				return response.AddInfo<Failure>("A error occurred while trying to create the OAuth Provider.");
			}
		}

		/// <summary>
		/// Only the claim is checked here; the initiating user's Id is passed on to the repository.
		/// </summary>
		public async Task<ServiceLayerResponse> Delete(Guid Id, IUserIds initiatingUser) {
			try {
				if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.DeleteOAuthProviders, initiatingUser)) {
					return new ServiceLayerResponse().AddInfo<Unauthorized>("User not authorized to delete OAuth Configurations");
				}

				await _oAuthProviderRepository.Delete(Id, initiatingUser.Id);
				return new ServiceLayerResponse();
			}
			catch (Exception ex) {
				_logger.Error(ex.Message, ex);
				// A failure is returned as a response, so callers see no exception.
				return new ServiceLayerResponse().HandleException();
			}
		}

		public async Task<PagedServiceLayerResponse<ExistingOAuthProvider>> Search(OAuthProviderFilter filter, IUserIds initiatingUser) {
			PagedServiceLayerResponse<ExistingOAuthProvider> response = new();
			try {
				if (!await _claimsAuthorizer.Authorize(AuthorizationClaim.ViewOAuthProviders, initiatingUser)) {
					return response.AddInfo<Unauthorized>("User is not authorized to search OAuth Providers.");
				}

				var items = await _oAuthProviderRepository.GetPaged(filter);

				// ClientSecret is not mapped, so search results never carry the secret.
				return response.SetData(items.Items.Select(x => new ExistingOAuthProvider {
					Id = x.Id,
					Name = x.Name,
					ClientId = x.ClientId,
					AuthenticationProviderTypeId = x.AuthenticationProviderTypeId,
					RefreshTokenId = x.RefreshTokenId,
					ModifiedBy = x.ModifiedBy,
					ModifiedDate = x.ModifiedDate
				})).AddPagingInformation(items.TotalItems, filter);
			}
			catch (Exception ex) {
				_logger.Error(ex.Message, ex);
				return response.HandleException(ex);
			}
		}

		/// <summary>
		/// The secret is written to secure storage first, because the row must hold the Guid of
		/// that record.
		/// </summary>
		private async Task<ServiceLayerResponse<ExistingOAuthProvider>> TryAddOAuthProvider(CreateOAuthProvider provider, string initiatingUserId, ServiceLayerResponse<ExistingOAuthProvider> response) {
			// On failure AddSecureDataRecord has already logged and added its own message, so the
			// response ends with two Failure entries.
			Guid? clientSecretId = await AddSecureDataRecord(provider.ClientSecret, response);
			if (!clientSecretId.HasValue) {
				return response.AddInfo<Failure>("Unable to save the Client Secret.");
			}

			OAuthProviderRow providerRow = new() {
				ClientId = provider.ClientId,
				ClientSecretId = clientSecretId.Value,
				Name = provider.Name,
				AuthenticationProviderTypeId = provider.AuthenticationProviderTypeId,
				RefreshTokenId = null,
				ModifiedBy = initiatingUserId,
				ModifiedDate = DateTime.Now,
			};
			try {
				// Id is read from providerRow after Create returns, so the result carries whatever
				// Id Create assigned to the row.
				await _oAuthProviderRepository.Create(providerRow);
				return response.SetData(new ExistingOAuthProvider {
					Id = providerRow.Id,
					ClientId = provider.ClientId,
					ClientSecret = provider.ClientSecret,
					Name = provider.Name,
					AuthenticationProviderTypeId = provider.AuthenticationProviderTypeId,
					ModifiedBy = providerRow.ModifiedBy,
					ModifiedDate = providerRow.ModifiedDate,
				});
			}
			catch (Exception ex) {
				_logger.Error(ex.Message, ex);
				// The repository's exception message is returned to the caller as the Failure
				// text.
				return response.AddInfo<Failure>(ex.Message);
			}
		}

		/// <summary>
		/// A blank ClientSecret keeps the stored secret. Supplying a new secret or changing
		/// ClientId invalidates the refresh token, because that token was issued to the previous
		/// credentials. The token's deletion is deferred until the row no longer references it.
		/// </summary>
		private async Task<ServiceLayerResponse<ExistingOAuthProvider>> TryUpdateOAuthProvider(UpdateOAuthProvider provider, string initiatingUserId, ServiceLayerResponse<ExistingOAuthProvider> response) {
			List<Func<Task>> postProcessingTasks = [];

			// An empty result makes First throw, which Update catches and reports as Failure; the
			// null check covers only a null collection.
			OAuthProviderRow? providerRow = (await _oAuthProviderRepository.Get(new OAuthProviderFilter {
				Id = new GuidFilter {
					Type = GuidMatchType.Equals,
					Values = [provider.Id]
				}
			}))?.First();

			if (providerRow == null) {
				return response.AddInfo<Failure>("Unable to update provider row as it does not exist.");
			}

			if (!string.IsNullOrWhiteSpace(provider.ClientSecret)) {
				// The secret is replaced in place under the same Guid, so ClientSecretId on the
				// row is unchanged.
				await _secureStorage.UpdateAsync(provider.ClientSecret, providerRow.ClientSecretId);
			}

			if (providerRow.RefreshTokenId != null) {
				// Example: a row holding a token, updated with the same ClientId and a blank
				// secret, keeps its token; a different ClientId queues deletion and clears
				// RefreshTokenId.
				if (!string.IsNullOrWhiteSpace(provider.ClientSecret) || providerRow.ClientId != provider.ClientId) {
					// Copied to a local before the field is nulled, so the deferred delete still
					// has the old key.
					Guid currentRefreshTokenId = providerRow.RefreshTokenId.Value;

					postProcessingTasks.Add(() => _secureStorage.DeleteAsync(currentRefreshTokenId));
					providerRow.RefreshTokenId = null;
				}
			}

			providerRow.Name = provider.Name;
			providerRow.ClientId = provider.ClientId;
			providerRow.ModifiedBy = initiatingUserId;
			providerRow.ModifiedDate = DateTime.Now;

			await _oAuthProviderRepository.Update(providerRow);

			// Deletions run only after the row update succeeded; if the update throws, the token
			// record is left untouched.
			foreach (Func<Task> task in postProcessingTasks) {
				await task();
			}

			return response.SetData(new ExistingOAuthProvider {
				Id = providerRow.Id,
				ClientId = provider.ClientId,
				ClientSecret = provider.ClientSecret,
				RefreshTokenId = providerRow.RefreshTokenId,
				Name = provider.Name,
				AuthenticationProviderTypeId = provider.AuthenticationProviderTypeId,
				ModifiedBy = providerRow.ModifiedBy,
				ModifiedDate = providerRow.ModifiedDate,
			});
		}

		/// <summary>
		/// Returns null instead of throwing, after logging and adding a Failure message to the
		/// caller's response.
		/// </summary>
		private async Task<Guid?> AddSecureDataRecord(string? data, ServiceLayerResponse<ExistingOAuthProvider> response) {
			try {
				Guid id = await _secureStorage.SaveAsync(data);
				return id;
			}
			catch (Exception ex) {
				_logger.Error(ex.Message, ex);
				response.AddInfo<Failure>("Error saving secure data.");
			}
			return null;
		}

		private async Task<OAuthProviderRow?> GetMatchingProvider(Guid state) {
			var matchingProvider = await _oAuthProviderRepository.Get(new OAuthProviderFilter {
				Id = new GuidFilter {
					Type = GuidMatchType.Equals,
					Values = [state]
				}
			});

			// The state value is the provider Id, so at most one row should match.
			return matchingProvider?.SingleOrDefault();
		}

		/// <summary>
		/// A first token is saved as a new record with a new Guid; later tokens overwrite the
		/// existing record, and the returned Guid is what the row is then pointed at.
		/// </summary>
		private async Task<Guid> SaveRefreshToken(Guid? refreshTokenId, string refreshToken) {
			if (refreshTokenId == null) {
				return await _secureStorage.SaveAsync(refreshToken);
			}

			return await _secureStorage.ReplaceAsync(refreshToken, refreshTokenId.Value);
		}
	}
}
