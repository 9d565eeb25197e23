using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using ObveRel.API.Core;
using Obverel.API.Core.IoC;
using Obverel.API.Data.Models.CacheManagement;
using Obverel.API.Data.Models.Models.Parameters;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Security;
using Obverel.Domain.Common.Properties;
using Obverel.Domain.Common.Utilities;
using Obverel.Resources.Globalization;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using static ObveRel.API.Core.RequestHelpers;
using static Obverel.Domain.Common.Utilities.Utilities;

namespace Obverel.API.Security
{
    /// <summary> API authorization attribute class.
    ///           <remarks> This class is used to help secure the WEB API at the controller and action level. </remarks>
    /// </summary>
    public class APIAuthorizationAttribute : AuthorizationFilterAttribute
    {
        #region Private Fields

        private static readonly ConcurrentDictionary<Guid?, Guid?> _customRequestIDs;
        private static readonly TraceSource _traceSource;
        private static readonly object _locker;
        private static readonly ImmutableHashSet<string> _bypassAuthorizationIPAddresses;
        private static readonly ImmutableHashSet<string> _bypassAuthorizationReferrers;
        private static readonly ILogger _logger;
        static readonly char[] _splitCharacters;
#pragma warning disable IDE1006 // Naming Styles
        static long _countOfCustomRequestIDs;
#pragma warning disable IDE1006 // Naming Styles
        private static readonly ConcurrentDictionary<string, string> _customMessageAuthenticationHeaderValues;

        #endregion Private Fields

        #region Static Constructors

        static APIAuthorizationAttribute()
        {
            _traceSource = new TraceSource(typeof (APIAuthorizationAttribute).FullName);
            _locker = new object();
            _splitCharacters = new char[] { ',' };
            _bypassAuthorizationIPAddresses = ImmutableHashSet.Create(CommonSettings.Default.APIAuthorizationBypassIPAddresses.Split(_splitCharacters, StringSplitOptions.RemoveEmptyEntries));
            _bypassAuthorizationReferrers = ImmutableHashSet.Create(CommonSettings.Default.APIAuthorizationBypassReferrers.ToLowerInvariant().Split(_splitCharacters, StringSplitOptions.RemoveEmptyEntries));
            _logger = LogManager.GetCurrentClassLogger();
            _customRequestIDs = new
                ConcurrentDictionary<Guid?, Guid?>(CommonSettings.Default.APIConcurrentDictionaryConcurrencyLevel,
                                                   CommonSettings.Default.APIRequestIDCollectionInitialSize);
            _customMessageAuthenticationHeaderValues = new
                ConcurrentDictionary
                    <string, string>(CommonSettings.Default.APIConcurrentDictionaryConcurrencyLevel,
                                     CommonSettings.Default.APIRequestSignatureCollectionInitialSize);
        }

        #endregion Static Constructors

        #region Private Methods

        /// <summary>
        ///     Adds the custom  requestID to dictionary.
        /// </summary>
        /// <param name="requestID">  Identifier for the request. .
        /// </param>
        /// <returns>
        ///     True if it succeeds, false if it fails.
        /// </returns>
        private static bool AddCustomRequestIDToDictionary(Guid requestID)
        {
            var success = _customRequestIDs.TryAdd(requestID, default(Guid?));

            if(success)
            {
                Interlocked.Increment(ref _countOfCustomRequestIDs);
            }

            return success;
        }

        /// <summary>
        ///     Gets the HTTP request header.
        /// </summary>
        /// <param name="headers">     The headers. </param>
        /// <param name="headerName">  Name of the header.
        ///                            .
        /// </param>
        /// <returns>
        ///     The HTTP request header.
        /// </returns>
        private static string GetHTTPRequestHeader(HttpHeaders headers, string headerName)
        {
            string headerValue = null;

            if(headers.TryGetValues(headerName, out var httpRequestHeaderValues))
            {
                headerValue = httpRequestHeaderValues.SingleOrDefault();
            }

            return headerValue;
        }

