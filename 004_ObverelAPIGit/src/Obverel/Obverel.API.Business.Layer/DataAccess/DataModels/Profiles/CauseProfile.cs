/*
 * Maps the cause entity to and from its read DTO with AutoMapper, pairing the entity's Cause_
 * member with the DTO's CauseName.
 */
using AutoMapper;
using Obverel.API.Data.Models.Infrastructure.Interfaces;
using Obverel.API.Data.Models.Models.CauseModels;
using Obverel.DataModels.DTOs;

namespace Obverel.DataModels
{
	internal class CauseProfile : Profile
	{
		public CauseProfile()
		{
			// Because ID is ignored, a ReadCauseDTO produced here holds the default value of its
			// ID type rather than the entity's key.
			CreateMap<Cause, ReadCauseDTO>()
				.ForMember(dto => dto.CauseName    , entity => entity.MapFrom(x => x.Cause_      ))
				.ForMember(dto => dto.ID           , entity => entity.Ignore()                   )
				.ForMember(dto => dto.ExtensionData, entity => entity.Ignore() 				     )
				.ForMember(dto => dto.Metadata     , entity => entity.Ignore() 				     );

			// Audit fields and ObjectState are ignored, so mapping onto an existing Cause keeps
			// their values, and a new Cause leaves them at their defaults.
			CreateMap<ReadCauseDTO, Cause>()
				.ForMember(entity => entity.Cause_     , dto => dto.MapFrom(x => x.CauseName)    )
				.ForMember(entity => entity.CreatedBy  , dto => dto.Ignore()                     )
				.ForMember(entity => entity.CreatedDate, dto => dto.Ignore()                     )
				.ForMember(entity => entity.ModifiedBy , dto => dto.Ignore()                     )
				.ForMember(entity => entity.ModifiedDate, dto => dto.Ignore()                    )
			    .ForMember(entity => entity.ObjectState, dto => dto.Ignore());
		}
	}
}
