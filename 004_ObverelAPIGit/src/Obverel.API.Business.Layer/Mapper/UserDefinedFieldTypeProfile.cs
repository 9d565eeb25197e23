/*
 * Configures AutoMapper conversions in both directions between the UDField entity and
 * ReadUserDefinedFieldTypeDTO. Four properties with differing names (field ID, key ID, private
 * flag, reference number) are paired explicitly, and members with matching names are left to
 * AutoMapper's name matching. Members with no counterpart on the other side are ignored, so the
 * configuration still passes validation.
 */
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.UserDefinedFieldModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
  internal  class UserDefinedFieldTypeProfile : Profile
   {
        /// <summary>
        /// The entity-to-DTO map ignores the DTO's ID, ExtensionData and Metadata. The
        /// DTO-to-entity map ignores the entity's audit fields and ObjectState, so mapping a DTO
        /// onto an existing UDField keeps those values, and a new UDField keeps their defaults.
        /// </summary>
        public UserDefinedFieldTypeProfile()
        {

            //SOURCE => TARGET
            CreateMap<UDField,ReadUserDefinedFieldTypeDTO>()

             .ForMember(dto => dto.UserDefinedFieldID, entity => { entity.MapFrom(x => x.UDFieldsID); })
           .ForMember(dto => dto.UserDefinedKeyID, entity => { entity.MapFrom(x => x.UDFKeyID); })
           .ForMember(dto => dto.IsPrivate, entity => { entity.MapFrom(x => x.Private); })
           .ForMember(dto => dto.ReferenceNumber, entity => { entity.MapFrom(x => x.ReferenceNbr); })
           .ForMember(dto => dto.ID, entity => { entity.Ignore(); })
           .ForMember(dto => dto.ExtensionData, entity => { entity.Ignore(); })
           .ForMember(dto => dto.Metadata, entity => { entity.Ignore(); })
             ;


            //SOURCE => TARGET
            CreateMap<ReadUserDefinedFieldTypeDTO, UDField>()
             .ForMember(entity => entity.UDFieldsID, dto => { dto.MapFrom(x => x.UserDefinedFieldID); })
           .ForMember(entity => entity.UDFKeyID, dto => { dto.MapFrom(x => x.UserDefinedKeyID); })
           .ForMember(entity => entity.Private, dto => { dto.MapFrom(x => x.IsPrivate); })
           .ForMember(entity => entity.ReferenceNbr, dto => { dto.MapFrom(x => x.ReferenceNumber); })
             .ForMember(entity => entity.CreatedBy, dto => { dto.Ignore(); })
              .ForMember(entity => entity.CreatedDate, dto => { dto.Ignore(); })
              .ForMember(entity => entity.ModifiedBy, dto => { dto.Ignore(); })
              .ForMember(entity => entity.ModifiedDate, dto => { dto.Ignore(); })
              .ForMember(entity => entity.ObjectState, dto => { dto.Ignore(); })
              ;
        }
    }
}
