/*
 * Defines two-way AutoMapper mappings between the UserType entity and ReadUserTypeDTO that copy
 * only the ID and name and ignore members that exist on just one side.
 */
using AutoMapper;
using AutoMapper.Configuration;
using ObveRel.Common;
using Obverel.API.Data.Models.Models;

namespace Obverel.DataModels {
    internal class UserTypeProfile : Profile {
        public UserTypeProfile() : base() {
            
            // ID, ExtensionData and Metadata are ignored, so the entity does not fill them and
            // configuration validation does not report them as unmapped.
            CreateMap<UserType,ReadUserTypeDTO>()
                .ForMember(
                    dto => dto.UserTypeID,
                    entity => entity.MapFrom(x=> x.UserTypeID)
                ).ForMember(
                    dto => dto.UserTypeName,
                    entity => entity.MapFrom(x => x.UserTypeName)
                ).ForMember(
                    dto => dto.ID,
                    entity => entity.Ignore()
                ).ForMember(
                    dto => dto.ExtensionData,
                    entity => entity.Ignore()
                ).ForMember(
                    dto => dto.Metadata,
                    entity => entity.Ignore()
                );
           
            // The reverse map is for writing DTO values into an entity. ObjectState is ignored, so
            // it keeps its existing value or its default.
            CreateMap<ReadUserTypeDTO, UserType>()
                .ForMember(
                     entity => entity.UserTypeID,
                     dto => dto.MapFrom(x => x.UserTypeID)
                ).ForMember(
                     entity => entity.UserTypeName,
                     dto => dto.MapFrom(x => x.UserTypeName)
                ).ForMember(
                     entity => entity.ObjectState,
                     dto => dto.Ignore()
                );
            
        }
    }
}
