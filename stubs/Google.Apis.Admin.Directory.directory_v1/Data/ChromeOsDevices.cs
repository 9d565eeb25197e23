// Plain stand-in for Google.Apis.Admin.Directory.directory_v1 (not served): one page of ChromeOS devices.
namespace Google.Apis.Admin.Directory.directory_v1.Data;

public class ChromeOsDevices
{
    public IList<ChromeOsDevice> Chromeosdevices { get; set; }

    public string NextPageToken { get; set; }
}
