/*
 * Sets up the AutoMapper conversions between the Organization entity and its read, create and
 * update DTOs, in both directions. Each map is built with CreateMap and then passed through one of
 * two MapCommonProperties overloads. Those overloads pair renamed members, such as OrgUDef1 with
 * UserDefined1 and OrgEmail with Email, that name matching alone would not connect. After that,
 * each call chains its own Ignore rules. Ignored destination members are left as they are, so
 * mapping onto an existing Organization keeps their current values.
 */
using Obverel.DataModels.DTOs;
using ObveRel.Common;
using AutoMapper;
using System.Linq.Expressions;

using Obverel.API.Data.Models.Models.OrganizationModels;



namespace Obverel.DataModels
{
    /// <summary>
    /// An AutoMapper profile whose constructor registers all six maps, so they exist as soon as the
    /// profile is added to a mapper configuration.
    /// </summary>
    internal class OrganizationProfile : Profile
    {
        public OrganizationProfile()
        {
            // Entity to read DTO. ID, ExtensionData and Metadata are ignored, so nothing in this
            // map fills them and they stay at whatever the DTO already holds.
            MapCommonProperties<ReadOrganizationDTO>(CreateMap<Organization, ReadOrganizationDTO>())
                .ForMember(dto => dto.ID, entity => entity.Ignore())
                .ForMember(dto => dto.ExtensionData, entity => entity.Ignore())
                .ForMember(dto => dto.Metadata, entity => entity.Ignore());

            // The CreateMap direction decides which overload runs: this one returns
            // IMappingExpression<ReadOrganizationDTO, Organization>, so the DTO-to-entity overload
            // applies. Although the lambdas are named dto, the ignored SecondaryContactUser and
            // TertiaryContactUser are members of Organization.
            MapCommonProperties<ReadOrganizationDTO>(CreateMap<ReadOrganizationDTO, Organization>())
                .ForMember(dto => dto.SecondaryContactUser, entity => entity.Ignore())
                .ForMember(dto => dto.TertiaryContactUser, entity => entity.Ignore());

            // Entity to create DTO gets only the shared renames, with no extra ignores.
            MapCommonProperties<CreateOrganizationDTO>(CreateMap<Organization, CreateOrganizationDTO>());

            // When a create DTO becomes an entity, the key, audit fields and every user navigation
            // are left untouched. So these values never come from the DTO and must be set
            // elsewhere.
            MapCommonProperties<CreateOrganizationDTO>(CreateMap<CreateOrganizationDTO, Organization>())
                .ForMember(dto => dto.OrganizationID, entity => entity.Ignore())
                .ForMember(dto => dto.CreatedBy, entity => entity.Ignore())
                .ForMember(dto => dto.CreatedDate, entity => entity.Ignore())
                .ForMember(dto => dto.ModifiedDate, entity => entity.Ignore())
                .ForMember(dto => dto.ModifiedBy, entity => entity.Ignore())
                .ForMember(dto => dto.ObveRelUser, entity => entity.Ignore())
                .ForMember(dto => dto.SecondaryContactUser, entity => entity.Ignore())
                .ForMember(dto => dto.TertiaryContactUser, entity => entity.Ignore());


            // Like the read map, the update DTO's ID is not filled from the entity.
            MapCommonProperties<UpdateOrganizationDTO>(CreateMap<Organization, UpdateOrganizationDTO>())
                .ForMember(dto => dto.ID, entity => entity.Ignore());

            // Unlike the create map, this update map does not ignore OrganizationID or
            // ObveRelUser, so it treats them as ordinary destination members. The audit fields and
            // the secondary and tertiary contacts are kept as they are on the target.
            MapCommonProperties<UpdateOrganizationDTO>(CreateMap<UpdateOrganizationDTO, Organization>())
                .ForMember(dto => dto.CreatedBy, entity => entity.Ignore())
                .ForMember(dto => dto.CreatedDate, entity => entity.Ignore())
                .ForMember(dto => dto.ModifiedDate, entity => entity.Ignore())
                .ForMember(dto => dto.ModifiedBy, entity => entity.Ignore())
                .ForMember(dto => dto.SecondaryContactUser, entity => entity.Ignore())
                .ForMember(dto => dto.TertiaryContactUser, entity => entity.Ignore());
        }

