// Plain stand-in for Google.Apis.Admin.Directory.directory_v1 (not served): one page of mobile devices.
namespace Google.Apis.Admin.Directory.directory_v1.Data;

public class MobileDevices
{
    public IList<MobileDevice> Mobiledevices { get; set; }

    public string NextPageToken { get; set; }
}
