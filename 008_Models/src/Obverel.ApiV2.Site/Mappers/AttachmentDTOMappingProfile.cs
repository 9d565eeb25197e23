/*
 * Two AutoMapper maps. An attachment upload DTO becomes a privateable attachment input. A queried
 * attachment becomes the returned DTO, with Id as Iid, EntityId as IssueId and OrigFileName as
 * OriginalFileName.
 */
using AutoMapper;
using Obverel.ApiV2.Site.Models.DTO.Attachments;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models.Attachments;

namespace Obverel.ApiV2.Site.Mappers
{
    //DTO => input, stored attachment => DTO (the attachments upload of IssueAttachmentsController)

    public class AttachmentDTOMappingProfile : Profile
    {
        public AttachmentDTOMappingProfile()
        {
            // AutoMapper leaves EntityId unset, so it has to be assigned after mapping.
            CreateMap<CreateAttachmentDTO, PrivateableAttachmentInput>()
                .ForMember(dest => dest.EntityId, opt => opt.Ignore());

            CreateMap<PrivateableQueriedAttachment, AttachmentDTO>()
                .ForMember(dest => dest.Iid, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.IssueId, opt => opt.MapFrom(src => src.EntityId))
                .ForMember(dest => dest.OriginalFileName, opt => opt.MapFrom(src => src.OrigFileName))
                .ForMember(dest => dest.FileSize, opt => opt.MapFrom(src => (int?)src.FileSize));
        }
    }
}
