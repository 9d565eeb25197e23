/*
 * AutoMapper profile that registers three maps with no member configuration: string-id referenced
 * entities to ReferencedEntityStringId, that type to ReferencedUser, and int-id entities to
 * ReferencedEntityIntId.
 */
using AutoMapper;
using Obverel.Domain.Models;
using Obverel.Domain.Models.User;

namespace Obverel.Domain.DataAccess.Infrastructure;

public class ReferencedEntityMapperProfile : Profile
{
    public ReferencedEntityMapperProfile() :
        base()
    {
        _ = CreateMap<ReferencedEntity<string, int>, ReferencedEntityStringId>();
        _ = CreateMap<ReferencedEntityStringId, ReferencedUser>();
        _ = CreateMap<ReferencedEntity<int, int>, ReferencedEntityIntId>();
    }
}
