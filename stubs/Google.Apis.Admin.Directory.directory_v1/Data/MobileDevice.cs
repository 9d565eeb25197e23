// Plain stand-in for Google.Apis.Admin.Directory.directory_v1 (not served): a mobile device record.
namespace Google.Apis.Admin.Directory.directory_v1.Data;

/// <summary>
/// Holds only some of the real MobileDevice properties; the real class also has Email, Status and
/// others.
/// </summary>
public class MobileDevice
{
    public IList<ApplicationsData> Applications { get; set; }
    public string BasebandVersion { get; set; }
    public string BootloaderVersion { get; set; }
    public string BuildNumber { get; set; }
    public string ETag { get; set; }
    public string HardwareId { get; set; }
    public string Imei { get; set; }
    public string Manufacturer { get; set; }
    public string Meid { get; set; }
    public string Model { get; set; }
    public IList<string> Name { get; set; }
    public string Os { get; set; }
    public long? SecurityPatchLevel { get; set; }
    public string SerialNumber { get; set; }
    public string WifiMacAddress { get; set; }

    public class ApplicationsData
    {
        public string DisplayName { get; set; }
    }
}
