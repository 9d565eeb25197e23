/*
 * Compresses response bodies with gzip or deflate when the request's Accept-Encoding asks for one.
 * After the inner handler returns, SendAsync picks the listed encoding with the highest quality
 * above zero and, if a Compressor is registered under that name, wraps the response content in
 * CompressedHttpContent. The wrapper copies the original headers, adds Content-Encoding and
 * compresses the original body only when the content is serialized. Compressor holds the
 * copy-and-dispose flow, and each subclass supplies just its encoding name and the wrapping
 * stream.
 */
using Obverel.Domain.Common.ExtensionMethods;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Api.Site.Infrastructure.CustomHandlers
{
    public class CompressedHttpContent : HttpContent
    {
        #region Fields

        private readonly HttpContent _httpContent;
        private readonly Compressor _compressor;

        #endregion //Fields

        #region Private Methods

        /// <summary>
        /// Runs once from the constructor, so the headers reflect the wrapped content at wrapping
        /// time; Content-Encoding is added after the copy, so the compressor's name is appended to
        /// any encoding the original already listed.
        /// </summary>
        private void AddHeaders()
        {
            foreach (var header in _httpContent.Headers)
            {
                Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            Headers.ContentEncoding.Add(_compressor.EncodingType);
        }

        #endregion //Private Methods

        #region Constructors

        public CompressedHttpContent(HttpContent httpContent, Compressor compressor)
        {
            _httpContent = httpContent;
            _compressor = compressor;
            AddHeaders();
        }

        #endregion //Constructors

        #region Methods

        /// <summary>
        /// The compressed size is only known after the body has gone through the compressor, so no
        /// length is reported.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = -1;
            return false;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // The wrapper owns the original content and disposes it once the single compression
            // pass ends, whether or not the pass succeeds.
            using (_httpContent)
            {
                var inputStream = await _httpContent.ReadAsStreamAsync();
                await _compressor.Compress(inputStream, stream);
            }
        }

        #endregion //Methods
    }

    public abstract class Compressor
    {
        #region Properties

        public abstract string EncodingType { get; }

        #endregion //Properties

        #region Abstract Methods

        public abstract Stream GenerateCompressionStream(Stream outputStream);

        public abstract Stream GenerateInflationStream(Stream inputStream);

        #endregion //Abstract Methods

        #region Methods

        /// <summary>
        /// The continuation disposes the compression stream before rethrowing any copy failure
        /// through GetResult, so the stream is released on both paths; disposing is also what
        /// writes out the final compressed data.
        /// </summary>
        public virtual Task Compress(Stream inputStream, Stream outputStream)
        {
            var compressionStream = GenerateCompressionStream(outputStream);
            return CopyFromInputStreamToOutputStream(inputStream, compressionStream).ContinueWith(task => { compressionStream.Dispose(); task.GetAwaiter().GetResult(); });
        }

        /// <summary>
        /// Mirrors Compress: the input is read through a decompressing stream, which is disposed
        /// before any copy failure is rethrown.
        /// </summary>
        public virtual Task Inflate(Stream inputStream, Stream outputStream)
        {
            var inflationStream = GenerateInflationStream(inputStream);
            return CopyFromInputStreamToOutputStream(inflationStream, outputStream).ContinueWith(task => { inflationStream.Dispose(); task.GetAwaiter().GetResult(); });
        }

        /// <summary>
        /// Virtual so that a subclass can change how bytes move between the two streams without
        /// changing the disposal order.
        /// </summary>
        protected virtual Task CopyFromInputStreamToOutputStream(Stream inputStream, Stream outputStream)
        { return inputStream.CopyToAsync(outputStream); }

        #endregion //Methods
    }

    public class GZipCompressor : Compressor
    {
        #region Constants

        public const string GZipEncodingType = "gzip";

        #endregion //Constants

        #region Properties

        public override string EncodingType { get { return GZipEncodingType; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// leaveOpen is true, so disposing the GZipStream in Compress leaves the caller's output
        /// stream open.
        /// </summary>
        public override Stream GenerateCompressionStream(Stream outputStream)
        { return new GZipStream(outputStream, CompressionMode.Compress, true); }

        public override Stream GenerateInflationStream(Stream inputStream)
        { return new GZipStream(inputStream, CompressionMode.Decompress, true); }

        #endregion //Methods
    }

    public class DeflateCompressor : Compressor
    {
        #region Constants

        public const string DeflateEncodingType = "deflate";

        #endregion //Constants

        #region Properties

        public override string EncodingType { get { return DeflateEncodingType; } }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// leaveOpen is true here as well, for the same reason as in the gzip compressor.
        /// </summary>
        public override Stream GenerateCompressionStream(Stream outputStream)
        { return new DeflateStream(outputStream, CompressionMode.Compress, true); }

        public override Stream GenerateInflationStream(Stream inputStream)
        { return new DeflateStream(inputStream, CompressionMode.Decompress, true); }

        #endregion //Methods
    }

    public class ResponseCompressionHandler : DelegatingHandler
    {
        #region Fields

        /// <summary>
        /// Keys are lowercase encoding names; SendAsync lowercases the requested encoding before
        /// the lookup.
        /// </summary>
        private static readonly ImmutableDictionary<string, Compressor> _compressors;

        #endregion //Fields

        #region Constructors

        static ResponseCompressionHandler()
        { _compressors = new Dictionary<string, Compressor>() { [DeflateCompressor.DeflateEncodingType] = new DeflateCompressor(), [GZipCompressor.GZipEncodingType] = new GZipCompressor() }.ToImmutableDictionary(); }

        #endregion //Constructors

        #region Methods

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            // Without Accept-Encoding values or without response content, the response passes
            // through unchanged.
            if (!request.Headers.AcceptEncoding.IsNullOrEmpty() && response.Content != null)
            {
                // Missing quality counts as 1.0 and q=0 drops an entry. Example: "gzip;q=0.5,
                // deflate" yields deflate (1.0 over 0.5). Because OrderByDescending is stable,
                // equal qualities keep header order. If the top entry is an unregistered name such
                // as "br", nothing is compressed, even when a lower-ranked gzip is present.
                string encodingType = request.Headers.AcceptEncoding.Select(acceptEncoding => new { Value = acceptEncoding.Value, Quality = acceptEncoding.Quality ?? 1.0d }).Where(acceptEncoding => acceptEncoding.Quality > 0).OrderByDescending(acceptEncoding => acceptEncoding.Quality).Select(acceptEncoding => acceptEncoding.Value).FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(encodingType))
                {
                    // Content-coding names are case-insensitive, so "GZIP" still matches the
                    // "gzip" key.
                    string encodingTypeKey = encodingType.ToLowerInvariant();
                    if (_compressors.TryGetValue(encodingTypeKey, out Compressor compressor) && compressor != null)
                    {
                        response.Content = new CompressedHttpContent(response.Content, compressor);
                    }
                }
            }
            return response;
        }

        #endregion //Methods
    }
}
