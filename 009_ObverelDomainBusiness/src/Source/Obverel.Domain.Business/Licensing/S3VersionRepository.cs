/*
 * Fetches the latest published version string by downloading latest.txt from a fixed bucket base
 * URL.
 */
using Flurl;
using Flurl.Http;
using Obverel.Domain.Business.Licensing.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Licensing
{
    public class S3VersionRepository : IS3VersionRepository
    {
        private const string _bucketUrl = "https://downloads.example/";

        public async Task<string> GetLatestVersion(CancellationToken cancellationToken)
        {
            // Returns the file's raw text without trimming or parsing, and passes the cancellation
            // token through to the HTTP call.
            return await _bucketUrl
                .AppendPathSegment("latest.txt")
                .GetStringAsync(cancellationToken: cancellationToken);
        }
    }
}
