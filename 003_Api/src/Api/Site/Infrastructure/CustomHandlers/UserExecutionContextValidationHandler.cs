/*
 * Rejects a request with 403 Forbidden unless a stored procedure confirms the current user.
 * SendAsync asks DetermineIfUserContextIsValid, which goes through CacheManagement and supplies
 * IsValidUserExecutionContextAsync as the asynchronous fetcher. That check resolves a user
 * repository from a fresh scope of a service provider built once from the configured container. It
 * runs the procedure with the current user ID and retries thrown failures with randomized
 * exponential backoff. Only when the check is confirmed does the request reach the inner handlers.
 */
using Obverel.API.Core.Authentication;
using Obverel.API.Core.IoC;
using Obverel.API.Data.Models.CacheManagement;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.API.Data.Models.Repository;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Threading;
using Obverel.Resources.Globalization;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
namespace Obverel.Api.Site.Infrastructure.CustomHandlers
{
    public class UserExecutionContextValidationHandler : DelegatingHandler
    {
        /// <summary>
        /// Lazy builds the provider on first use; its default thread-safety mode lets only one
        /// thread run the factory even when requests arrive at the same time.
        /// </summary>
        private static readonly Lazy<ServiceProvider> lazyServiceProvider = new Lazy<ServiceProvider>(() => UnityConfiguration.GetConfiguredContainer().BuildServiceProvider());

        private static async Task<Boolean> IsValidUserExecutionContextAsync(HttpRequestMessage request)
        {
            Boolean isUserValid = false;
            // With no configuration on the request context, nothing is checked and the result
            // stays false, which leads to a 403.
            if (request.GetRequestContext().Configuration != null)
            {
                Int32 retryCounter = 0;
                // The counter advances only when an attempt throws; an attempt that gets results
                // leaves through the break.
                while (retryCounter < CommonSettings.Default.ValidateUserExecutionContextHandlerCacheGeneratorMaxRetryAttempts)
                {
                    try
                    {
                        // A new scope per attempt means the services from a failed attempt are
                        // disposed before the next attempt resolves fresh ones.
                        using (IServiceScope serviceScope = lazyServiceProvider.Value.CreateScope())
                        {
                        IRepositoryAsync<User> userRepository = serviceScope.ServiceProvider.GetRequiredService<IRepositoryAsync<User>>();
                        if (userRepository != null)
                        {
                            using (userRepository)
                            {
                                var executionResultsForValidateUserExecutionContextStoredProcedure = await userRepository.ExecuteStoredProcedureAsync<Int32>(CommonSettings.Default.ValidateUserExecutionContextStoredProcedureName, new Dictionary<String, Object>
                                {
                                    [CommonSettings.Default.ValidateUserExecutionContextStoredProcedureParameterNameForUserID] = UserExecutionContextManager.CurrentUserExecutionContext.UserID
                                }, UnitOfWorkOptions.CreateNonEnlistingUnitOfWorkOptions(), false);
                                if (executionResultsForValidateUserExecutionContextStoredProcedure != null && executionResultsForValidateUserExecutionContextStoredProcedure.Results != null)
                                {
                                    // A single returned value of 1 means valid; an empty result
                                    // gives 0 and so invalid. More than one row makes
                                    // SingleOrDefault throw, which the catch below treats like any
                                    // other failed attempt.
                                    isUserValid = executionResultsForValidateUserExecutionContextStoredProcedure.Results.SingleOrDefault() == 1;
                                    break;
                                }
                            }
                        }
                        }
                    }
                    catch
                    {
                        // Example with a maximum of 3: the first failure sets the counter to 1 and
                        // sleeps, the second sets it to 2 and sleeps, and the third reaches 3 and
                        // rethrows. That is three attempts with two delays, and each delay blocks
                        // the thread.
                        if (++retryCounter < CommonSettings.Default.ValidateUserExecutionContextHandlerCacheGeneratorMaxRetryAttempts)
                        {
                            Thread.Sleep(ThreadingUtilities.CalculateRandomExponentialBackoffDelayInMilliseconds(retryCounter, CommonSettings.Default.ValidateUserExecutionContextHandlerCacheGeneratorDelayInMillisecondsBetweenRetryAttempts));
                        }
                        else
                        {
                            // A bare throw keeps the original exception and its stack trace for
                            // the caller.
                            throw;
                        }
                    }
                }
            }
            return isUserValid;
        }

        /// <summary>
        /// The check runs as the cache's asynchronous fetcher, with a one-minute expiration
        /// generator and a timeout taken from settings; the caller gets a plain Boolean back.
        /// </summary>
        private static Boolean DetermineIfUserContextIsValid(HttpRequestMessage request)
        {
            return CacheManagement.RetrieveFromCache(new CacheManagementSettings<Boolean>(cacheKeyGenerator: () => CommonSettings.Default.CacheKeyForUserExecutionContextValid
                                                                                        , cacheItemFetcher: null
                                                                                        , cacheItemAsyncFetcher: async () => await IsValidUserExecutionContextAsync(request)
                                                                                        , cacheExpirationGenerator: CacheManagement.OneMinuteCacheExiprationGenerator
                                                                                        , cacheExpirationOption: CacheManagement.CacheExpirationOption.Default
                                                                                        , cacheResult: false
                                                                                        , timeoutInMilliseconds: CommonSettings.Default.ValidateUserExecutionContextHandlerCacheGeneratorTimeoutInMilliseconds));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (DetermineIfUserContextIsValid(request))
            {
                return await base.SendAsync(request, cancellationToken);
            }
            else
            {
                // The inner handlers and controller never run; the error message text is looked up
                // from the API's localized resources.
                return request.CreateErrorResponse(HttpStatusCode.Forbidden, ApplicationResourceManager.GetResourceString(ApplicationResourceManager.ResourceString.INVALID_USER_USER_NOT_FOUND_ERROR_MESSAGE_TEXT, ApplicationResourceManager.ApplicationResourceDeployment.API));
            }
        }
    }
}
