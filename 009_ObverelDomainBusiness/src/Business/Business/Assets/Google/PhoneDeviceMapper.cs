/*
 * Maps Google Admin Directory mobile device records onto the local AssetAudit model through an
 * AutoMapper profile. The constructor registers two maps: one from each device to an audit row,
 * and one from each device application to an AssetAudit.Software entry, which AutoMapper uses to
 * fill InstalledPrograms from Applications. Hardware members that have no phone equivalent are
 * ignored explicitly. Identifiers come from several device fields, and two private helpers choose
 * among fallback sources for the motherboard serial and BIOS version.
 */
using AutoMapper;
using Google.Apis.Admin.Directory.directory_v1.Data;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Models.AssetManagement;

namespace Obverel.Domain.Business.Assets.Google;

/// <summary>
/// Mapper from Gmail Mobile Device API object to local AssetAudit object
/// </summary>
public class PhoneDeviceMapper : Profile
{
   /// <summary>
   /// AutoMapper runs this constructor when the profile is added to a configuration, so all maps
   /// exist before any mapping happens.
   /// </summary>
   public PhoneDeviceMapper()
   {
      // SerialNumber feeds both ComputerName and SerialNumber. CurrentUser takes only the first
      // entry of the device's Name list, so an empty list leaves it null. AuditDate is stamped
      // with local DateTime.Now at mapping time, not with any time reported by the device.
      // EnclosureType and Source are fixed strings that mark every row produced here as a Google
      // Workspace mobile device.
      CreateMap<MobileDevice, AssetAudit>()
         .ForMember(dest => dest.ComputerName, config => config.MapFrom(src => src.SerialNumber))
         .ForMember(dest => dest.Owner, config => config.Ignore())
         .ForMember(dest => dest.Organization, config => config.Ignore())
         .ForMember(dest => dest.CurrentUser, config => config.MapFrom(src => src.Name.FirstOrDefault()))
         .ForMember(dest => dest.CurrentUserSid, config => config.Ignore())
         .ForMember(dest => dest.OsVersion, config => config.MapFrom(src => src.Os))
         .ForMember(dest => dest.OsBuild, config => config.MapFrom(src => src.BuildNumber))
         .ForMember(dest => dest.OsServicePack, config => config.MapFrom(src => src.SecurityPatchLevel))
         .ForMember(dest => dest.BrowserName, config => config.Ignore())
         .ForMember(dest => dest.BrowserVersion, config => config.Ignore())
         .ForMember(dest => dest.MailClient, config => config.Ignore())
         .ForMember(dest => dest.MailPath, config => config.Ignore())
         .ForMember(dest => dest.MailVersion, config => config.Ignore())
         .ForMember(dest => dest.Memory, config => config.Ignore())
         .ForMember(dest => dest.ProcessorVendor, config => config.Ignore())
         .ForMember(dest => dest.ProcessorType, config => config.Ignore())
         .ForMember(dest => dest.ProcessorMhz, config => config.Ignore())
         .ForMember(dest => dest.NicCount, config => config.Ignore())
         .ForMember(dest => dest.NicName, config => config.Ignore())
         .ForMember(dest => dest.NicDescription, config => config.Ignore())
         .ForMember(dest => dest.MacAddress, config => config.MapFrom(src => src.WifiMacAddress))
         .ForMember(dest => dest.IpAddress, config => config.Ignore())
         .ForMember(dest => dest.OnHold, config => config.Ignore())
         .ForMember(dest => dest.AssetTag, config => { config.MapFrom(src => src.ETag);
                                                       // The transform strips every double-quote character
                                                       // from the ETag and then applies
                                                       // TruncateIfLengthGreaterThanMaximum with 50. For
                                                       // example, a value of "\"abc\"" becomes abc.
                                                       config.AddTransform(src => src.Replace("\"", "")
                                                                                   .TruncateIfLengthGreaterThanMaximum(50)); })
         .ForMember(dest => dest.Manufacturer, config => config.MapFrom(src => src.Manufacturer))
         .ForMember(dest => dest.Model, config => config.MapFrom(src => src.Model))
         .ForMember(dest => dest.SerialNumber, config => config.MapFrom(src => src.SerialNumber))
         .ForMember(dest => dest.TrakPcVersion, config => config.Ignore())
         .ForMember(dest => dest.ProcessorCount, config => config.Ignore())
         .ForMember(dest => dest.ProcessorMaxMhz, config => config.Ignore())
         .ForMember(dest => dest.BiosVendor, config => config.Ignore())
         .ForMember(dest => dest.BiosVersion,
            config => config.MapFrom(src =>
               ResolveBiosVersion(src)))
         .ForMember(dest => dest.BiosDate, config => config.Ignore())
         .ForMember(dest => dest.MotherboardManufacturer, config => config.Ignore())
         .ForMember(dest => dest.MotherboardName, config => config.Ignore())
         .ForMember(dest => dest.MotherboardVersion, config => config.Ignore())
         .ForMember(dest => dest.MotherboardSerial,
            config => config.MapFrom(src => ResolveMotherboardSerialNumber(src)))
         .ForMember(dest => dest.EnclosureVendor, config => config.Ignore())
         .ForMember(dest => dest.EnclosureSerial, config => config.MapFrom(src => src.HardwareId))
         .ForMember(dest => dest.EnclosureTag, config => config.Ignore())
         .ForMember(dest => dest.DisplayName, config => config.Ignore())
         .ForMember(dest => dest.DisplayVendor, config => config.Ignore())
         .ForMember(dest => dest.DisplayDriver, config => config.Ignore())
         .ForMember(dest => dest.DisplayVersion, config => config.Ignore())
         .ForMember(dest => dest.AppliedToInvItemId, config => config.Ignore())
         .ForMember(dest => dest.ComputerDescription, config => config.Ignore())
         .ForMember(dest => dest.EnclosureType, config => config.MapFrom(src => "Mobile Device"))
         .ForMember(dest => dest.Source, config => config.MapFrom(src => "Google Workspace"))
         .ForMember(dest => dest.AuditDate, config => config.MapFrom(src => DateTime.Now))
         .ForMember(dest => dest.Updated, config => config.Ignore())
         .ForMember(dest => dest.Archived, config => config.Ignore())
         .ForMember(dest => dest.Drives, config => config.Ignore())
         .ForMember(dest => dest.Nics, config => config.Ignore())
         .ForMember(dest => dest.Printers, config => config.Ignore())
         .ForMember(dest => dest.Processes, config => config.Ignore())
         .ForMember(dest => dest.Startup, config => config.Ignore())
         .ForMember(dest => dest.InstalledPrograms,
            config => config.MapFrom(src => src.Applications));

      // RegistryName is the only Software member mapped explicitly here. Software members that are
      // not listed are filled by AutoMapper's name matching from ApplicationsData, and the ignored
      // ones have no counterpart on the device. This map must exist for the InstalledPrograms
      // collection mapping above to work.
      CreateMap<MobileDevice.ApplicationsData, AssetAudit.Software>()
         .ForMember(dest => dest.InstallDate, config => config.Ignore())
         .ForMember(dest => dest.Frequency, config => config.Ignore())
         .ForMember(dest => dest.LastUsed, config => config.Ignore())
         .ForMember(dest => dest.RegistryName,
            config => config.MapFrom(src => src.DisplayName))
         .ForMember(dest => dest.Size, config => config.Ignore())
         .ForMember(dest => dest.AuditDate, config => config.Ignore())
         .ForMember(dest => dest.Updated, config => config.Ignore())
         .ForMember(dest => dest.Archived, config => config.Ignore());
   }

