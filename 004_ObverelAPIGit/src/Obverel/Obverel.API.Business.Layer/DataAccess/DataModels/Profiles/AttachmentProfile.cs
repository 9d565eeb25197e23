/*
 * Defines AutoMapper maps in both directions between the attachment entity and its read and create
 * DTOs. Members whose names differ between the two sides are paired explicitly. Other members are
 * left to AutoMapper's same-name convention. Members that have no source on the other side, such
 * as file content, hashes and object state, are ignored, so the mapper never writes them.
 */
using AutoMapper;
using Obverel.API.Data.Models.Models.AttachmentModels;
using Obverel.DataModels.DTOs;
using Obverel.API.Data.Models.Infrastructure.Interfaces;

namespace Obverel.DataModels
{
	internal class AttachmentProfile : Profile
	{
		public AttachmentProfile()
		{
			// The two file-name fields cross over. The DTO's FileName carries the entity's
			// OrigFileName, while StorageFileName carries the entity's own FileName.
			CreateMap<Attachment, ReadAttachmentDTO>()
				.ForMember(dto => dto.IssueNumber    , attachment => attachment.MapFrom(x => x.IssueNbr                   ))
				.ForMember(dto => dto.FileSizeInBytes, attachment => attachment.MapFrom(x => x.FileSize                   ))
				.ForMember(dto => dto.FileName       , attachment => attachment.MapFrom(x => x.OrigFileName               ))
				.ForMember(dto => dto.StorageFileName, attachment => attachment.MapFrom(x => x.FileName                   ))
				.ForMember(dto => dto.FileContent    , attachment => attachment.Ignore() 																	 )
				.ForMember(dto => dto.Metadata       , attachment => attachment.Ignore() 																	 )
			    .ForMember(dto => dto.ExtensionData  , attachment => attachment.Ignore()                                  );

			// The reverse map undoes the same crossover. Hash fields and ObjectState are never
			// taken from the DTO, so mapping onto an existing entity keeps their values.
			CreateMap<ReadAttachmentDTO, Attachment>()
				.ForMember(attachment => attachment.IssueNbr   , dto => dto.MapFrom(x => x.IssueNumber    ))
				.ForMember(attachment => attachment.FileSize   , dto => dto.MapFrom(x => x.FileSizeInBytes ))
				.ForMember(attachment => attachment.OrigFileName, dto => dto.MapFrom(x => x.FileName       ))
				.ForMember(attachment => attachment.FileName   , dto => dto.MapFrom(x => x.StorageFileName ))
				.ForMember(attachment => attachment.FileHash   , dto => dto.Ignore())
				.ForMember(attachment => attachment.FileHashVersion, dto => dto.Ignore())
				.ForMember(attachment => attachment.ObjectState, dto => dto.Ignore()												 );


			CreateMap<Attachment, CreateAttachmentDTO>()
				.ForMember(dto => dto.IssueNumber    , attachment => attachment.MapFrom(x => x.IssueNbr))
				.ForMember(dto => dto.FileSizeInBytes, attachment => attachment.MapFrom(x => x.FileSize))
				.ForMember(dto => dto.FileName       , attachment => attachment.MapFrom(x => x.OrigFileName))
				.ForMember(dto => dto.FileContent    , attachment => attachment.Ignore() );

			// ID and AttachmentID are ignored, so an entity built from a create request keeps
			// default identifiers rather than any values supplied by the caller.
			CreateMap<CreateAttachmentDTO, Attachment>()
				.ForMember(attachment => attachment.IssueNbr   , dto => dto.MapFrom(x => x.IssueNumber))
				.ForMember(attachment => attachment.FileSize   , dto => dto.MapFrom(x => x.FileSizeInBytes))
				.ForMember(attachment => attachment.OrigFileName, dto => dto.MapFrom(x => x.FileName))
				.ForMember(attachment => attachment.ID         , dto => dto.Ignore())
				.ForMember(attachment => attachment.AttachmentID, dto => dto.Ignore())
				.ForMember(attachment => attachment.FileHash   , dto => dto.Ignore())
				.ForMember(attachment => attachment.FileHashVersion, dto => dto.Ignore())
			    .ForMember(attachment => attachment.ObjectState, dto => dto.Ignore());
		}
	}
}
