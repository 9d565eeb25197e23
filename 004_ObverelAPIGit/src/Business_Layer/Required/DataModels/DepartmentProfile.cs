/*
 * Registers two-way AutoMapper mappings between Department and ReadDepartmentDTO, inverting
 * Inactive into IsActive and renaming Internal to IsInternal in each direction.
 */
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.DepartmentModels;
using Obverel.API.Data.Models.Models.UserModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    class DepartmentProfile : Profile
    {
        public DepartmentProfile()
        {
            // Only an Inactive value equal to false gives IsActive true. ID, ExtensionData and
            // Metadata get no value from the entity.
            CreateMap<Department, ReadDepartmentDTO>()
                .ForMember(dto => dto.IsActive, entity => entity.MapFrom(x => x.Inactive == false))
                .ForMember(dto => dto.IsInternal, entity => entity.MapFrom(x => x.Internal))
                .ForMember(dto => dto.ID, entity => entity.Ignore())
                .ForMember(dto => dto.ExtensionData, entity => entity.Ignore())
                .ForMember(dto => dto.Metadata, entity => entity.Ignore());

            // IsActive true becomes Inactive false, and false becomes true. Users, the audit
            // fields and ObjectState are ignored, so mapping onto a loaded entity leaves them as
            // they were.
            CreateMap<ReadDepartmentDTO, Department>()
                .ForMember(entity => entity.Inactive, dto => dto.MapFrom(x => x.IsActive == false))
                .ForMember(entity => entity.Internal, dto => dto.MapFrom(x => x.IsInternal))
                .ForMember(entity => entity.Users, dto => dto.Ignore())
                .ForMember(entity => entity.CreatedBy, dto => dto.Ignore())
                .ForMember(entity => entity.CreatedDate, dto => dto.Ignore())
                .ForMember(entity => entity.ModifiedBy, dto => dto.Ignore())
                .ForMember(entity => entity.ModifiedDate, dto => dto.Ignore())
                .ForMember(entity => entity.ObjectState, dto => dto.Ignore());
        }
    }
}