        /// <summary>
        ///     Generates the request text representation.
        /// </summary>
        /// <param name="actionContext">    Context for the action. </param>
        /// <param name="requestIDText">    Identifier for the request text. </param>
        /// <param name="requestTimestampText">   The request timestamp text. </param>
        /// <returns>
        ///     The request text representation.
        /// </returns>
        private async Task<string> GenerateRequestTextRepresentationAsync(HttpActionContext actionContext,
                                                                          string requestIDText = null,
                                                                          string requestTimestampText = null)
        {
            if(requestIDText == null)
            {
                requestIDText =
                    (GetHTTPRequestHeader(actionContext.Request.Headers,
                                          CommonSettings.Default.HTTPRequestHeaderNameForAPIRequestID) ??
                     string.Empty).ToLower(); //  Could be null or whitespace if not present.
            }

            if(requestTimestampText == null)
            {
                requestTimestampText =
                    GetHTTPRequestHeader(actionContext.Request.Headers,
                                         CommonSettings.Default.HTTPRequestHeaderNameForAPITimestampHeader);
            }
                        
            var absoluteUri = actionContext.Request.RequestUri.AbsolutePath.ToLower();

            var urlDecodedAbsolutePath = Uri.UnescapeDataString(absoluteUri);
            var urlDecodedQueryString = Uri.UnescapeDataString(actionContext.Request.RequestUri.Query);
            var requestMethod = actionContext.Request.Method.Method;

            //  request body
            var requestBodyText = string.Compare(requestMethod, HttpMethod.Get.Method, StringComparison.OrdinalIgnoreCase) != 0 ?
                await actionContext.Request.Content.ReadAsStringAsync() : null;

            var messageTextToHash = string.Join("\n",
                                                requestMethod,
                                                requestIDText,
                                                requestTimestampText,
                                                urlDecodedAbsolutePath,
                                                urlDecodedQueryString,
                                                requestBodyText ?? string.Empty);

            WriteTraceSourceInformationEvent("Server messageText:  " + messageTextToHash);

            return messageTextToHash;
        }

        /// <summary>
        ///     Query if the given requestTimestamp text which represents the UTC time  when the request was first generated by the client is
        ///     within the allowed time range given the server time (UTC time at which the request is received).
        /// </summary>
        /// <param name="timestampText">  The timestamp text. </param>
        /// <returns>
        ///     True if the request is still within the valid time range, false if not.
        /// </returns>
        private bool IsRequestTimestampValid(string timestampText)
        {
            var isRequestTimestampValid = false;

            if(DateTime.TryParseExact(timestampText, "O", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal,out var requestTimestamp))
            {
                WriteTraceSourceInformationEvent("The timestamp text representation [" + timestampText + "]  was parsed successfully.");

                var currentServerTime = DateTime.UtcNow;

                //  This is an arbitrary requirement regarding the acceptable replay range preceding and following the current server UTC time  (actually
                //    arbitrary but chosen to provide elasticity in the network and user interface while not leaving a window so large that the break-in
                //    would only need to occur within a short time period after the request was generated.
                if((requestTimestamp > currentServerTime.AddSeconds(CommonSettings.Default.APIRequestReplayBeforeTimeOffsetInSeconds)) &&
                   (requestTimestamp < currentServerTime.AddSeconds(CommonSettings.Default.APIRequestReplayAfterTimeOffsetInSeconds)))
                {
                    isRequestTimestampValid = true;
                    WriteTraceSourceInformationEvent("The timestamp text representation [" + timestampText +
                                                     "]  is between the current server UTC Now value's [" + currentServerTime.ToString("O") +
                                                     "] acceptable replay range.");
                }
                else
                {
                    WriteTraceSourceInformationEvent("The timestamp text representation [" + timestampText +
                                                     "]  is not between the current server UTC Now value's [" + currentServerTime.ToString("O") +
                                                     "] acceptable replay range.");
                }
            }

            WriteTraceSourceInformationEvent("Is Request Timestamp Valid [" + timestampText + "]?:  " + isRequestTimestampValid);

            return isRequestTimestampValid;
        }

