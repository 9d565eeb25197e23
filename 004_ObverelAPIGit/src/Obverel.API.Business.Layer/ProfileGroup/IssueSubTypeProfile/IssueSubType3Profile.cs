/*
 * Does the same work for IssueSubType3 and ReadIssueSubType3DTO as the IssueSubType2 maps do for
 * their pair. Name and advanced-only members are renamed, and the nullable Inactive flag becomes
 * the DTO's IsActive and back. Unlisted members match by name. The DTO's ID, ExtensionData and
 * Metadata and the entity's ObjectState are ignored and left as they were.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    class IssueSubType3Profile : Profile
    {
        /// <summary>
        /// Both Inactive values false and null give IsActive true, so the IsActive-to-Inactive step
        /// cannot restore a null. For example, IsActive true becomes Inactive false, and IsActive
        /// false becomes Inactive true.
        /// </summary>
        public IssueSubType3Profile()
        {
            // IssueSubType3 -> ReadIssueSubType3DTO
            CreateMap<API.Data.Models.Models.IssueSubTypeModels.IssueSubType3, ReadIssueSubType3DTO>()
            .ForMember(dto => dto.IssueSubType3Name, subType => { subType.MapFrom(x => x.IssueSubType3_); })
            .ForMember(dto => dto.IsTrakTipAdvancedOnly, subType => { subType.MapFrom(x => x.TrakTipAdvancedOnly); })
            .ForMember(dto => dto.IsActive, subType => { subType.MapFrom(x => x.Inactive == null || x.Inactive == false); })
            .ForMember(dto => dto.ID, subType => { subType.Ignore(); })
            .ForMember(dto => dto.ExtensionData, subType => { subType.Ignore(); })
            .ForMember(dto => dto.Metadata, subType => { subType.Ignore(); });

            // ReadIssueSubType3DTO -> IssueSubType3
            CreateMap<ReadIssueSubType3DTO, API.Data.Models.Models.IssueSubTypeModels.IssueSubType3>()
            .ForMember(subType => subType.IssueSubType3_, dto => { dto.MapFrom(x => x.IssueSubType3Name); })
            .ForMember(subType => subType.TrakTipAdvancedOnly, dto => { dto.MapFrom(x => x.IsTrakTipAdvancedOnly); })
            .ForMember(subType => subType.Inactive, dto => { dto.MapFrom(x => x.IsActive == false); })
            .ForMember(subType => subType.ObjectState, dto => { dto.Ignore(); });
        }
    }
}
