/*
 * Builds an AutoMapper profile that turns a Google Directory ChromeOsDevice record into an
 * AssetAudit row. The constructor registers one map in which each AssetAudit member is either
 * copied from a device field, set to a fixed value, or ignored so the mapper leaves it alone.
 * Where the device offers several candidate fields, or values that need cleaning, the static
 * resolvers pick the first usable value and pass the result through
 * TruncateIfLengthGreaterThanMaximum. AuditDate is read from the clock each time a device is
 * mapped, not when the profile is built.
 */
namespace Obverel.Domain.Business.Assets.Google;

using System;
using System.Linq;
using AutoMapper;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.AssetManagement;
using global::Google.Apis.Admin.Directory.directory_v1.Data;

/// <summary>
/// AutoMapper discovers and loads this profile like any other Profile subclass, so all the
/// configuration lives in the constructor.
/// </summary>
public class ChromeDeviceMapper : Profile
{
	/// <summary>
	/// Every destination member is named explicitly, either mapped or ignored, so a configuration
	/// validation run has no unmapped AssetAudit members to report.
	/// </summary>
	public ChromeDeviceMapper()
	{
		// AssetAudit Properties (Common)
		_ = CreateMap<ChromeOsDevice, AssetAudit>()
			.ForMember(dest => dest.ComputerName, config => config.MapFrom(src => src.SerialNumber))
			.ForMember(dest => dest.Owner, config => config.Ignore())
			.ForMember(dest => dest.Organization, config => config.MapFrom(src => src.OrgUnitPath))
			.ForMember(dest => dest.CurrentUser, config => config.MapFrom(src => src.AnnotatedUser))
			.ForMember(dest => dest.CurrentUserSid, config => config.Ignore())
			.ForMember(dest => dest.OsVersion, config => config.MapFrom(src => "Chrome OS"))
			.ForMember(dest => dest.OsBuild, config => config.MapFrom(src => src.OsVersion))
			.ForMember(dest => dest.OsServicePack, config => config.MapFrom(src => ""))
			.ForMember(dest => dest.BrowserName, config => config.Ignore())
			.ForMember(dest => dest.BrowserVersion, config => config.Ignore())
			.ForMember(dest => dest.MailClient, config => config.Ignore())
			.ForMember(dest => dest.MailPath, config => config.Ignore())
			.ForMember(dest => dest.MailVersion, config => config.Ignore())
			.ForMember(dest => dest.Memory, config => config.MapFrom(src => src.SystemRamTotal))
			.ForMember(dest => dest.ProcessorVendor, config => config.Ignore())
			.ForMember(dest => dest.ProcessorType, config => config.MapFrom(src => src.CpuInfo == null ? "" : src.CpuInfo.Select(c => c.Model).FirstOrDefault() ?? ""))
			.ForMember(dest => dest.ProcessorMhz, config => config.MapFrom(src => (src.CpuInfo == null ? 0 : src.CpuInfo.Select(c => c.MaxClockSpeedKhz).FirstOrDefault() ?? 0) / 1024))
			.ForMember(dest => dest.ProcessorMaxMhz, config => config.MapFrom(src => (src.CpuInfo == null ? 0 : src.CpuInfo.Select(c => c.MaxClockSpeedKhz).FirstOrDefault() ?? 0) / 1024))
			.ForMember(dest => dest.NicCount, config => config.Ignore())
			.ForMember(dest => dest.NicName, config => config.Ignore())
			.ForMember(dest => dest.NicDescription, config => config.Ignore())
			.ForMember(dest => dest.MacAddress, config => config.MapFrom(src => ResolveMacAddress(src)))
			.ForMember(dest => dest.IpAddress, config => config.Ignore())
			.ForMember(dest => dest.OnHold, config => config.Ignore())
			.ForMember(dest => dest.AssetTag, config => config.MapFrom(src => ResolveServiceTag(src)))
			.ForMember(dest => dest.Manufacturer, config => config.Ignore())
			.ForMember(dest => dest.Model, config => config.MapFrom(src => src.Model))
			.ForMember(dest => dest.SerialNumber, config => config.MapFrom(src => src.SerialNumber))
			.ForMember(dest => dest.TrakPcVersion, config => config.Ignore())
			.ForMember(dest => dest.BiosVendor, config => config.Ignore())
			.ForMember(dest => dest.BiosVersion, config => config.MapFrom(src => ResolveBiosVersion(src)))
			.ForMember(dest => dest.BiosDate, config => config.Ignore())
			.ForMember(dest => dest.MotherboardManufacturer, config => config.Ignore())
			.ForMember(dest => dest.MotherboardName, config => config.Ignore())
			.ForMember(dest => dest.MotherboardVersion, config => config.MapFrom(src => src.PlatformVersion))
			.ForMember(dest => dest.MotherboardSerial, config => config.MapFrom(src => ResolveMotherboardSerial(src)))
			.ForMember(dest => dest.EnclosureVendor, config => config.Ignore())
			.ForMember(dest => dest.EnclosureSerial, config => config.Ignore())
			.ForMember(dest => dest.EnclosureTag, config => config.Ignore())
			.ForMember(dest => dest.ProcessorCount, config => config.MapFrom(src => src.CpuInfo.Count))
			.ForMember(dest => dest.DisplayName, config => config.Ignore())
			.ForMember(dest => dest.DisplayVendor, config => config.Ignore())
			.ForMember(dest => dest.DisplayDriver, config => config.Ignore())
			.ForMember(dest => dest.DisplayVersion, config => config.Ignore())
			.ForMember(dest => dest.AppliedToInvItemId, config => config.Ignore())

			// AssetAudit Properties (Google Device-specific)
			.ForMember(dest => dest.ComputerDescription, config => {
				// The device notes become the description. The transform on the next line runs on
				// the mapped string before it is assigned.
				config.MapFrom(src => src.Notes);
				// Applies TruncateIfLengthGreaterThanMaximum with a limit of 200 to the notes
				// text.
				config.AddTransform(s => s.TruncateIfLengthGreaterThanMaximum(200));
			})
			.ForMember(dest => dest.EnclosureType, config => config.MapFrom(src => "Laptop"))
			.ForMember(dest => dest.Source, config => config.MapFrom(src => "Google Workspace"))
			.ForMember(dest => dest.AuditDate, config => config.MapFrom(src => DateTime.Now))
			.ForMember(dest => dest.Updated, config => config.Ignore())
			.ForMember(dest => dest.Archived, config => config.Ignore())
			.ForMember(dest => dest.Drives, config => config.Ignore())
			.ForMember(dest => dest.Nics, config => config.Ignore())
			.ForMember(dest => dest.Printers, config => config.Ignore())
			.ForMember(dest => dest.Processes, config => config.Ignore())
			.ForMember(dest => dest.Startup, config => config.Ignore())
			.ForMember(dest => dest.InstalledPrograms, config => config.Ignore());
	}