        /// <summary>
        ///     Query if the instance of the passed requestID GUID to validate is valid.
        /// </summary>
        /// <param name="requestIDText">  Identifier for the request text. </param>
        /// <returns>
        ///     True if the request is valid, false if not.
        /// </returns>
        private bool IsRequestIDValid(string requestIDText)
        {
            var result = false;

            if(!string.IsNullOrWhiteSpace(requestIDText))
            {
                if(Guid.TryParse(requestIDText, out var requestID))
                {
                    WriteTraceSourceInformationEvent("The request ID text representation [" + requestIDText +
                                                     "]  was successfully parsed as a GUID.");

                    result = AddCustomRequestIDToDictionary(requestID);

                    if(Interlocked.Read(ref _countOfCustomRequestIDs) >
                       CommonSettings.Default.APIRequestIDCollectionMaximumSize)
                    {
                        _customRequestIDs.Clear();

                        Interlocked.Exchange(ref _countOfCustomRequestIDs, 0);
                    }
                }
            }

            WriteTraceSourceInformationEvent("Is RequestID Valid?:  " + result);

            return result;
        }

        /// <summary>
        /// Gets API key.
        /// </summary>
        /// <returns>
        ///     The API key.
        /// </returns>
        private string GetAPIKey()
        {
            var takeFromCacheLogic = new CacheManagementSettings<string>(() => CommonSettings.Default.CacheKeyForObveRelAPIKey,
                                                                          () => null,
                                                                          async () =>
                                                                          {
                                                                              WriteTraceSourceInformationEvent("Retrieving the current API key from the application database.");

                                                                              //  We need to fetch the API Key from the database.
                                                                              var parameterRepository =
                                                                                  UnityConfiguration.GetConfiguredContainer()
                                                                                                    .BuildServiceProvider()
                                                                                                    .GetRequiredService<Data.Models.Infrastructure.Interfaces.IRepositoryAsync<Parameter>>();

                                                                              return parameterRepository != null ? await parameterRepository.FetchParameterValueAsync(CommonSettings.Default.APIKeyParameterName) : null;
                                                                          },
                                                                          () => DateTime.Now.AddSeconds(CommonSettings.Default.APIKeyCacheTimeoutInSeconds));

            lock (_locker)
            {
                return takeFromCacheLogic.RetrieveFromCache();
            }
        }

        /// <summary>
        /// Query if the passed messageToHash hashed with the server and client API keys produce the same
        /// message hash string representation.
        /// </summary>
        /// <param name="messageToHash">               Messageth text hashing. </param>
        /// <param name="hashedMessageToCompare">      The hashed message to compare. </param>
        /// <returns>
        ///     True if request message hash is valid, false if not.
        /// </returns>
        private bool IsRequestMessageHashValid(string messageToHash,
                                               string hashedMessageToCompare)
        {
            var areHashedMessagesEqual = false;

            if(_customMessageAuthenticationHeaderValues.TryAdd(hashedMessageToCompare, null))
            {
                var apiKey = GetAPIKey();
                
                if(!string.IsNullOrEmpty(apiKey))
                {
                    //  Generate the message hash for the request on the server.
                    var serverGeneratedHashText =
#pragma warning disable
                        Hashing.ComputeHMACHash<HMACSHA512>(apiKey,
                                                                        messageToHash,
                                                                        Hashing.HMAC512HashGenerator);
#pragma warning restore

                    WriteTraceSourceInformationEvent("Server API Key retrieved.");
                    WriteTraceSourceInformationEvent("Client messageTextHash  " + hashedMessageToCompare);
                    WriteTraceSourceInformationEvent("Server messageTextHash  " + serverGeneratedHashText);

                    //  Verify that the two message hashes produce the same result thus ensuring the message is trustworthy.

                    //  Ensure that the client and server generated Request Message hash string representations are the same. This approach was 
                    //    selected instead of using a simple regular comparison or a constant timer string comparison due to the reality that the potential
                    //    loss of security via timing attacks in this isolated case, will not make it substantially easier for a potential attacker to write 
                    //    a rogue executable performing an attack over a network due to factors detailed in:

                    //      http://www.codinghorror.com/blog/2006/01/analysis-of-string-comparisons-timing-attacks.html

                    //    This choice was made in the interest of performance/speed and the overall impact on the user experience.
                    if(hashedMessageToCompare != null && (hashedMessageToCompare.Length == serverGeneratedHashText.Length &&
                                                          string.CompareOrdinal(hashedMessageToCompare, serverGeneratedHashText) == 0))
                    {
                        areHashedMessagesEqual = true;
                    }
                }
                else
                {
                    WriteTraceSourceInformationEvent("The API key is null or empty.");
                }
            }

            if(_customMessageAuthenticationHeaderValues.Count >
                          CommonSettings.Default.APIRequestSignatureCollectionMaximumSize)
            {
                _customMessageAuthenticationHeaderValues.Clear();
            }

            return areHashedMessagesEqual;
        }

