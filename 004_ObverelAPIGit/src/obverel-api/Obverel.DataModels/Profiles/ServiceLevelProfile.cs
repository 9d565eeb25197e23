/*
 * Defines AutoMapper mappings in both directions between the ServiceLevel entity and
 * ReadServiceLevelDTO. IDs and the name field are renamed, and the entity's Inactive flag is
 * turned into a positive IsActive flag and back.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.ServiceLevelModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    internal class ServiceLevelProfile : Profile
    {
        public ServiceLevelProfile()
        {
            #region Model to DTO
            CreateMap<ServiceLevel, ReadServiceLevelDTO>()
               .ForMember(dto => dto.ServiceLevelID, entity => entity.MapFrom(x => x.SLID))
               .ForMember(dto => dto.ServiceLevel, entity => entity.MapFrom(x => x.ServiceLevel_))
               .ForMember(dto => dto.IsActive, entity => entity.MapFrom(x => (x.Inactive == null || x.Inactive == false)? true :false))
               .ForMember(dto => dto.ID, entity => entity.Ignore())
               .ForMember(dto => dto.ExtensionData, entity => entity.Ignore())
               .ForMember(dto => dto.Metadata, entity => entity.Ignore())
               ;
            #endregion

            #region DTO to Model
            // The audit fields and ObjectState are ignored, so the DTO never overwrites them on an
            // existing entity.
            CreateMap<ReadServiceLevelDTO, ServiceLevel>()
               .ForMember(entity => entity.SLID, dto => dto.MapFrom(x => x.ServiceLevelID))
               .ForMember(entity => entity.ServiceLevel_, dto => dto.MapFrom(x => x.ServiceLevel))
               .ForMember(entity => entity.Inactive, dto => dto.MapFrom(x => x.IsActive == false))
               .ForMember(entity => entity.CreatedBy, dto => dto.Ignore())
               .ForMember(entity => entity.CreatedDate, dto => dto.Ignore())
               .ForMember(entity => entity.ModifiedBy, dto => dto.Ignore())
               .ForMember(entity => entity.ModifiedDate, dto => dto.Ignore())
               .ForMember(entity => entity.ObjectState, dto => dto.Ignore())
               ;
            #endregion
        }
    }
}