	/// <summary>
	/// Uses FirmwareVersion unless it is null, empty or whitespace, in which case it falls back to
	/// PlatformVersion. Either value then passes through TruncateIfLengthGreaterThanMaximum with a
	/// limit of 50.
	/// </summary>
	private static string ResolveBiosVersion(ChromeOsDevice src) => (string.IsNullOrWhiteSpace(src.FirmwareVersion) ? src.PlatformVersion : src.FirmwareVersion).TruncateIfLengthGreaterThanMaximum(50);

	/// <summary>
	/// Supplies MotherboardSerial. A non-blank MEID takes priority over the device id.
	/// </summary>
	private static string ResolveMotherboardSerial(ChromeOsDevice src)
	{
		// The MEID is returned as it stands, with no quote stripping and no length limit.
		if (!string.IsNullOrWhiteSpace(src.Meid))
			return src.Meid;

		// Removes every double-quote character from DeviceId before the 45 limit is applied. For
		// example, "\"ab1\"" becomes "ab1".
		return src.DeviceId.Replace("\"", "").TruncateIfLengthGreaterThanMaximum(45);
	}

	/// <summary>
	/// The asset tag comes from the record's ETag. Double quotes are stripped from it, since HTTP
	/// entity tags are quoted strings, and the result is limited to 50.
	/// </summary>
	private static string ResolveServiceTag(ChromeOsDevice src) => src.ETag.Replace("\"", "").TruncateIfLengthGreaterThanMaximum(50);

	/// <summary>
	/// Checks the fields in a fixed order: MacAddress, then EthernetMacAddress, then
	/// EthernetMacAddress0. It returns the first one that is not null, empty or whitespace.
	/// </summary>
	private static string? ResolveMacAddress(ChromeOsDevice src)
	{
		if (!string.IsNullOrWhiteSpace(src.MacAddress))
			return src.MacAddress;

		if (!string.IsNullOrWhiteSpace(src.EthernetMacAddress))
			return src.EthernetMacAddress;

		if (!string.IsNullOrWhiteSpace(src.EthernetMacAddress0))
			return src.EthernetMacAddress0;

		// DockMacAddress is returned without any check, so it may be null or blank. This is why
		// the method's return type is nullable.
		return src.DockMacAddress;
	}
}
