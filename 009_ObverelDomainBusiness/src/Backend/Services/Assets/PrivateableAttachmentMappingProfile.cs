/*
 * Registers an AutoMapper profile that turns a queried privateable attachment into its view model.
 */
using AutoMapper;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;


namespace Obverel.Domain.Business.Attachments.MappingProfiles
{
    public class PrivateableAttachmentMappingProfile : Profile
    {
        public PrivateableAttachmentMappingProfile()
        {
            // CreatedBy is built from three separate user fields on the source, and
            // OriginalFileName is taken from OrigFileName. These two members are configured
            // explicitly because their names do not match between source and view.
            this.CreateMap<PrivateableQueriedAttachment, PrivateableViewAttachment>()
                .ForMember(dest => dest.CreatedBy, opt => opt.MapFrom(c => new ReferencedEntityStringId(c.CreatedByUserName, c.CreatedByUserId, c.CreatedByUserIid)))
                .ForMember(dest => dest.OriginalFileName, opt => opt.MapFrom(src => src.OrigFileName));
        }
    }
}
