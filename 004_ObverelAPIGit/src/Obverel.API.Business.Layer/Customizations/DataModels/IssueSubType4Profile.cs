/*
 * Converts issue sub-type 4 records to and from their read DTO with AutoMapper, in both
 * directions. Names and the TrakTip flag are copied across under renamed members, and the stored
 * Inactive flag is inverted into IsActive and back. These maps leave the DTO's ID, ExtensionData
 * and Metadata, and the entity's ObjectState, unset.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.IssueSubTypeModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    internal class IssueSubType4Profile : Profile
    {
        /// <summary>
        /// A null Inactive reads as active. It becomes IsActive true on the way out and comes back
        /// as Inactive false, so the null does not survive a round trip.
        /// </summary>
        public IssueSubType4Profile()
        {
            // Source -> Target
            CreateMap<IssueSubType4, ReadIssueSubType4DTO>()
                .ForMember(dto => dto.IssueSubType4Name, subType => { subType.MapFrom(x => x.IssueSubType4_); })
                .ForMember(dto => dto.IsTrakTipAdvancedOnly, subType => subType.MapFrom(x => x.TrakTipAdvancedOnly))
                .ForMember(dto => dto.IsActive, subType => subType.MapFrom(x => x.Inactive == null || x.Inactive == false))
                .ForMember(dto => dto.ID, subType => subType.Ignore())
                .ForMember(dto => dto.ExtensionData, subType => subType.Ignore())
                .ForMember(dto => dto.Metadata, subType => subType.Ignore());

            // Source -> Target
            CreateMap<ReadIssueSubType4DTO, IssueSubType4>()
                .ForMember(subType => subType.IssueSubType4_, dto => { dto.MapFrom(x => x.IssueSubType4Name); })
                .ForMember(subType => subType.TrakTipAdvancedOnly, dto => dto.MapFrom(x => x.IsTrakTipAdvancedOnly))
                .ForMember(subType => subType.Inactive, dto => dto.MapFrom(x => x.IsActive == false))
                .ForMember(subType => subType.ObjectState, dto => dto.Ignore());
        }
    }
}
