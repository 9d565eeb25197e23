/*
 * Converts issue sub-type records to and from their read DTO with AutoMapper, in both directions.
 * Each direction renames the sub-type name and the TrakTip flag. The owning issue type's ID
 * travels as the DTO's ParentID, and the stored Inactive flag is inverted into IsActive. These
 * maps leave the DTO's ID, ExtensionData and Metadata, and the entity's ObjectState, unset.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    internal class IssueSubTypeProfile : Profile
    {
        /// <summary>
        /// Inactive null or false gives IsActive true, and IsActive true gives Inactive false on
        /// the way back. A null Inactive is therefore written back as false. ParentID and
        /// IssueTypeID map onto each other unchanged.
        /// </summary>
        public IssueSubTypeProfile()
        {
            // Source -> Target
            CreateMap<IssueSubType, ReadIssueSubTypeDTO>()
                .ForMember(dto => dto.IssueSubTypeName, subType => { subType.MapFrom(x => x.IssueSubType_); })
                .ForMember(dto => dto.ParentID, subType => { subType.MapFrom(x => x.IssueTypeID); })
                .ForMember(dto => dto.IsTrakTipAdvancedOnly, subType => subType.MapFrom(x => x.TrakTipAdvancedOnly))
                .ForMember(dto => dto.IsActive, subType => subType.MapFrom(x => x.Inactive == null || x.Inactive == false))
                .ForMember(dto => dto.ID, subType => subType.Ignore())
                .ForMember(dto => dto.ExtensionData, subType => subType.Ignore())
                .ForMember(dto => dto.Metadata, subType => subType.Ignore());

            // Source -> Target
            CreateMap<ReadIssueSubTypeDTO, IssueSubType>()
                .ForMember(subType => subType.IssueSubType_, dto => { dto.MapFrom(x => x.IssueSubTypeName); })
                .ForMember(subType => subType.IssueTypeID, dto => { dto.MapFrom(x => x.ParentID); })
                .ForMember(subType => subType.TrakTipAdvancedOnly, dto => dto.MapFrom(x => x.IsTrakTipAdvancedOnly))
                .ForMember(subType => subType.Inactive, dto => dto.MapFrom(x => x.IsActive == false))
                .ForMember(subType => subType.ObjectState, dto => dto.Ignore());
        }
    }
}
