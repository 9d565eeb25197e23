using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.IssueTypeModels;
using Obverel.DataModels.DTOs;
using System.Linq;
using AutoMapper;
using ObveRel.Common;

namespace Obverel.DataModels
{
    /// <summary>
    /// defines the automapper for issue type.
    /// </summary>
    class IssueTypeProfile : Profile
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <returns>nothing</returns>
        public IssueTypeProfile()
        {
            //define a custom mapping to create the issue type DTO object from the issuetype.
            CreateMap<IssueType, ReadIssueTypeDTO>()
                .ForMember(dto => dto.IssueTypeName, issueType => issueType.MapFrom(x => x.IssueType_))
                .ForMember(dto => dto.IsActive, issueType => issueType.MapFrom(x => x.Inactive == null || x.Inactive == false))
                .ForMember(dto => dto.IsTrakTipAdvancedOnly, issueType => issueType.MapFrom(x => x.TrakTipAdvancedOnly))
                .ForMember(dto => dto.ID, issueType => issueType.Ignore())
                .ForMember(dto => dto.ExtensionData, issueType => issueType.Ignore())
                .ForMember(dto => dto.Metadata, issueType => issueType.Ignore());
            //define a custom mapping to create the issue type object from the issuetype DTO.
            CreateMap<ReadIssueTypeDTO, IssueType>()
                .ForMember(issueType => issueType.IssueType_, dto => dto.MapFrom(x => x.IssueTypeName))
                .ForMember(issueType => issueType.Inactive, dto => dto.MapFrom(x => x.IsActive == false))
                .ForMember(issueType => issueType.TrakTipAdvancedOnly, dto => dto.MapFrom(x => x.IsTrakTipAdvancedOnly))
                .ForMember(issueType => issueType.ObjectState, dto => dto.Ignore());
        }
    }
}