        /// <summary>
        /// The generic constraint lets the lambdas reach the shared members, such as UserDefined1
        /// and Email, on any DTO that derives from OrganizationDTOPropertiesBase. The same
        /// expression is returned so callers can keep chaining ForMember.
        /// </summary>
        private static IMappingExpression<Organization, TPropertyBase> MapCommonProperties<TPropertyBase>(IMappingExpression<Organization, TPropertyBase> map)
              where TPropertyBase : OrganizationDTOPropertiesBase
        {
            // Each line renames one entity member into its DTO counterpart. For example,
            // InternalIssues fills IsInternalOnly and OrgUDefDate2 fills UserDefinedDate2.
            return map
                          .ForMember(dto => dto.IsInternalOnly, entity => entity.MapFrom(x => x.InternalIssues))
                          .ForMember(dto => dto.UserDefined1, entity => entity.MapFrom(x => x.OrgUDef1))
                          .ForMember(dto => dto.UserDefined2, entity => entity.MapFrom(x => x.OrgUDef2))
                          .ForMember(dto => dto.UserDefined3, entity => entity.MapFrom(x => x.OrgUDef3))
                          .ForMember(dto => dto.UserDefined4, entity => entity.MapFrom(x => x.OrgUDef4))
                          .ForMember(dto => dto.UserDefined5, entity => entity.MapFrom(x => x.OrgUDef5))
                          .ForMember(dto => dto.UserDefinedID1, entity => entity.MapFrom(x => x.OrgUDefID1))
                          .ForMember(dto => dto.UserDefinedID2, entity => entity.MapFrom(x => x.OrgUDefID2))
                          .ForMember(dto => dto.UserDefinedID3, entity => entity.MapFrom(x => x.OrgUDefID3))
                          .ForMember(dto => dto.UserDefinedID4, entity => entity.MapFrom(x => x.OrgUDefID4))
                          .ForMember(dto => dto.UserDefinedID5, entity => entity.MapFrom(x => x.OrgUDefID5))
                          .ForMember(dto => dto.UserDefinedDate1, entity => entity.MapFrom(x => x.OrgUDefDate1))
                          .ForMember(dto => dto.UserDefinedDate2, entity => entity.MapFrom(x => x.OrgUDefDate2))
                          .ForMember(dto => dto.ContactPerson, entity => entity.MapFrom(x => x.OrgContactPerson))
                          .ForMember(dto => dto.Email, entity => entity.MapFrom(x => x.OrgEmail))
                          .ForMember(dto => dto.TitleLogoLeftLink, entity => entity.MapFrom(x => x.TitleBarLogoLink))
                          .ForMember(dto => dto.TitleLogoRightLink, entity => entity.MapFrom(x => x.LeftMenuLogoLink));
        }

        /// <summary>
        /// This overload mirrors the one above for the DTO-to-entity direction, so a value that
        /// goes out under one name comes back under the entity name it was read from.
        /// </summary>
        private static IMappingExpression<TPropertyBase, Organization> MapCommonProperties<TPropertyBase>(IMappingExpression<TPropertyBase, Organization> map)
              where TPropertyBase : OrganizationDTOPropertiesBase
        {
            // Besides reversing every rename, this overload always ignores TitleBarLogo,
            // LeftMenuLogo and ObjectState. As a result, no DTO-to-entity map writes those three
            // members.
            return map
                          .ForMember(entity => entity.InternalIssues, dto => dto.MapFrom(x => x.IsInternalOnly))
                          .ForMember(entity => entity.OrgUDef1, dto => dto.MapFrom(x => x.UserDefined1))
                          .ForMember(entity => entity.OrgUDef2, dto => dto.MapFrom(x => x.UserDefined2))
                          .ForMember(entity => entity.OrgUDef3, dto => dto.MapFrom(x => x.UserDefined3))
                          .ForMember(entity => entity.OrgUDef4, dto => dto.MapFrom(x => x.UserDefined4))
                          .ForMember(entity => entity.OrgUDef5, dto => dto.MapFrom(x => x.UserDefined5))
                          .ForMember(entity => entity.OrgUDefID1, dto => dto.MapFrom(x => x.UserDefinedID1))
                          .ForMember(entity => entity.OrgUDefID2, dto => dto.MapFrom(x => x.UserDefinedID2))
                          .ForMember(entity => entity.OrgUDefID3, dto => dto.MapFrom(x => x.UserDefinedID3))
                          .ForMember(entity => entity.OrgUDefID4, dto => dto.MapFrom(x => x.UserDefinedID4))
                          .ForMember(entity => entity.OrgUDefID5, dto => dto.MapFrom(x => x.UserDefinedID5))
                          .ForMember(entity => entity.OrgUDefDate1, dto => dto.MapFrom(x => x.UserDefinedDate1))
                          .ForMember(entity => entity.OrgUDefDate2, dto => dto.MapFrom(x => x.UserDefinedDate2))
                          .ForMember(entity => entity.OrgContactPerson, dto => dto.MapFrom(x => x.ContactPerson))
                          .ForMember(entity => entity.OrgEmail, dto => dto.MapFrom(x => x.Email))
                          .ForMember(entity => entity.TitleBarLogoLink, dto => dto.MapFrom(x => x.TitleLogoLeftLink))
                          .ForMember(entity => entity.LeftMenuLogoLink, dto => dto.MapFrom(x => x.TitleLogoRightLink))
                          .ForMember(entity => entity.TitleBarLogo, dto => dto.Ignore())
                          .ForMember(entity => entity.LeftMenuLogo, dto => dto.Ignore())
                          .ForMember(entity => entity.ObjectState, dto => dto.Ignore());
        }
    }
}
