/*
 * Holds one machine's audit snapshot. Flat properties cover identity, OS, browser, mail client,
 * processor, network, BIOS, motherboard, enclosure and display details. Nested collections hold
 * drives, network adapters, printers, running processes, startup entries and installed software.
 * Every nested type repeats the AuditDate, Updated and Archived fields on its own rows. Most
 * values are nullable strings, even numeric-looking ones such as Memory, ProcessorMhz, NicCount
 * and ProcessorMaxMhz, so callers must parse them before doing arithmetic. The few non-nullable
 * fields read as false or 0 when never set.
 */
namespace Obverel.Domain.Models.AssetManagement;

public class AssetAudit
{
    public string? ComputerName { get; set; }
    public string? Owner { get; set; }
    public string? Organization { get; set; }
    public string? CurrentUser { get; set; }
    public string? CurrentUserSid { get; set; }
    public string? OsVersion { get; set; }
    public string? OsBuild { get; set; }
    public string? OsServicePack { get; set; }
    public string? BrowserName { get; set; }
    public string? BrowserVersion { get; set; }
    public string? MailClient { get; set; }
    public string? MailPath { get; set; }
    public string? MailVersion { get; set; }
    public string? Memory { get; set; }
    public string? ProcessorVendor { get; set; }
    public string? ProcessorType { get; set; }
    public string? ProcessorMhz { get; set; }
    /// <summary>
    /// Kept as text, so counting or comparing it numerically needs parsing first.
    /// </summary>
    public string? NicCount { get; set; }
    public string? NicName { get; set; }
    public string? NicDescription { get; set; }
    public string? MacAddress { get; set; }
    public string? IpAddress { get; set; }
    /// <summary>
    /// Non-nullable, so an audit that never sets it reads false.
    /// </summary>
    public bool OnHold { get; set; }
    public string? AssetTag { get; set; }
    public string? Manufacturer { get; set; }
    public string? Model { get; set; }
    public string? SerialNumber { get; set; }
    public string? TrakPcVersion { get; set; }
    /// <summary>
    /// Non-nullable int, unlike the text processor fields around it, so an unset count reads 0.
    /// </summary>
    public int ProcessorCount { get; set; }
    public string? ProcessorMaxMhz { get; set; }
    public string? BiosVendor { get; set; }
    public string? BiosVersion { get; set; }
    public DateTime? BiosDate { get; set; }
    public string? MotherboardManufacturer { get; set; }
    public string? MotherboardName { get; set; }
    public string? MotherboardVersion { get; set; }
    public string? MotherboardSerial { get; set; }
    public string? EnclosureVendor { get; set; }
    public string? EnclosureSerial { get; set; }
    public string? EnclosureTag { get; set; }
    public string? DisplayName { get; set; }
    public string? DisplayVendor { get; set; }
    public string? DisplayDriver { get; set; }
    public string? DisplayVersion { get; set; }
    /// <summary>
    /// Null when no value has been assigned.
    /// </summary>
    public int? AppliedToInvItemId { get; set; }
    public string? ComputerDescription { get; set; }
    public string? EnclosureType { get; set; }
    public string? Source { get; set; }
    public DateTime? AuditDate { get; set; }
    public DateTime? Updated { get; set; }
    /// <summary>
    /// Plain int here, while child rows use int?, so an unset parent reads 0 but an unset child
    /// reads null.
    /// </summary>
    public int Archived { get; set; }

    // Related collections
    public IEnumerable<Drive> Drives { get; set; } = [];
    /// <summary>
    /// Each collection starts as an empty collection expression, so enumerating one that was never
    /// assigned yields no items instead of throwing.
    /// </summary>
    public IEnumerable<Nic> Nics { get; set; } = [];
    public IEnumerable<Printer> Printers { get; set; } = [];
    public IEnumerable<Process> Processes { get; set; } = [];
    public IEnumerable<StartupProcess> Startup { get; set; } = [];
    public IEnumerable<Software> InstalledPrograms { get; set; } = [];

    /// <summary>
    /// SizeMb and FreeMb are strings, so free space or usage percentages need parsing before any
    /// calculation.
    /// </summary>
    public class Drive
    {
        public string? Letter { get; set; }
        public string? Type { get; set; }
        public string? VolumeName { get; set; }
        public string? Serial { get; set; }
        public string? FileSystem { get; set; }
        public string? SizeMb { get; set; }
        public string? FreeMb { get; set; }
        public DateTime? AuditDate { get; set; }
        public DateTime? Updated { get; set; }
        public int? Archived { get; set; }
    }

    /// <summary>
    /// Per-adapter row with the same name, description, MAC and IP fields that appear flat on the
    /// parent.
    /// </summary>
    public class Nic
    {
        public string? Name { get; set; }
        public string? Description { get; set; }
        public string? MacAddress { get; set; }
        public string? IpAddress { get; set; }
        public DateTime? AuditDate { get; set; }
        public DateTime? Updated { get; set; }
        public int? Archived { get; set; }
    }

    /// <summary>
    /// Printer row with name, port and location, plus the shared audit date fields.
    /// </summary>
    public class Printer
    {
        public string? Name { get; set; }
        public string? Port { get; set; }
        public string? Location { get; set; }
        public DateTime? AuditDate { get; set; }
        public DateTime? Updated { get; set; }
        public int? Archived { get; set; }
    }

    /// <summary>
    /// Running process row giving the executable and its priority as text.
    /// </summary>
    public class Process
    {
        public string? Exe { get; set; }
        public string? Priority { get; set; }
        public DateTime? AuditDate { get; set; }
        public DateTime? Updated { get; set; }
        public int? Archived { get; set; }
    }

    /// <summary>
    /// Startup entry row with its source, path, manufacturer and description.
    /// </summary>
    public class StartupProcess
    {
        public string? Entry { get; set; }
        public string? Source { get; set; }
        public string? Path { get; set; }
        public string? Manufacturer { get; set; }
        public string? Description { get; set; }
        public DateTime? AuditDate { get; set; }
        public DateTime? Updated { get; set; }
        public int? Archived { get; set; }
    }

    /// <summary>
    /// The only nested type with an install date; Frequency, LastUsed and Size are kept as strings.
    /// </summary>
    public class Software
    {
        public string? RegistryName { get; set; }
        public string? Frequency { get; set; }
        public string? LastUsed { get; set; }
        public string? Size { get; set; }
        public DateTime? AuditDate { get; set; }
        public DateTime? Updated { get; set; }
        public int? Archived { get; set; }
        public DateTime? InstallDate { get; set; }
    }
}
