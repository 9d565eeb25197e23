// Plain stand-in for Google.Apis.Admin.Directory.directory_v1 (not served): the chromeosdevices resource.
using Google.Apis.Admin.Directory.directory_v1.Data;

namespace Google.Apis.Admin.Directory.directory_v1;

public class ChromeosdevicesResource
{
    public ListRequest List(string customerId) => new(customerId);

    public class ListRequest
    {
        public ListRequest(string customerId) => CustomerId = customerId;

        public enum OrderByEnum
        {
            AnnotatedLocation,
            AnnotatedUser,
            LastSync,
            Notes,
            SerialNumber,
            Status
        }

        public string CustomerId { get; }

        public OrderByEnum? OrderBy { get; set; }

        public string Query { get; set; }

        public string PageToken { get; set; }

        /// <summary>
        /// Fails with NotSupportedException here; the real ExecuteAsync sends the list request to
        /// Google.
        /// </summary>
        public Task<ChromeOsDevices> ExecuteAsync() => DirectoryService.Unavailable<ChromeOsDevices>();
    }
}
