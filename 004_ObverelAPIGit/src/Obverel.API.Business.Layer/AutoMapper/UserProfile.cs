/*
 * Converts between the User data entity and the ReadUserDTO returned to callers, in both
 * directions, through one AutoMapper profile. Members named differently on each side are paired
 * explicitly. Two flags are translated rather than copied: Inactive is inverted into IsActive, and
 * AuthenticationTypeId is reduced to a HasNoAuthentication flag. Members that have no counterpart
 * are marked ignored. Every other member falls to AutoMapper's name matching.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
   /// <summary>
   /// Registers its maps when AutoMapper loads the profile, so the maps exist only after
   /// configuration is built. Renaming a member on either class breaks only its explicit pairing
   /// here, which AutoMapper's configuration validation would report as unmapped.
   /// </summary>
   internal class UserProfile : Profile
    {
        /// <summary>
        /// Both maps are declared in the constructor because AutoMapper reads a profile's maps when
        /// the profile is constructed during configuration.
        /// </summary>
        public UserProfile()
        {
            // Entity to DTO. Some values are derived instead of copied: Inactive false gives
            // IsActive true, and AuthenticationTypeId 1 gives HasNoAuthentication true while any
            // other value gives false. UserPhotoBytes, Metadata, ExtensionData and
            // LastPasswordChange are ignored, so they stay at their defaults unless filled after
            // mapping.
            CreateMap<User, ReadUserDTO>()
            .ForMember(dto => dto.UserNumber, 
            entity => entity.MapFrom(x => x.UserNbr))
            .ForMember(dto => dto.UserTypeID, 
            entity => entity.MapFrom(x => x.UserTypeID))
            .ForMember(dto => dto.EmailAddress, 
            entity => entity.MapFrom(x => x.EMail))
            .ForMember(dto => dto.UserDefined1ID, 
            entity => entity.MapFrom(x => x.UserDef1ID))
            .ForMember(dto => dto.UserDefined1, 
            entity => entity.MapFrom(x => x.UserDef1))
            .ForMember(dto => dto.UserDefined2ID, 
            entity => entity.MapFrom(x => x.UserDef2ID))
            .ForMember(dto => dto.UserDefined2, 
            entity => entity.MapFrom(x => x.UserDef2))
            .ForMember(dto => dto.UserDefined3ID, 
            entity => entity.MapFrom(x => x.UserDef3ID))
            .ForMember(dto => dto.UserDefined3, 
            entity => entity.MapFrom(x => x.UserDef3))
            .ForMember(dto => dto.UserDefinedDate, 
            entity => entity.MapFrom(x => x.UserDefDate))

            .ForMember(dto => dto.IsActive, 
            entity => entity.MapFrom(x => x.Inactive == false))
            .ForMember(dto => dto.ShouldShowDebug, 
            entity => entity.MapFrom(x => x.ShowDebug))
            .ForMember(dto => dto.ZipCode, 
            entity => entity.MapFrom(x => x.Zip))
            .ForMember(dto => dto.HasNoAuthentication, 
            entity => entity.MapFrom(x => x.AuthenticationTypeId == 1))
            .ForMember(dto => dto.ShouldDashboardShowTimer, 
            entity => entity.MapFrom(x => x.DashboardShowTimer))
            .ForMember(dto => dto.DoesTimeZoneUseDaylightSavings, 
            entity => entity.MapFrom(x => x.TimeZoneDlt))
            .ForMember(dto => dto.UserPhoto, 
            entity => entity.MapFrom(x => x.UserPhoto))
            .ForMember(dto => dto.UserPhotoBytes, 
            entity => entity.Ignore())
            .ForMember(dto => dto.Metadata, 
            entity => entity.Ignore())
            .ForMember(dto => dto.ExtensionData, 
            entity => entity.Ignore())
            .ForMember(dto => dto.LastPasswordChange,
            entity => entity.Ignore())
            .ForMember(dto => dto.OrganizationID,
            entity => entity.MapFrom(x => x.PrimaryOrganizationId));

            // DTO to entity. A true or null HasNoAuthentication becomes AuthenticationTypeId 1,
            // and false becomes 2, so only those two values are produced. As a result, an entity
            // with type 3 comes back as 2 after a round trip. IsActive is inverted back into
            // Inactive. Authentication and identity links, department, record type, object state
            // and the Colp columns are ignored, so they keep whatever the destination already
            // held.
            CreateMap<ReadUserDTO, User>()
            .ForMember(entity => entity.UserNbr,
            dto => dto.MapFrom(x => x.UserNumber))
            .ForMember(entity => entity.UserTypeID,
            dto => dto.MapFrom(x => x.UserTypeID))
            .ForMember(entity => entity.EMail,
            dto => dto.MapFrom(x => x.EmailAddress))
            .ForMember(entity => entity.Inactive,
            dto => dto.MapFrom(x => x.IsActive == false))
            .ForMember(entity => entity.Zip,
            dto => dto.MapFrom(x => x.ZipCode))
            .ForMember(entity => entity.ShowDebug,
            dto => dto.MapFrom(x => x.ShouldShowDebug))
            .ForMember(entity => entity.AuthenticationTypeId,
            dto => dto.MapFrom(x => x.HasNoAuthentication ?? true ? 
                1 : 
                2))
            .ForMember(entity => entity.AuthenticationUserId,
            dto => dto.Ignore())
            .ForMember(entity => entity.AuthenticationSource,
            dto => dto.Ignore())
            .ForMember(entity => entity.WindowsIdentifier,
            dto => dto.Ignore())
            .ForMember(entity => entity.DashboardShowTimer,
            dto => dto.MapFrom(x => x.ShouldDashboardShowTimer))
            .ForMember(entity => entity.TimeZoneDlt,
            dto => dto.MapFrom(x => x.DoesTimeZoneUseDaylightSavings))
            .ForMember(entity => entity.UserDef1ID,
            dto => dto.MapFrom(x => x.UserDefined1ID))
            .ForMember(entity => entity.UserDef1,
            dto => dto.MapFrom(x => x.UserDefined1))
            .ForMember(entity => entity.UserDef2ID,
            dto => dto.MapFrom(x => x.UserDefined2ID))
            .ForMember(entity => entity.UserDef2,
            dto => dto.MapFrom(x => x.UserDefined2))
            .ForMember(entity => entity.UserDef3ID,
            dto => dto.MapFrom(x => x.UserDefined3ID))
            .ForMember(entity => entity.UserDef3,
            dto => dto.MapFrom(x => x.UserDefined3))
            .ForMember(entity => entity.UserDefDate,
            dto => dto.MapFrom(x => x.UserDefinedDate))
            .ForMember(entity => entity.UserPhoto,
            dto => dto.MapFrom(x => x.UserPhoto))
            .ForMember(entity => entity.SystemUser,
            dto => dto.Ignore())
            .ForMember(entity => entity.Colp4,
            dto => dto.Ignore())
            .ForMember(entity => entity.Colp5,
            dto => dto.Ignore())
            .ForMember(entity => entity.Colp6,
            dto => dto.Ignore())
            .ForMember(entity => entity.ActiveDirectoryUserSetting,
            dto => dto.Ignore())
            .ForMember(entity => entity.Department,
            dto => dto.Ignore())
            .ForMember(entity => entity.RecordType,
            dto => dto.Ignore())
            .ForMember(entity => entity.ObjectState,
            dto => dto.Ignore())
            .ForMember(entity => entity.PrimaryOrganizationId,
            dto => dto.MapFrom(x => x.OrganizationID));

        }
    }
}
