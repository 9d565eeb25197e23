// Plain stand-in for Google.Apis.Admin.Directory.directory_v1 (not served): the mobiledevices resource.
using Google.Apis.Admin.Directory.directory_v1.Data;

namespace Google.Apis.Admin.Directory.directory_v1;

public class MobiledevicesResource
{
    public ListRequest List(string customerId) => new(customerId);

    public class ListRequest
    {
        public ListRequest(string customerId) => CustomerId = customerId;

        public enum OrderByEnum
        {
            DeviceId,
            Email,
            LastSync,
            Model,
            Name,
            Os,
            Status,
            Type
        }

        public string CustomerId { get; }

        public OrderByEnum? OrderBy { get; set; }

        public string Query { get; set; }

        public string PageToken { get; set; }

        /// <summary>
        /// Fails with NotSupportedException here; the real ExecuteAsync sends the list request to
        /// Google.
        /// </summary>
        public Task<MobileDevices> ExecuteAsync() => DirectoryService.Unavailable<MobileDevices>();
    }
}
