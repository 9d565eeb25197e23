using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Obverel.API
{
    /// <summary> Class containing the JSON media type formatter that is used by the system in support of POST/PUT calls made with content that have
    ///           no associated payload (i.e. No Content Length header).
    ///           <remarks>
    ///           This class is provided to support handling of requests made with no payload (i.e. It removes the Content Length header if present which
    ///           has no content).
    ///           </remarks>
    /// </summary>
    public class CustomJsonMediaTypeFormatter : JsonMediaTypeFormatter
    {
        #region Public Methods

        /// <summary> Reads from the stream asynchronously. </summary>
        /// <param name="type">            .Net Type of the response content to be written. </param>
        /// <param name="readStream">      The read stream. </param>
        /// <param name="content">         The content. </param>
        /// <param name="formatterLogger"> The formatter logger. </param>
        /// <returns> The from stream asynchronous. </returns>
        public override Task<object> ReadFromStreamAsync(Type type,
                                                         Stream readStream,
                                                         HttpContent content,
                                                         IFormatterLogger formatterLogger)
        {
            if (content.Headers.ContentLength == 0)
            {
                content.Headers.ContentLength = null;
            }

            return base.ReadFromStreamAsync(type,
                                            readStream,
                                            content,
                                            formatterLogger);
        }

        #endregion Public Methods
    }
}