        /// <summary>
        ///     Writes a trace source information event.
        /// </summary>
        /// <param name="traceMessage">  Message describing the trace. .
        /// </param>
        private void WriteTraceSourceInformationEvent(string traceMessage)
        {
            _traceSource.TraceEvent(TraceEventType.Information,
                                    CommonSettings.Default.GenericTraceSourceEventID,
                                    TraceTextWithThreadIDGenerator(traceMessage ??
                                                                   "No Trace Text Specified!"));

            _authorizationLoggerBuffer?.AppendLine(traceMessage);
        }

        /// <summary> Query if the IP address of the client which generated the passed request context is in set of IP  addresses the server uses to bypass the
        ///           normal WEB API authorization logic because of the trusted nature of the source.
        /// </summary>
        /// <param name="actionContext">   Context for the action. </param>
        /// <returns> True if requester ip address is in bypass set, false if not. </returns>
        private bool IsRequesterIPAddressInBypassSet(HttpActionContext actionContext)
        {
            var retVal = false;

            if(actionContext != null)
            {
                var ipAddress = actionContext.Request.GetRequesterIPAddress();

                retVal = _bypassAuthorizationIPAddresses.Contains(ipAddress);

                WriteTraceSourceInformationEvent("Is Requester IP Address [" + ipAddress +
                                                 "] in Bypass Authorization IP Address Set?:  " + retVal);
            }
            return retVal;
        }

        /// <summary> Query if the HTTP referrer in the passed request in the given action context is in the bypass set. </summary>
        /// <param name="actionContext">   Context for the action. </param>
        /// <returns> True if HTTP referrer in bypass set, false if not. </returns>
        [SuppressMessage("ReSharper",
                         "InvertIf")]
        private bool IsHTTPReferrerInBypassSet(HttpActionContext actionContext)
        {
            var retVal = false;

            if((actionContext != null) && (actionContext.Request.Headers.Referrer != null))
            {
                var absoluteUri = actionContext.Request.Headers.Referrer.GetLeftPart(UriPartial.Path).ToLowerInvariant();

                retVal = _bypassAuthorizationReferrers.Contains(absoluteUri);

                WriteTraceSourceInformationEvent("Is Request Referrer [" + absoluteUri +
                                                 "] in Bypass Authorization Referrer Set?:  " +
                                                 retVal);
            }

            return retVal;
        }

        /// <summary>
        ///     Query if request authorization was bypassed.
        /// </summary>
        /// <param name="actionContext">   Context for the action. </param>
        /// <returns>
        ///     True if request authorization bypassed, false if not.
        /// </returns>
        private bool IsRequestAuthorizationBypassed(HttpActionContext actionContext)
        {
            var result = IsRequesterIPAddressInBypassSet(actionContext) &&
                         IsHTTPReferrerInBypassSet(actionContext);

            WriteTraceSourceInformationEvent("Is Request Authorization Bypassed?:  " + result);

            return result;
        }

