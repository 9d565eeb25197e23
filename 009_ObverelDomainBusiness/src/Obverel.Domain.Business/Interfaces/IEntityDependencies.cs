/*
 * Lists the entities that depend on one entity, identified by a value-type key; T is contravariant
 * and restricted to structs.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Dependencies;
namespace Obverel.Domain.Business.Interfaces;
public interface IEntityDependencies<in T> where T : struct
{
    Task<ServiceLayerResponse<IEnumerable<DependentEntity>>> GetDependencies(T entityIid, IUserIds initiatingUser);
}