   /// <summary>
   /// Picks the first usable identifier in the order IMEI, MEID, HardwareId, and treats
   /// whitespace-only values as missing. For example, Imei "  " with Meid "A1" returns "A1".
   /// HardwareId is returned without any check, so it may be null or blank. Unlike the BIOS
   /// version, this result is not truncated.
   /// </summary>
   private static string ResolveMotherboardSerialNumber(MobileDevice src)
   {
      // IMEI wins whenever it is present, even if MEID is also set.
      if (!string.IsNullOrWhiteSpace(src.Imei))
      {
         //GSM Phone (prioritize)
         return src.Imei;
      }

      // Reached only when IMEI is null, empty or whitespace.
      if (!string.IsNullOrWhiteSpace(src.Meid))
      {
         //Cellular Phone
         return src.Meid;
      }

      //good for iPhone or Android
      return src.HardwareId;
   }

   /// <summary>
   /// Prefers the bootloader version and falls back to the baseband version only when the
   /// bootloader value is null, empty or whitespace.
   /// </summary>
   private static string ResolveBiosVersion(MobileDevice src)
   {
      // The truncation applies to whichever value was chosen. For example, an empty bootloader
      // with baseband "X" gives "X".
      return (string.IsNullOrWhiteSpace(src.BootloaderVersion) ? src.BasebandVersion : src.BootloaderVersion)
         .TruncateIfLengthGreaterThanMaximum(50);
   }
}
