/*
 * Registers two-way AutoMapper mappings between the Class entity and ReadClassDTO, renaming Class_
 * to ClassName and turning the Inactive flag into an inverted IsActive in each direction.
 */
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.ClassModels;
using Obverel.API.Data.Models.Models.DepartmentModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
    class ClassProfile :Profile
    {
        public ClassProfile()
        {
            // A missing Inactive value counts as active, so null and false both give IsActive
            // true.
            CreateMap<Class, ReadClassDTO>()
                .ForMember(dto => dto.ClassName, entity => entity.MapFrom(x => x.Class_))
                .ForMember(dto => dto.IsActive, entity => entity.MapFrom(x => x.Inactive == null || x.Inactive == false))
                .ForMember(dto => dto.ID, entity => entity.Ignore())
                .ForMember(dto => dto.ExtensionData, entity => entity.Ignore())
                .ForMember(dto => dto.Metadata, entity => entity.Ignore());

            // Inactive is always written as true or false, so a null read in as active comes back
            // as false. Audit fields and ObjectState are ignored, so mapping onto an existing
            // entity keeps their values.
            CreateMap<ReadClassDTO, Class>()
                .ForMember(entity => entity.Class_, dto => dto.MapFrom(x => x.ClassName))
                .ForMember(entity => entity.CreatedBy, dto => dto.Ignore())
                .ForMember(entity => entity.CreatedDate, dto => dto.Ignore())
                .ForMember(entity => entity.ModifiedBy, dto => dto.Ignore())
                .ForMember(entity => entity.ModifiedDate, dto => dto.Ignore())
                .ForMember(entity => entity.Inactive, dto => dto.MapFrom(x => x.IsActive == false))
                .ForMember(entity => entity.ObjectState, dto => dto.Ignore());
        }
    }
}
