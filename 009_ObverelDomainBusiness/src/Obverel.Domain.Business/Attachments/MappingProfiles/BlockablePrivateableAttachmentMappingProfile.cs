using Obverel.Domain.Models.Attachments;
using Obverel.Domain.Models;
using AutoMapper;
using Obverel.Domain.DataAccess.Models.Attachments;

namespace Obverel.Domain.Business.Attachments.MappingProfiles;

/// <summary>
/// This profile is used to map a <see cref="PrivateableViewAttachment"/> to a <see cref="BlockablePrivateableViewAttachment"/>.
/// </summary>
public class BlockablePrivateableAttachmentMappingProfile : Profile {
    public BlockablePrivateableAttachmentMappingProfile() {
        // By default a Private attachment is not blocked
        // When we map from a DTO to this Model the blocked status might be relevant
        CreateMap<PrivateableViewAttachment, BlockablePrivateableViewAttachment>()
            .ForMember(dest => dest.FileHash, opt => opt.Ignore())
            .ForMember(dest => dest.IsBlocked, opt => opt.MapFrom(s => false));
        CreateMap<PrivateableQueriedAttachment, BlockablePrivateableViewAttachment>()
            .ForMember(dest => dest.IsBlocked, opt => opt.MapFrom(s => false))
            .ForMember(dest => dest.OriginalFileName, opt => opt.MapFrom(src => src.OrigFileName))
            .ForMember(dest => dest.CreatedBy, opt => opt.MapFrom(d => new ReferencedEntityStringId(d.CreatedByUserName, d.CreatedByUserId, d.CreatedByUserIid)));
    }
}
