/*
 * After the inner handler returns a 200 response with object content, this handler adds
 * API-version and query-date metadata entries either to the returned object or to each record of a
 * QueryResultsContainer of such objects. The static constructor scans the assembly that declares
 * IMetadataDataObject and registers two delegates for each implementing type: one for a single
 * object and one for the closed QueryResultsContainer of that type. At response time, the
 * content's exact runtime type selects the delegate. The content is then rebuilt as ObjectContent
 * with a formatter matching the current media type.
 */
using ObveRel.Common;
using Obverel.Domain.Common.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Api.Site.Infrastructure.CustomHandlers
{
    public class ResponseMetadataHandler : DelegatingHandler
    {
        #region Fields

        private static readonly Type _typeForIMetadataDataObject = typeof(ObveRel.Common.Interfaces.IMetadataDataObject);
        private static readonly Type _typeForQueryResultsContainer = typeof(ObveRel.Common.QueryResultsContainer<>);
        private static readonly ImmutableDictionary<Type, Func<Type, object, IEnumerable, object, Type>> _addMetadataToQueryResultsContainerMethods;
        private static readonly IEnumerable _emptyIEnumerable = Enumerable.Empty<object>();

        #endregion //Fields

        #region Constructors

        static ResponseMetadataHandler()
        {
            // GetInterfaces also lists interfaces inherited from base types, so a class that
            // implements the interface only through its base class is registered too.
            List<Type> listOfiMetadataDataObjectTypes = _typeForIMetadataDataObject.Assembly.GetTypes().Where(t => t.GetInterfaces().Any(type => type == _typeForIMetadataDataObject)).ToList();
            if (listOfiMetadataDataObjectTypes.Count > 0)
            {
                // The capacity is doubled because each implementing type adds two entries.
                Dictionary<Type, Func<Type, object, IEnumerable, object, Type>> dictionary = new Dictionary<Type, Func<Type, object, IEnumerable, object, Type>>(listOfiMetadataDataObjectTypes.Count * 2);
                foreach (Type iMetadataDataObjectType in listOfiMetadataDataObjectTypes)
                {
                    dictionary.Add(iMetadataDataObjectType, (responseContentType, metadataDataObject, enumerable, apiVersion) =>
                    {
                        AddMetadata(metadataDataObject as ObveRel.Common.Interfaces.IMetadataDataObject, apiVersion);
                        return responseContentType;
                    });
                    // Keys are exact closed generic types, for example QueryResultsContainer<Foo>;
                    // a subclass of the container is not matched.
                    dictionary.Add(_typeForQueryResultsContainer.MakeGenericType(iMetadataDataObjectType), (responseContentType, metadataDataObject, enumerable, apiVersion) =>
                    {
                        // A null here means the content could not be cast to IEnumerable, and then
                        // no record is touched.
                        if (enumerable != null)
                        {
                            foreach (var record in enumerable)
                            {
                                AddMetadata(record as ObveRel.Common.Interfaces.IMetadataDataObject, apiVersion);
                            }
                        }
                        return responseContentType;
                    });
                }
                _addMetadataToQueryResultsContainerMethods = dictionary.ToImmutableDictionary();
            }
        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// Returns null when the request is null or the action descriptor has no property under the
        /// configured name.
        /// </summary>
        private static Object GetAPIVersionFromActionDescriptorProperty(HttpRequestMessage request)
        {
            Object currentAPIVersionFromActionDescriptorProperty = null;
            if (request != null)
            {
                request.GetActionDescriptor().Properties.TryGetValue(Obverel.Domain.Common.Properties.CommonSettings.Default.APIVersionPropertyNameForActionDescriptor, out currentAPIVersionFromActionDescriptorProperty);
            }
            return currentAPIVersionFromActionDescriptorProperty;
        }

        /// <summary>
        /// Error responses and content that is not ObjectContent are left as they are.
        /// </summary>
        private static bool IsHttpResponseMessageValidForProcessing(HttpResponseMessage httpResponseMessage)
        { return httpResponseMessage != null && httpResponseMessage.StatusCode == HttpStatusCode.OK && httpResponseMessage.Content is ObjectContent; }

        /// <summary>
        /// A record that is not an IMetadataDataObject arrives as null from the cast and is
        /// skipped. Each call appends two more entries, so running it twice on one object
        /// duplicates them.
        /// </summary>
        private static void AddMetadata(ObveRel.Common.Interfaces.IMetadataDataObject dataObject, object apiVersion)
        {
            if (dataObject != null)
            {
                dataObject.Metadata.Add(new CustomKeyValuePairDataElement(Obverel.Domain.Common.Properties.CommonSettings.Default.APIVersionPropertyNameForActionDescriptor, Obverel.Domain.Common.Properties.CommonSettings.Default.CurrentAPIVersionNumberText));
                dataObject.Metadata.Add(new CustomKeyValuePairDataElement("QueryDate", DateTime.UtcNow));
            }
        }

        private void AddMetadataToResponse(HttpRequestMessage request, HttpResponseMessage responseMessage)
        {
            if (IsHttpResponseMessageValidForProcessing(responseMessage) && responseMessage.TryGetContentValue(out Object contentValue))
            {
                Type responseContentObjectType = contentValue.GetType();
                Boolean isResponseContentObjectTypeGeneric = responseContentObjectType.IsGenericType;
                // The lookup uses the exact runtime type, so a type outside the scanned assembly
                // gets no metadata.
                if (_addMetadataToQueryResultsContainerMethods.TryGetValue(responseContentObjectType, out Func<Type, object, IEnumerable, object, Type> addMetadataMethodToExecute))
                {
                    // Example: for QueryResultsContainer<Foo>, the type is generic, so the object
                    // argument is null and the container itself is passed as the enumerable. For a
                    // plain Foo, the object is passed and the enumerable is empty.
                    Type resultsType = addMetadataMethodToExecute(responseContentObjectType, isResponseContentObjectTypeGeneric ? null : contentValue, isResponseContentObjectTypeGeneric ? contentValue as IEnumerable : _emptyIEnumerable, GetAPIVersionFromActionDescriptorProperty(request));
                    if (resultsType != null)
                    {
                        // The metadata was added to the object in place, so the original content
                        // already carries it. The rebuild only changes the declared type to the
                        // runtime type and pins the formatter.
                        string currentMediaType = responseMessage.Content.Headers.ContentType.MediaType;
                        // Built from the media type alone, so charset and other parameters take no
                        // part in the formatter match.
                        MediaTypeHeaderValue currentResponseMediaTypeHeaderValue = new MediaTypeHeaderValue(currentMediaType);
                        MediaTypeFormatter currentResponseMediaTypeFormatter = request.GetConfiguration().Formatters.FirstOrDefault(formatter => formatter.SupportedMediaTypes.Contains(currentResponseMediaTypeHeaderValue));
                        // If no configured formatter supports the media type, the original content
                        // is kept.
                        if (currentResponseMediaTypeFormatter != null)
                        {
                            responseMessage.Content = new ObjectContent(resultsType, contentValue, currentResponseMediaTypeFormatter);
                        }
                    }
                }
            }
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        { HttpResponseMessage response = await base.SendAsync(request, cancellationToken); AddMetadataToResponse(request, response); return response; }

        #endregion //Methods
    }
}
