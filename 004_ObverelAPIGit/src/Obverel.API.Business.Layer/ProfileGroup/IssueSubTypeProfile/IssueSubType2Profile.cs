/*
 * Sets up AutoMapper maps in both directions between the IssueSubType2 entity and
 * ReadIssueSubType2DTO. The maps rename the name and advanced-only members and turn the entity's
 * nullable Inactive flag into the DTO's IsActive and back. Other members are left to AutoMapper's
 * same-name matching. ID, ExtensionData and Metadata on the DTO and ObjectState on the entity are
 * ignored, so these maps never write them.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    class IssueSubType2Profile : Profile
    {
        /// <summary>
        /// IsActive is true when Inactive is null or false, and Inactive is set to true only when
        /// IsActive is false. So an entity with Inactive null reads out as IsActive true and maps
        /// back as Inactive false, not null.
        /// </summary>
        public IssueSubType2Profile()
        {
            // IssueSubType2 -> ReadIssueSubType2DTO
            CreateMap<API.Data.Models.Models.IssueSubTypeModels.IssueSubType2, ReadIssueSubType2DTO>()
            .ForMember(dto => dto.IssueSubType2Name, subType => { subType.MapFrom(x => x.IssueSubType2_); })
            .ForMember(dto => dto.IsTrakTipAdvancedOnly, subType => { subType.MapFrom(x => x.TrakTipAdvancedOnly); })
            .ForMember(dto => dto.IsActive, subType => { subType.MapFrom(x => x.Inactive == null || x.Inactive == false); })
            .ForMember(dto => dto.ID, subType => { subType.Ignore(); })
            .ForMember(dto => dto.ExtensionData, subType => { subType.Ignore(); })
            .ForMember(dto => dto.Metadata, subType => { subType.Ignore(); });

            // ReadIssueSubType2DTO -> IssueSubType2
            CreateMap<ReadIssueSubType2DTO, API.Data.Models.Models.IssueSubTypeModels.IssueSubType2>()
            .ForMember(subType => subType.IssueSubType2_, dto => { dto.MapFrom(x => x.IssueSubType2Name); })
            .ForMember(subType => subType.TrakTipAdvancedOnly, dto => { dto.MapFrom(x => x.IsTrakTipAdvancedOnly); })
            .ForMember(subType => subType.Inactive, dto => { dto.MapFrom(x => x.IsActive == false); })
            .ForMember(subType => subType.ObjectState, dto => { dto.Ignore(); });
        }
    }
}