        /// <summary>
        ///     Asynchronous query if the current client request is authorized based upon (1) the existence of an acceptable API Request Token/ID
        ///     (2) the existence of an acceptable API Timestamp and an acceptable request  timestamp  and (3)
        ///     the existence of a
        ///     valid hash of the- API request token identifier , request timestamp and request body content.
        /// </summary>
        /// <param name="actionContext">   Context for the action with which to invoke this method. </param>
        /// <returns>
        ///     True if request authorized, false if not.
        /// </returns>
        private async Task<bool> IsRequestAuthorizedAsync(HttpActionContext actionContext)
        {
            var result = false;

            var headers = actionContext.Request.Headers;

            var requestIDText = (GetHTTPRequestHeader(headers, CommonSettings.Default.HTTPRequestHeaderNameForAPIRequestID) ?? string.Empty).ToLower();

            if(IsRequestIDValid(requestIDText))
            {
                var requestTimestampText =
                    GetHTTPRequestHeader(headers, CommonSettings.Default.HTTPRequestHeaderNameForAPITimestampHeader);

                if(IsRequestTimestampValid(requestTimestampText))
                {
                    var authenticationHeaderValue =
                        GetHTTPRequestHeader(headers,
                                             CommonSettings.Default
                                                           .HTTPRequestHeaderNameForAPIAuthorizationHeader);

                    if(!string.IsNullOrWhiteSpace(authenticationHeaderValue))
                    {
                        var messageToHash =
                            await GenerateRequestTextRepresentationAsync(actionContext, requestIDText, requestTimestampText);

                        result = IsRequestMessageHashValid(messageToHash, authenticationHeaderValue);
                    }
                }
            }

            WriteTraceSourceInformationEvent("Is Request Authorized Async?:  " + result);

            return result;
        } 

        private async Task<bool> IsSiteLicenseInCompliance(HttpActionContext actionContext)
        {
            try
            {
                var detailsCollection =
                    await (UnityConfiguration.GetConfiguredContainer()
                                             .BuildServiceProvider()
                                             .GetRequiredService<ILicenseComplianceDetailsInteractor>())
                        .GetComplianceDetails();

                return !detailsCollection.Data.IsOutOfCompliance;
            }
            catch(Exception e)
            {
                _logger.Error(e, "Error checking license compliance");
                return false;
            }
        }

        #endregion Private Methods
        private StringBuilder _authorizationLoggerBuffer;

        #region Public Methods

        /// <summary>
        ///     Asynchronous task which is invoked by the Web API framework to support the authorization of requests.
        /// </summary>
        /// <param name="actionContext">      Context for the action. </param>
        /// <param name="cancellationToken">  The cancellation token. .
        /// </param>
        public override async Task OnAuthorizationAsync(HttpActionContext actionContext,
                                                        CancellationToken cancellationToken)
        {
            HttpResponseMessage errorResponse = null;

            await base.OnAuthorizationAsync(actionContext, cancellationToken);

            if(actionContext?.Request != null && actionContext.Request.Headers != null)
                _authorizationLoggerBuffer = !string.IsNullOrEmpty(GetHTTPRequestHeader(
                    actionContext.Request.Headers,
                    CommonSettings.Default
                        .HTTPRequestHeaderNameForAPIAuthorizationEnableLogging))
                    ? new StringBuilder()
                    : null;

            if(!IsRequestAuthorizationBypassed(actionContext))
            {
                if(!await IsRequestAuthorizedAsync(actionContext))
                {
                    if(actionContext?.Request != null)
                    {
                        errorResponse = actionContext.Request.CreateErrorResponse(HttpStatusCode.Unauthorized,
                                                                                  ApplicationResourceManager
                                                                                      .GetResourceString(ApplicationResourceManager
                                                                                                             .ResourceString
                                                                                                             .UnauthorizedAccessAttemptOccurred,
                                                                                                         ApplicationResourceManager
                                                                                                             .ApplicationResourceDeployment
                                                                                                             .API));
                    }
                }
            }

            if(!await IsSiteLicenseInCompliance(actionContext))
            {
                if(actionContext?.Request != null)
                {
                    errorResponse =
                        actionContext.Request
                                     .CreateErrorResponse(HttpStatusCode.Unauthorized,
                                                          ApplicationResourceManager
                                                              .GetResourceString(ApplicationResourceManager
                                                                                     .ResourceString
                                                                                     .UnauthorizedAccessAttemptOccurred,
                                                                                 ApplicationResourceManager
                                                                                     .ApplicationResourceDeployment
                                                                                     .API));
                }
            }

            if(_logger != null && _authorizationLoggerBuffer != null)
                _logger.Info(_authorizationLoggerBuffer.ToString());

            if(errorResponse != null) actionContext.Response = errorResponse;
        }

        #endregion Public Methods
    }
}
