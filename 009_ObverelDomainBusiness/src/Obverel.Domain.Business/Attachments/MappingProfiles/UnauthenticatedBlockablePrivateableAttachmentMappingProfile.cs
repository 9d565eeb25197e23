/*
 * Registers AutoMapper maps that turn a queried private attachment into an unauthenticated view
 * attachment in two hops. The queried record is first mapped to the blockable view attachment, so
 * the map registered for that pair applies. The result is then copied and given a fresh random
 * access id.
 */
using System;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models.Attachments;
using AutoMapper;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Attachments.MappingProfiles;
/// <summary>
/// This profile is used to map a <see cref="PrivateableQueriedAttachment"/> to a <see cref="UnauthenticatedBlockablePrivateableViewAttachment"/>.
/// </summary>
public class UnauthenticatedBlockablePrivateableAttachmentMappingProfile : Profile {
    public UnauthenticatedBlockablePrivateableAttachmentMappingProfile() {

        // Guid.NewGuid runs on every mapping, so mapping the same attachment twice yields two
        // different UnauthenticatedAccessId values.
        CreateMap<BlockablePrivateableViewAttachment, UnauthenticatedBlockablePrivateableViewAttachment>()
            .ForMember(dest => dest.UnauthenticatedAccessId, opt => opt.MapFrom(src => Guid.NewGuid()));

        CreateMap<PrivateableQueriedAttachment, UnauthenticatedBlockablePrivateableViewAttachment>()
            .ConvertUsing((privateQueriedAttachment, blockablePrivatableViewAttachment, context) => {
                // The destination argument is ignored; the converter always builds a new object
                // through the intermediate type.
                var blockablePrivateableAttachment = context.Mapper.Map<BlockablePrivateableViewAttachment>(privateQueriedAttachment);
                return context.Mapper.Map<UnauthenticatedBlockablePrivateableViewAttachment>(blockablePrivateableAttachment);
            });
    }

}
