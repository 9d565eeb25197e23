// Plain stand-in for Google.Apis.Admin.Directory.directory_v1 (not served): a ChromeOS device record.
namespace Google.Apis.Admin.Directory.directory_v1.Data;

/// <summary>
/// Holds only some of the real ChromeOsDevice properties; the real class also has Status, LastSync
/// and others.
/// </summary>
public class ChromeOsDevice
{
    public string AnnotatedUser { get; set; }
    public IList<CpuInfoData> CpuInfo { get; set; }
    public string DeviceId { get; set; }
    public string DockMacAddress { get; set; }
    public string ETag { get; set; }
    public string EthernetMacAddress { get; set; }
    public string EthernetMacAddress0 { get; set; }
    public string FirmwareVersion { get; set; }
    public string MacAddress { get; set; }
    public string Meid { get; set; }
    public string Model { get; set; }
    public string Notes { get; set; }
    public string OrgUnitPath { get; set; }
    public string OsVersion { get; set; }
    public string PlatformVersion { get; set; }
    public string SerialNumber { get; set; }
    public long? SystemRamTotal { get; set; }

    public class CpuInfoData
    {
        public int? MaxClockSpeedKhz { get; set; }
        public string Model { get; set; }
    }
}
